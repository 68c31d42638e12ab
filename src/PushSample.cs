using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;

/// <summary>
/// Signs the device up for App42 push messages and sends pushes to other players.
/// </summary>
public class PushSample : MonoBehaviour
{
	public static PushSample instance;

	void Awake()
	{
		instance = this;
	}

	public void SubscribeDevice()
	{
	}

	public void UnsubscribeDevice()
	{
	}

	public void sendPushToUser(string userID, string msg)
	{
	}
}
