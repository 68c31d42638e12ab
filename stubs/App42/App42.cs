// Stand-in for the App42 cloud SDK (core): the callback interface, the exception, the log and ServiceAPI,
// which builds the storage, timer and push services. Everything is kept as plain JSON files in the folder
// named by APP42_DATA (default: "App42Data" in the working directory), shared by all processes on this
// machine. Callbacks are called on the next frame of the Engine, as a server's answer comes later.
using System;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using com.shephertz.app42.paas.sdk.csharp.storage;
using com.shephertz.app42.paas.sdk.csharp.timer;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;

namespace com.shephertz.app42.paas.sdk.csharp
{
	public interface App42CallBack
	{
		void OnSuccess(object response);
		void OnException(Exception ex);
	}

	/// <summary>Its Message is JSON: httpErrorCode, appErrorCode, message and details.</summary>
	public class App42Exception : Exception
	{
		public App42Exception(string message) : base(message) { }

		internal static App42Exception NotFound(string details)
		{
			var json = new JsonObject {
				["httpErrorCode"] = "404", ["appErrorCode"] = "2601",
				["message"] = "Not Found", ["details"] = details };
			return new App42Exception(json.ToJsonString());
		}
	}

	public class App42Log
	{
		public static void Console(string msg) { System.Console.WriteLine(msg); }
	}

	public class ServiceAPI
	{
		public ServiceAPI(string apiKey, string secretKey) { }

		public StorageService BuildStorageService() { return new StorageService(); }
		public TimerService BuildTimerService() { return new TimerService(); }
		public PushNotificationService BuildPushNotificationService() { return new PushNotificationService(); }
	}

	/// <summary>The files in the data folder: each one a JSON array, locked while it is read and written.</summary>
	static class App42Files
	{
		public static string Folder()
		{
			string dir = Environment.GetEnvironmentVariable("APP42_DATA");
			return Path.GetFullPath(string.IsNullOrEmpty(dir) ? "App42Data" : dir);
		}

		/// <summary>Runs change on the array in the file (written back when change returns true).
		/// A file missing from the data folder starts as its seed (App42Seed/name beside the program) or empty.</summary>
		public static JsonArray Edit(string name, Func<JsonArray, bool> change)
		{
			string dir = Folder();
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, name);
			string seed = Path.Combine(AppContext.BaseDirectory, "App42Seed", name);
			if (!File.Exists(file) && File.Exists(seed))
			{
				try { File.Copy(seed, file); } catch (IOException) { }
			}
			for (int tries = 0; ; tries++)
			{
				FileStream fs;
				try { fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
				catch (IOException) when (tries < 500) { Thread.Sleep(10); continue; }
				using (fs)
				{
					string text = new StreamReader(fs, Encoding.UTF8, false, 4096, true).ReadToEnd();
					JsonArray list = text.Trim().Length == 0 ? new JsonArray() : JsonNode.Parse(text).AsArray();
					if (change(list))
					{
						byte[] bytes = Encoding.UTF8.GetBytes(list.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
						fs.SetLength(0);
						fs.Write(bytes, 0, bytes.Length);
					}
					return list;
				}
			}
		}

		/// <summary>Works out the result, then hands it to OnSuccess, or a failure to OnException, on
		/// the next frame, as the answer of a request to a server comes later.</summary>
		public static void Answer(App42CallBack callback, Func<object> work)
		{
			object result = null;
			Exception error = null;
			try { result = work(); }
			catch (Exception e) { error = e; }
			Action<float> answer = null;
			answer = dt =>
			{
				UnityEngine.Engine.OnFrame -= answer;
				if (error != null) callback.OnException(error);
				else callback.OnSuccess(result);
			};
			UnityEngine.Engine.OnFrame += answer;
		}
	}
}
