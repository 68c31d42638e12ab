/*
 * On success, parses the first stored document and passes its JSON text to ActiveUserInfoDatabase.
 * On failure, the user-data window is cleared, unless this instance has already had a success.
 */
using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;


public class UserDataCallback:App42CallBack
{
	public bool isSucces;

	public void OnSuccess(object obj)
	{
		isSucces = true;
				Storage storage = (Storage)obj;
				
				IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
				
				var myUserData = SimpleJSON.JSON.Parse(jsonDocList[0].GetJsonDoc());
			
			ActiveUserInfoDatabase.OnUserDataRecived(myUserData.ToString());
	}
	
	public void OnException (System.Exception e)
	{
		if(!isSucces)
		{
			GUIManager.instance.UpdateUserDataWindow(string.Empty);
		}
	}	
}
