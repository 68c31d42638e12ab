using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ActiveUserInfoDatabase {

		public static Dictionary<string,string> userInfos = new Dictionary<string,string>();
		//on Add user place holder in photo for chat window.
		public static void AddUserInfoOnDatabase(string userID){
				App42Manager.instance.GetOtherUserInfo(userID);
		}
		public static void OnUserDataRecived(string userData){
				JObject jsonObj = JSON.Parse(userData) as JObject;
				// The id is cut out between its first two quotes, so it must be a JSON string
				// value.
				string userID = jsonObj["id"].ToString().Split('"')[1];
				userInfos[userID] = userData;
		}
		//on Remove a user place holder in photo for any specific chat window.
		public static void RemoverUserInfoOnDatabase(string userID){
				if(userInfos.ContainsKey(userID)){
						userInfos.Remove(userID);
				}	
		}
		//getting user information from database with their unique userId
		public static string GetUserInfoFromDatabase(string userID){
				if(userInfos.ContainsKey(userID))	{
						return userInfos[userID];
				}
				else 
				{
						AddUserInfoOnDatabase(userID);
						// A miss returns the text "null", not a null reference, while the fetch
						// started above completes.
						return "null";
				}
		}
}
