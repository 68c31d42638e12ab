// Stand-in for the Facebook SDK for Unity (sign-in service): init, login of the user described
// by the JSON file that FB_USER names ({"id","first_name","friends":[{"id","first_name"}]}),
// logout, the graph queries the game sends answered from that file, and the invite dialog.
// Like the real SDK, it answers on a later frame: the callbacks run on the next Engine frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }
	public FBResult(string text, string error) { Text = text; Error = error; }
}

public static class FB
{
	static Dictionary<string, object> user;
	static int requests;
	static List<Action> pending = new List<Action>();

	static FB()
	{
		Engine.OnFrame += delta =>
		{
			List<Action> now = pending;
			pending = new List<Action>();
			foreach (Action a in now) a();
		};
	}

	public static bool IsLoggedIn { get { return user != null; } }
	public static string UserId { get { return user == null ? "" : (string)user["id"]; } }

	static void Answer(FacebookDelegate callback, object data)
	{
		FBResult r = new FBResult(JsonSerializer.Serialize(data), null);
		pending.Add(() => callback(r));
	}

	static void Fail(FacebookDelegate callback, string error)
	{
		FBResult r = new FBResult(null, error);
		pending.Add(() => callback(r));
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		pending.Add(() => onInitComplete());
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		string file = Environment.GetEnvironmentVariable("FB_USER");
		if (string.IsNullOrEmpty(file) || !File.Exists(file))
		{
			Fail(callback, "login refused");
			return;
		}
		user = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(file));
		Answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } });
	}

	public static void Logout()
	{
		user = null;
	}

	static List<object> Friends()
	{
		return user.ContainsKey("friends") ? (List<object>)user["friends"] : new List<object>();
	}

	// "/me?fields=id,first_name,friends..." gives the profile with its friends, "/me/friends" the
	// friends with their names, "/<id>/picture?..." the picture's URL (not reachable here).
	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		if (user == null)
		{
			Fail(callback, "not logged in");
			return;
		}
		string[] path = query.Split('?')[0].Trim('/').Split('/');
		if (path.Length == 1 && path[0] == "me")
		{
			List<object> data = new List<object>();
			foreach (Dictionary<string, object> f in Friends())
				data.Add(new Dictionary<string, object> { { "first_name", f["first_name"] }, { "id", f["id"] } });
			Answer(callback, new Dictionary<string, object> {
				{ "id", user["id"] }, { "first_name", user["first_name"] },
				{ "friends", new Dictionary<string, object> { { "data", data } } } });
		}
		else if (path.Length == 2 && path[0] == "me" && path[1] == "friends")
		{
			List<object> data = new List<object>();
			foreach (Dictionary<string, object> f in Friends())
				data.Add(new Dictionary<string, object> { { "id", f["id"] }, { "name", f["first_name"] } });
			Answer(callback, new Dictionary<string, object> { { "data", data } });
		}
		else if (path.Length == 2 && path[1] == "picture")
		{
			string id = path[0] == "me" ? UserId : path[0];
			string url = "https://graph.facebook.com/" + id + "/picture";
			Answer(callback, new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", url } } } });
		}
		else
			Fail(callback, "unknown query " + query);
	}

	// The request dialog: every friend in the file is invited; with none it is cancelled.
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		if (user == null)
		{
			Fail(callback, "not logged in");
			return;
		}
		List<object> ids = new List<object>();
		foreach (Dictionary<string, object> f in Friends()) ids.Add(f["id"]);
		if (ids.Count == 0)
			Answer(callback, new Dictionary<string, object> { { "cancelled", true } });
		else
			Answer(callback, new Dictionary<string, object> { { "request", (++requests).ToString() }, { "to", ids } });
	}
}

namespace Facebook
{
	public enum HttpMethod { GET }
}
