using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;

/// <summary>
/// Signs the device up for App42 push messages and sends pushes to other players.
/// </summary>
public class PushSample : MonoBehaviour
{
	public static PushSample instance;
	PushNotificationService pushService;

	void Awake()
	{
		instance = this;
		pushService = new ServiceAPI(Constants.ApiKey, Constants.SecretKey).BuildPushNotificationService();
	}

	/// <summary>
	/// The device's push token; with no push service on this machine it is the device's name.
	/// </summary>
	static string DeviceToken()
	{
		if (GameData.deviceID == string.Empty)
			GameData.deviceID = SystemInfo.deviceName;
		return GameData.deviceID;
	}

	/// <summary>
	/// Stores this device's token under the player's id; Callback then saves registerID.
	/// </summary>
	public void SubscribeDevice()
	{
		Constants.isUnsubscribing = false;
		pushService.StoreDeviceToken(GameData.user_id, DeviceToken(), Constants.DeviceType, new Callback());
	}

	/// <summary>
	/// Deletes this device's token for the player; Callback then deletes registerID.
	/// </summary>
	public void UnsubscribeDevice()
	{
		Constants.isUnsubscribing = true;
		pushService.DeleteDeviceToken(GameData.user_id, DeviceToken(), new Callback());
	}

	public void sendPushToUser(string userID, string msg)
	{
		pushService.SendPushMessageToUser(userID, msg, new PushResponse());
	}
}
