// Stand-in for the App42 SDK's push notification service: device tokens are kept in "push.devices.json"
// (an array of {"userName", "deviceToken", "deviceType"}) and sent messages in "push.messages.json"
// (an array of {"userName", "message", "sentAt"}), both in the data folder; nothing leaves the machine.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.paas.sdk.csharp.pushNotification
{
	public class PushNotificationService
	{
		public void StoreDeviceToken(string userName, string deviceToken, string deviceType, App42CallBack callback)
		{
			App42Files.Answer(callback, () => {
				App42Files.Edit("push.devices.json", list => {
					if (list.Any(d => (string)d["userName"] == userName && (string)d["deviceToken"] == deviceToken)) return false;
					list.Add(new JsonObject { ["userName"] = userName, ["deviceToken"] = deviceToken, ["deviceType"] = deviceType });
					return true;
				});
				return new PushNotification();
			});
		}

		public void DeleteDeviceToken(string userName, string deviceToken, App42CallBack callback)
		{
			App42Files.Answer(callback, () => {
				App42Files.Edit("push.devices.json", list => {
					var gone = list.Where(d => (string)d["userName"] == userName && (string)d["deviceToken"] == deviceToken).ToList();
					foreach (var d in gone) list.Remove(d);
					return gone.Count > 0;
				});
				return new PushNotification();
			});
		}

		public void SendPushMessageToUser(string userName, string message, App42CallBack callback)
		{
			App42Files.Answer(callback, () => {
				App42Files.Edit("push.messages.json", list => {
					list.Add(new JsonObject { ["userName"] = userName, ["message"] = message, ["sentAt"] = DateTime.UtcNow.ToString("o") });
					return true;
				});
				return new PushNotification();
			});
		}
	}

	/// <summary>A push answer; the callbacks only check its type.</summary>
	public class PushNotification
	{
		internal PushNotification() { }
	}
}
