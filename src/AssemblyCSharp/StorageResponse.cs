/*
 * Handles the reply to a storage lookup. On success it stores the first document's id in GameData,
 * passes that document to App42Manager.CheckUserData when a check is pending, refreshes the main
 * menu and may start the server connection. On a "Not Found" error it instead requests a new entry
 * under the saved name.
 */
using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;


namespace AssemblyCSharp
{
public class StorageResponse:App42CallBack
{
	string result = string.Empty;
	public void OnSuccess(object obj)
	{
		result = obj.ToString();
		
		if(obj is Storage)
		{
				
				Storage storage = (Storage)obj;
				
				IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();

				for(int i=0 ; i<storage.GetJsonDocList().Count ; i++)
				{

				}

				GameData.user_docID = jsonDocList[0].GetDocId().ToString();

				if(App42Manager.instance.isChecking)
				{
					App42Manager.instance.isChecking = false;
					
					App42Manager.instance.CheckUserData(jsonDocList[0].GetJsonDoc());
					
				}
				
			GUIManager.instance.UpdateMainMenu();	
			
			if(!GameData.isConnectedToServer && GameData.isReadyToConnect)
			{
				ConnectionJob.instance.RemoveJob(ConnectionJob.dbchkJob);
				AppWarpManager.instance.ConnectToServer();
			}
		}
	}
	
	public void OnException (System.Exception e)
	{
		try
		{
			result = e.ToString();
			
			var N = SimpleJSON.JSON.Parse(e.Message);
			
			// The JSON string node's text keeps its quotes, so "\"Not Found\"" splits into "",
			// "Not Found", "" and index 1 holds the bare value.
			if(N["message"] != null && N["message"].ToString().Split('"')[1] == "Not Found")
			{
				App42Manager.instance.isChecking = false;
				App42Manager.instance.FireRequestForEntry(App42Manager.instance.savedName, RequestType.CreateNew);
			}
		}
		catch(SystemException)
		{
			
		}
	}	
	
	public string getResult()
	{
		return result;
	}
}
}
