// Stand-in for the App42 SDK's timer service: the server time is this machine's clock (UTC).
using System;

namespace com.shephertz.app42.paas.sdk.csharp.timer
{
	public class TimerService
	{
		public void GetCurrentTime(App42CallBack callback)
		{
			App42Files.Answer(callback, () => new Timer(DateTime.UtcNow));
		}
	}

	public class Timer
	{
		DateTime currentTime;

		internal Timer(DateTime currentTime) { this.currentTime = currentTime; }

		public DateTime GetCurrentTime() { return currentTime; }
	}
}
