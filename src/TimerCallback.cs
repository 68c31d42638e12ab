using System;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.timer;

public class TimerCallback : App42CallBack
{
	public void OnSuccess(object response)
	{
		Timer time=(Timer)response;
		App42Log.Console("Current Time is: " + time.GetCurrentTime());
		// Day, month and year, two, two and four digits, so day 7 of month 3 gives "0703" followed
		// by the year.
		App42Manager.instance.checkedTime = time.GetCurrentTime().Day.ToString("00")+ time.GetCurrentTime().Month.ToString("00")+ time.GetCurrentTime().Year.ToString();
		App42Manager.instance.date_string = time.GetCurrentTime().Day.ToString() + "-" + time.GetCurrentTime().Month.ToString() + "-" + time.GetCurrentTime().Year.ToString();

		// Entry continues only on success; an exception ends it with the no-internet message.
		App42Manager.instance.NextPhaseOfEntry();
	}
	public void OnException(Exception e)
	{
		App42Log.Console("Exception : " + e);
		GUIManager.instance.ShowVersionMismatchDialogue("No Internet Connection Found!");
		ConnectionJob.instance.RemoveJob(ConnectionJob.dbchkJob);
	}
}
