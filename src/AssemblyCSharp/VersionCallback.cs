using System;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;

namespace AssemblyCSharp
{
	public class VersionCallback : App42CallBack {
		public VersionCallback(){}
		
		public void OnSuccess(object obj)
		{		
				Storage storage = (Storage)obj;
				
				IList<Storage.JSONDocument> jsonDocList = storage.GetJsonDocList();
				
				var jSonData = SimpleJSON.JSON.Parse(jsonDocList[0].GetJsonDoc());

				string keyValueForCheck = string.Empty;
				string verValue = string.Empty;
			
			
				// Only the Android version key is compared.
				keyValueForCheck = "v_android";
				verValue = GameData.version_android;
			
			// Split('"')[1] removes the JSON quotes, and three dot-separated parts are required.
			var comingVersion = jSonData[keyValueForCheck].ToString().Split('"')[1].Split('.');
			var localVersion = verValue.Split('.');

			// Weights 100, 10 and 1 treat the second and third parts as single digits, so "1.2.3"
			// gives 123.
			int comingVersionInt = int.Parse(comingVersion[0])*100 + int.Parse(comingVersion[1])*10 + int.Parse(comingVersion[2]);
			int localVersionInt = int.Parse(localVersion[0])*100 + int.Parse(localVersion[1])*10 + int.Parse(localVersion[2]);

			// An equal or older server version passes, and only then are Facebook logins checked
			// against the database.
			if (comingVersionInt <= localVersionInt)
			{
				ConnectionJob.instance.RemoveJob(ConnectionJob.versionJob);
				
				if(GameData.isLogedinWithFB)
				{
					App42Manager.instance.FireApp42DBCheck();
				}				
			}
			else
			{
				GUIManager.instance.ShowVersionMismatchDialogue("Please download the latest update!");
				ConnectionJob.instance.RemoveJob(ConnectionJob.versionJob);
			}
		}
		
		public void OnException(Exception e)
		{
			// Stays 0 when the message is not JSON or has no appErrorCode, which shows the
			// no-internet text.
			int appErrorCode = 0;
			
			try
			{
				var N = SimpleJSON.JSON.Parse(e.Message);
				
				appErrorCode = int.Parse(N["appErrorCode"].ToString().Split('"')[1]);
			}
			catch(Exception)
			{
				
			}
			
			if(appErrorCode == 2601)
			{
				GUIManager.instance.ShowVersionMismatchDialogue("Please download the latest update!");
			}
			else
			{
				GUIManager.instance.ShowVersionMismatchDialogue("No Internet Connection Found!");
			}
			
			// The version job is removed on every path.
			ConnectionJob.instance.RemoveJob(ConnectionJob.versionJob);		
		}
	}
}
