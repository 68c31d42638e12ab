// The host example: plays Unity's part for the game. It builds the scene, runs the frame loop and
// reads typed commands, one a line (see README). `host server` runs the AppWarp stand-in server;
// `host NAME` loads one of the scenes in Demos.cs instead of the game's.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float frame = 1f / 30f;

	public static int Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "server")
		{
			WarpStandIn.WarpServer.Run();
			return 0;
		}
		if (args.Length == 0) Scene.BuildGame();
		else if (!Demos.Build(args[0]))
		{
			Console.WriteLine("no scene " + args[0] + "; the scenes: server, " + string.Join(", ", Demos.names));
			return 1;
		}
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		float waitUntil = 0;
		while (!Engine.quitting)
		{
			string line;
			if (Time.time >= waitUntil)
			{
				if (lines.TryTake(out line)) waitUntil = Command(line.Trim());
				else if (lines.IsCompleted) Engine.Quit();
			}
			Engine.Step(frame);
			Thread.Sleep((int)(frame * 1000));
		}
		return 0;
	}

	// Carries out one command; returns the game time until which the next one waits.
	public static float Command(string line)
	{
		string[] w = line.Split(new[] { ' ' }, 2);
		string arg = w.Length > 1 ? w[1] : "";
		try
		{
			switch (w[0])
			{
				case "click": { int n, sp = arg.LastIndexOf(' '); if (sp > 0 && int.TryParse(arg.Substring(sp + 1), out n)) Click(arg.Substring(0, sp), n); else Click(arg); break; }
				case "scroll": { string[] a = arg.Split(' '); Find<tk2dUIScrollbar>(a[0]).Value = float.Parse(a[1]); break; }
				case "toggle": { string[] a = arg.Split(' '); Find<tk2dUIToggleButtonGroup>(a[0]).SelectedIndex = int.Parse(a[1]); break; }
				case "type": GUI.Type(arg); break;
				case "press": GUI.Press(arg); break;
				case "orient": Input.deviceOrientation = arg == "right" ? DeviceOrientation.LandscapeRight : DeviceOrientation.LandscapeLeft; break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
				case "wait": return Time.time + float.Parse(arg);
				case "show": Console.Write(Show()); break;
				case "quit": Engine.Quit(); break;
				case "": break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		catch (Exception e) { Console.WriteLine("> " + line + ": " + e.Message); }
		return Time.time + frame * 3;
	}

	static T Find<T>(string name) where T : Component
	{
		foreach (GameObject g in Engine.Objects)
			if (g.name == name && g.activeInHierarchy && g.GetComponent<T>() != null) return g.GetComponent<T>();
		throw new Exception("no active " + typeof(T).Name + " named " + name);
	}

	// A click reaches a tk2dUIItem whose object is active and whose collider is enabled; n picks the
	// nth active item of that name (a row of a list), in the order the objects were made.
	public static void Click(string name, int n = 0)
	{
		foreach (GameObject g in Engine.Objects.ToArray())
		{
			tk2dUIItem item = g.GetComponent<tk2dUIItem>();
			Collider c = g.GetComponent<Collider>();
			if (g.name != name || item == null || !g.activeInHierarchy) continue;
			if (n > 1)
			{
				n--;
				continue;
			}
			if (item.enabled && (c == null || c.enabled))
			{
				item.SimulateClick();
				return;
			}
			if (n == 1) break;
		}
		throw new Exception("nothing to click named " + name);
	}

	// What a player would see: each active window with the text, sprites, values and buttons on it,
	// and what OnGUI drew.
	public static string Show()
	{
		StringBuilder s = new StringBuilder();
		foreach (GameObject g in Engine.Objects)
			if (g.activeInHierarchy && IsWindow(g))
			{
				s.AppendLine("[" + g.name + "]");
				Describe(g.transform, s, "  ");
			}
		foreach (string d in GUI.drawn) s.AppendLine("gui " + d);
		s.Append(Demos.Show());
		return s.ToString();
	}

	static bool IsWindow(GameObject g)
	{
		return g.name.StartsWith("Window") || g.name.StartsWith("window") || g.name == "ConnectionJob" || g.name == "noNetText"
			|| g.name == "controllBox" || g.name == "ofct_box" || g.name == "countDownSlide" || g.name == "settingsButtonsContainer";
	}

	static void Describe(Transform t, StringBuilder s, string indent)
	{
		foreach (Transform c in t)
		{
			GameObject g = c.gameObject;
			if (!g.activeSelf || IsWindow(g)) continue;
			List<string> parts = new List<string>();
			tk2dTextMesh text = g.GetComponent<tk2dTextMesh>();
			if (text != null) parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
			tk2dBaseSprite sprite = g.GetComponent<tk2dBaseSprite>();
			if (sprite != null) parts.Add("sprite " + (sprite.spriteName ?? sprite.spriteId.ToString()));
			tk2dUIScrollbar bar = g.GetComponent<tk2dUIScrollbar>();
			if (bar != null) parts.Add("value " + bar.Value);
			tk2dUIToggleButtonGroup group = g.GetComponent<tk2dUIToggleButtonGroup>();
			if (group != null) parts.Add("selected " + group.SelectedIndex);
			Collider col = g.GetComponent<Collider>();
			if (g.GetComponent<tk2dUIItem>() != null) parts.Add(col != null && !col.enabled ? "button (disabled)" : "button");
			s.AppendLine(indent + g.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
			Describe(c, s, indent + "  ");
		}
	}
}
