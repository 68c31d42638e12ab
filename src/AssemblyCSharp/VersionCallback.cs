/*
 * Compares the "v_android" value stored on the server with GameData.version_android. When the
 * server's version is not newer, the version job is dropped and, if GameData.isLogedinWithFB is
 * set, the database check follows. Otherwise, or when the request fails, a dialog is shown and the
 * version job is removed with no database check.
 */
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
			
			
				keyValueForCheck = "v_android";
				verValue = GameData.version_android;
			
			// Strips the quotes around the stored string and splits it on dots, so "\"1.2.3\""
			// becomes "1", "2", "3"; both versions need at least three numeric parts.
			var comingVersion = jSonData[keyValueForCheck].ToString().Split('"')[1].Split('.');
			var localVersion = verValue.Split('.');

			// The parts compare in order, each as a whole number, so "1.10.0" is newer than "1.9.9".
			Version comingVersionNo = new Version(int.Parse(comingVersion[0]), int.Parse(comingVersion[1]), int.Parse(comingVersion[2]));
			Version localVersionNo = new Version(int.Parse(localVersion[0]), int.Parse(localVersion[1]), int.Parse(localVersion[2]));

			if (comingVersionNo <= localVersionNo)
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
			int appErrorCode = 0;
			
			try
			{
				var N = SimpleJSON.JSON.Parse(e.Message);
				
				appErrorCode = int.Parse(N["appErrorCode"].ToString().Split('"')[1]);
			}
			catch(Exception)
			{
				
			}
			
			// A failed parse leaves the code at 0, which gets the no-internet message like any
			// code other than 2601.
			if(appErrorCode == 2601)
			{
				GUIManager.instance.ShowVersionMismatchDialogue("Please download the latest update!");
			}
			else
			{
				GUIManager.instance.ShowVersionMismatchDialogue("No Internet Connection Found!");
			}
			
			ConnectionJob.instance.RemoveJob(ConnectionJob.versionJob);		
		}
	}
}
