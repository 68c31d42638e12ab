// Stand-in for Unity's engine services: Time, Screen, Input, Application, PlayerPrefs (kept in the
// PLAYERPREFS file), Debug, Handheld and SystemInfo, WWW (file and loopback only), Ping (of
// PING_HOST), and the immediate-mode GUI that OnGUI draws, answered from the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
		public static int frameCount;
		internal static void Advance(float seconds)
		{
			deltaTime = seconds * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class Screen
	{
		public static int width = 1024, height = 768, sleepTimeout;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum KeyCode { None, Return = 13 }

	public static class Input
	{
		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static void PressKey(KeyCode k) { down.Add(k); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
		internal static void EndFrame() { down.Clear(); }
	}

	public static class Application
	{
		public static void Quit() { Engine.Quit(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild = true;
		public static void Log(object m) { Console.WriteLine("[log] " + m); }
		public static void LogWarning(object m) { Console.WriteLine("[warning] " + m); }
		public static void LogError(object m) { Console.WriteLine("[error] " + m); }
	}

	public static class Handheld
	{
		public static void Vibrate() { Console.WriteLine("[vibrate]"); }
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json"; } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
				return values;
			}
		}
		public static void Reload() { values = null; }
		public static bool HasKey(string k) { return Values.ContainsKey(k); }
		public static void DeleteKey(string k) { Values.Remove(k); Save(); }
		public static int GetInt(string k) { return GetInt(k, 0); }
		public static int GetInt(string k, int d) { string v; return Values.TryGetValue(k, out v) ? int.Parse(v) : d; }
		public static string GetString(string k) { return GetString(k, ""); }
		public static string GetString(string k, string d) { string v; return Values.TryGetValue(k, out v) ? v : d; }
		/// <summary>
		/// Every Set and DeleteKey writes the file at once, where Unity keeps changes in memory
		/// until Save or quit.
		/// </summary>
		public static void SetInt(string k, int v) { Values[k] = v.ToString(); Save(); }
		public static void SetString(string k, string v) { Values[k] = v; Save(); }
		public static void Save() { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values)); }
	}

	// Downloads file and loopback URLs at once; anything else fails, and texture is then blank.
	public class WWW
	{
		public readonly string url;
		public string error, text = "";
		public byte[] bytes = new byte[0];
		public bool isDone = true;
		public WWW(string url)
		{
			this.url = url;
			try
			{
				Uri u = new Uri(url);
				if (u.IsFile) bytes = System.IO.File.ReadAllBytes(u.LocalPath);
				else if (u.IsLoopback) bytes = new System.Net.Http.HttpClient().GetByteArrayAsync(u).Result;
				else error = "Cannot resolve destination host";
				text = System.Text.Encoding.UTF8.GetString(bytes);
			}
			catch (Exception e) { error = e.Message; }
		}
		public Texture2D texture { get { return new Texture2D(2, 2) { name = error == null ? url : "" }; } }
	}

	// Pings PING_HOST (127.0.0.1 when unset) in place of the address that the code names.
	public class Ping
	{
		public bool isDone;
		public int time = -1;
		public Ping(string address)
		{
			string host = Environment.GetEnvironmentVariable("PING_HOST") ?? "127.0.0.1";
			System.Threading.Tasks.Task.Run(() =>
			{
				try
				{
					var reply = new System.Net.NetworkInformation.Ping().Send(host, 2000);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) time = (int)reply.RoundtripTime;
				}
				catch (Exception) { }
				isDone = true;
			});
		}
	}

	public class GUIStyle
	{
		public int fontSize;
		public static GUIStyle none { get { return new GUIStyle(); } }
	}
	public class GUIContent { public GUIContent(string text) { } }
	public static class GUILayoutUtility
	{
		/// <summary>
		/// This always gives an empty Rect, where Unity sizes it from the content and style.
		/// </summary>
		public static Rect GetRect(GUIContent content, GUIStyle style) { return new Rect(); }
	}
	public class Event
	{
		public KeyCode keyCode;
		public static Event current { get { return new Event { keyCode = Input.GetKeyDown(KeyCode.Return) ? KeyCode.Return : KeyCode.None }; } }
	}
	public class GUISkin : Object { public GUIStyle label = new GUIStyle(); }

	// OnGUI's controls: labels are kept for the host's screen print, a button answers true when the
	// host pressed its label, a text box returns what the host typed into it.
	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static GUISkin skin = new GUISkin();
		public static Color contentColor;
		public static readonly List<string> drawn = new List<string>();
		static readonly List<string> frame = new List<string>();
		static readonly Queue<string> pressed = new Queue<string>();
		static string typed;
		public static void Press(string label) { pressed.Enqueue(label); }
		public static void Type(string text) { typed = text; }
		internal static void BeginFrame() { frame.Clear(); }
		internal static void EndFrame()
		{
			drawn.Clear();
			drawn.AddRange(frame);
			if (pressed.Count > 0 && !frame.Contains("button: " + pressed.Peek())) pressed.Dequeue();
			typed = null;
		}
		public static void Label(Rect r, string text) { frame.Add("label: " + text); }
		public static bool Button(Rect r, string text)
		{
			frame.Add("button: " + text);
			if (pressed.Count == 0 || pressed.Peek() != text) return false;
			pressed.Dequeue();
			return true;
		}
		static string Box(string kind, string text)
		{
			if (typed != null) { text = typed; typed = null; }
			frame.Add(kind + ": " + text);
			return text;
		}
		public static string TextArea(Rect r, string text) { return Box("text", text); }
		public static string TextField(Rect r, string text) { return Box("text", text); }
		/// <summary>
		/// The position comes back unchanged, where Unity returns it as moved by the user's
		/// scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Rect r, Vector2 pos, Rect view, bool h, bool v) { return pos; }
		public static void EndScrollView() { }
		/// <summary>
		/// The window function runs at once and the rect comes back unchanged, where Unity returns
		/// it as moved by dragging.
		/// </summary>
		public static Rect Window(int id, Rect r, WindowFunction f, string title) { f(id); return r; }
	}
}
