/*
 * Records App42 call results in a shared static string; on success it saves or deletes the stored
 * registration depending on the unsubscribe flag.
 */
using UnityEngine;
using System;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;
using com.shephertz.app42.paas.sdk.csharp;

public class Callback : App42CallBack {

	public static string response = string.Empty;

	public void OnSuccess (object obj) {
		response = obj.ToString ();
		// Set Constants.isUnsubscribing before the request is made, since it decides this branch.
		if (!Constants.isUnsubscribing) {
				PlayerPrefs.SetString ("registerID", GameData.user_id);
		} else {
				PlayerPrefs.DeleteKey ("registerID");
		}
	}
	public void OnException (Exception ex) {
			response = ex.ToString ();
	}
}
