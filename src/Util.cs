using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Logging and the reading of Facebook graph answers for FBManager.
/// </summary>
public static class Util
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	/// <summary>
	/// The graph query for a user's square picture; redirect=false asks for its URL as JSON.
	/// </summary>
	public static string GetPictureURL(string facebookID, int width, int height)
	{
		return "/" + facebookID + "/picture?type=square&width=" + width + "&height=" + height + "&redirect=false";
	}

	/// <summary>
	/// The URL in a picture answer: {"data":{"url":"..."}}.
	/// </summary>
	public static string DeserializePictureURLString(string response)
	{
		Dictionary<string, object> answer = (Dictionary<string, object>)Json.Deserialize(response);
		Dictionary<string, object> data = (Dictionary<string, object>)answer["data"];
		return (string)data["url"];
	}

	/// <summary>
	/// The friends (each a Dictionary with "id" and "first_name") in a profile answer
	/// {"friends":{"data":[...]}}; empty when it has none.
	/// </summary>
	public static List<object> DeserializeJSONFriends(string response)
	{
		Dictionary<string, object> answer = (Dictionary<string, object>)Json.Deserialize(response);
		if (!answer.ContainsKey("friends"))
			return new List<object>();
		Dictionary<string, object> friends = (Dictionary<string, object>)answer["friends"];
		return (List<object>)friends["data"];
	}

	/// <summary>
	/// The profile's "id" and "first_name".
	/// </summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		Dictionary<string, object> answer = (Dictionary<string, object>)Json.Deserialize(response);
		Dictionary<string, string> profile = new Dictionary<string, string>();
		profile["id"] = (string)answer["id"];
		profile["first_name"] = (string)answer["first_name"];
		return profile;
	}
}
