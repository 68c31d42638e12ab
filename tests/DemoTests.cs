using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AssemblyCSharp;
using com.shephertz.app42.gaming.multiplayer.client;
using UnityEngine;
using Xunit;

// Issue 11: the scenes beside the game (host/Demos.cs) and the screen helpers in the game's scene.
public class DemoTests
{
	static void Load(string scene)
	{
		Engine.Reset();
		DG.Tweening.DOTween.defaultAutoPlay = DG.Tweening.AutoPlay.All; // as at a fresh start; the game's scene turns it off
		Assert.True(Demos.Build(scene));
	}

	// Steps frames until the condition holds, giving other processes real time (ms a frame).
	static void RunUntil(Func<bool> done, int sleep = 10)
	{
		Stopwatch w = Stopwatch.StartNew();
		while (!done() && w.Elapsed.TotalSeconds < 10)
		{
			Engine.Step(1f / 30f);
			Thread.Sleep(sleep);
		}
		Assert.True(done(), Game.Show());
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Step(1f / 30f);
	}

	static bool Shows(string text) { return Game.Show().Contains(text); }

	// Ann plays in this process, Bob in a host of his own. Ann creates the room and is in it before
	// Bob connects; Bob joins by the id typed in the box. Three moves, then both list the scores.
	[Fact]
	public void TwoPlayersPlayATurnRoomOnTheDebugScreen()
	{
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + new WarpStandIn.WarpServer().Start(0));
		Load("mytest");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location + " mytest") { RedirectStandardInput = true, RedirectStandardOutput = true };
		StringBuilder bobScreen = new StringBuilder();
		Process bob = Process.Start(info);
		try
		{
			bob.OutputDataReceived += (o, e) => { lock (bobScreen) bobScreen.AppendLine(e.Data); };
			bob.BeginOutputReadLine();
			GUI.Type("Ann");
			Game.Run(0.2f);
			GUI.Press("Connect");
			RunUntil(() => Shows("onJoinLobbyDone : 0"));
			GUI.Press("CreateRoom");
			RunUntil(() => Shows("onSubscribeRoomDone : 0"));
			string room = Regex.Match(Game.Show(), "onRoomCreated (\\d+) Ann").Groups[1].Value;
			// Slow frames here: the code starts the game when the room info shows two users, and Bob
			// only hears of the start if he has subscribed to the room by then.
			bob.StandardInput.WriteLine("type Bob\npress Connect\nwait 1\ntype " + room + "\npress join");
			RunUntil(() => Shows("Game has started"), 100);
			string first = GlobalContext.isLocalMove ? "Ann" : "Bob", second = first == "Ann" ? "Bob" : "Ann";
			for (int move = 1; move <= 3; move++)
			{
				if (GlobalContext.isLocalMove) GUI.Press("Its YourMove");
				else bob.StandardInput.WriteLine("wait 0.5\npress Its YourMove");
				int n = move;
				RunUntil(() => Game.Show().Split("onMoveCompleted by").Length == n + 1);
				// A player's pace: the listener keeps only the last move for the room info it asks for.
				Thread.Sleep(300);
			}
			RunUntil(() => Shows(first + " : 2\n" + second + " : 1") || Shows(second + " : 1\n" + first + " : 2"));
			bob.StandardInput.WriteLine("wait 1\nshow\nquit");
			bob.WaitForExit();
			Assert.Contains(first + " : 2", bobScreen.ToString());
			Assert.Contains(second + " : 1", bobScreen.ToString());

			// roomList logs the room ids; quitting deletes the fixed room id, which is not there.
			GUI.Press("roomList");
			RunUntil(() => Shows(room + " ## "));
			Engine.Quit();
			RunUntil(() => Shows("onDeleteRoomDone : " + WarpResponseResultCode.RESOURCE_NOT_FOUND));
		}
		finally { if (!bob.HasExited) bob.Kill(); }
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheTweenDemosMoveTheirCubes()
	{
		// Tweens created at Start run from the next frame: 31 frames are one second of tweening.
		Load("basics");
		Frames(31);
		string screen = Game.Show();
		Assert.Contains("cubeA: position (-3.00, 2.00, 0.00)", screen);
		Assert.Contains("cubeB: position (-1.00, 2.00, 0.00)", screen);
		Frames(30);
		Assert.Contains("cubeA: position (-1.00, 0.00, 0.00)", Game.Show());

		// Sequences: up, turned and halfway right after one second; right and flat after two; home
		// after four yoyo cycles.
		Load("sequences");
		Frames(31);
		Assert.Contains("target: position (2.00, 2.00, 0.00), rotation (0.00, 135.00, 0.00), scale (1.00, 1.00, 1.00)", Game.Show());
		Frames(30);
		Assert.Contains("target: position (4.00, 2.00, 0.00), rotation (0.00, 135.00, 0.00), scale (1.00, 0.20, 1.00)", Game.Show());
		Frames(180);
		Assert.Contains("target: position (0.00, 0.00, 0.00), rotation (0.00, 0.00, 0.00), scale (1.00, 1.00, 1.00)", Game.Show());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheEventsExampleRaisesItsEventAtStart()
	{
		System.IO.TextWriter console = Console.Out;
		System.IO.StringWriter printed = new System.IO.StringWriter();
		Console.SetOut(printed);
		try
		{
			Load("events");
			Game.Run(0.1f);
		}
		finally { Console.SetOut(console); }
		Assert.Single(Regex.Matches(printed.ToString(), "^\\[log\\] LOL\r?$", RegexOptions.Multiline));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PingResultsComeFromPingHost()
	{
		// Loopback answers in under a millisecond: the display reads "No Ping".
		Load("ping");
		PingToServer display = Engine.Objects.Find(g => g.name == "PingToServer").GetComponent<PingToServer>();
		RunUntil(() => Shows("PingTester result: 1") && display.result >= 0);
		Assert.Contains("gui label: Ping : No Ping", Game.Show());

		// An address that no ping reaches: the tester gives up with 9.
		Environment.SetEnvironmentVariable("PING_HOST", "0.0.0.1");
		try
		{
			Load("ping");
			RunUntil(() => Shows("PingTester result: 9"));
		}
		finally { Environment.SetEnvironmentVariable("PING_HOST", null); }
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheScreenFollowsTheDeviceAndTheCornerButtonsKeepTheirPlace()
	{
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + new WarpStandIn.WarpServer().Start(0));
		Game.Start();
		Game.Run(1);
		Program.Command("orient right");
		Game.Run(0.2f);
		Assert.Contains("screen orientation: LandscapeRight", Game.Show());
		Program.Command("orient left");
		Game.Run(0.2f);
		Assert.Contains("screen orientation: LandscapeLeft", Game.Show());

		// The anchors are placed when the main menu first shows.
		Program.Click("loginWindow_guestplayBtn");
		Game.Run(2);
		string screen = Game.Show();
		Assert.Contains("btn_mainmenu_userInfoBtn: position (-0.90, 0.86, 0.00)", screen);
		Assert.Contains("btn_mainmenu_settings: position (0.90, 0.86, 0.00)", screen);
		Assert.Empty(Engine.exceptions);
	}
}
