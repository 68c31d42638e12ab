// The scenes beside the game, in code: the turn-room debug screen, the two tween demos, the events
// example and the ping display. `host NAME` loads one (see README); the game's scene is the default.
using System;
using System.Text;
using UnityEngine;

public static class Demos
{
	public static readonly string[] names = { "mytest", "basics", "sequences", "events", "ping" };

	// Builds and wakes the named scene; false when there is none of that name.
	public static bool Build(string name)
	{
		Engine.loading = true;
		switch (name)
		{
			case "mytest": new GameObject("MyTest").AddComponent<MyTest>(); break;
			case "basics":
			{
				Basics b = new GameObject("Basics").AddComponent<Basics>();
				b.cubeA = Shown("cubeA", new Vector3(-1, 0, 0));
				b.cubeB = Shown("cubeB", new Vector3(1, 0, 0));
				break;
			}
			case "sequences": new GameObject("Sequences").AddComponent<Sequences>().target = Shown("target", Vector3.zero); break;
			case "events": new GameObject("PokerTest").AddComponent<PokerTest>(); break;
			case "ping":
				new GameObject("PingToServer").AddComponent<PingToServer>();
				new GameObject("PingTester").AddComponent<PingTester>();
				break;
			default: Engine.loading = false; return false;
		}
		Engine.Load();
		// Nothing in the code starts the ping test; the host does it once, as a caller would.
		if (name == "ping")
			PingTester.instance.StartCoroutine(PingTester.instance.TestPing());
		return true;
	}

	static Transform Shown(string name, Vector3 position)
	{
		GameObject g = new GameObject(name);
		g.transform.position = position;
		g.AddComponent<ShownTransform>();
		return g.transform;
	}

	// Lines for `show`: the objects whose place is shown, the ping test's result, the screen's
	// orientation when ScreenRotation follows the device.
	public static string Show()
	{
		StringBuilder s = new StringBuilder();
		foreach (GameObject g in Engine.Objects)
		{
			if (!g.activeInHierarchy) continue;
			Transform t = g.transform;
			if (g.GetComponent<ShownTransform>() != null)
				s.AppendLine(g.name + ": position " + t.position + ", rotation " + t.rotation.eulerAngles + ", scale " + t.localScale);
			if (g.GetComponent<PingTester>() != null)
				s.AppendLine("PingTester result: " + g.GetComponent<PingTester>().result);
			if (g.GetComponent<ScreenRotation>() != null)
				s.AppendLine("screen orientation: " + Screen.orientation);
		}
		return s.ToString();
	}
}

// Marks an object whose position, rotation and scale `show` prints.
public class ShownTransform : MonoBehaviour { }
