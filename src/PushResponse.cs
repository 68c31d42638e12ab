/*
 * Handles an App42 push callback: when the result is a PushNotification, it saves the current user
 * id under the "registerID" player preference.
 */
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;
using com.shephertz.app42.paas.sdk.csharp;


public class PushResponse : App42CallBack {

	public PushResponse(){	
	
	}

	public void OnSuccess(object response){	
		if(response is PushNotification){
			PushNotification pushObj = (PushNotification) response;
			PlayerPrefs.SetString("registerID", GameData.user_id);
		}
	}
	public void OnException (System.Exception e){
	}
}
