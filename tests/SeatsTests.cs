using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using com.shephertz.app42.gaming.multiplayer.client;
using SimpleJSON;
using UnityEngine;
using Xunit;

// Another player: a host process of his own on the test's server (WARP_SERVER), fed typed
// commands; his `show` is read back from its output.
public class Peer : IDisposable
{
	Process process;
	StringBuilder output = new StringBuilder();
	int marks;

	public Peer()
	{
		string dir = Path.Combine(Game.Dir, "peer" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{ RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir };
		info.Environment["APP42_DATA"] = Path.Combine(dir, "App42");
		info.Environment["PLAYERPREFS"] = Path.Combine(dir, "prefs.json");
		process = Process.Start(info);
		process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
		Do("wait 1", "click loginWindow_guestplayBtn", "wait 2");
	}

	// A guest at the fullest table that has players, or at a new one.
	public static Peer AtTable()
	{
		Peer p = new Peer();
		p.Do("click btn_mainmenu_play");
		p.WaitFor("gameTableMsg");
		return p;
	}

	public void Do(params string[] commands)
	{
		foreach (string c in commands)
			process.StandardInput.WriteLine(c);
		process.StandardInput.Flush();
	}

	// His screen once the commands typed before have run; the local game runs meanwhile.
	public string Show()
	{
		string mark = "unknown command: mark" + ++marks;
		int from;
		lock (output)
			from = output.Length;
		Do("show", "mark" + marks);
		string s = string.Empty;
		Table.RunUntil(() => { lock (output) s = output.ToString(from, output.Length - from); return s.Contains(mark); });
		Assert.DoesNotContain("[exception]", s);
		return s.Substring(0, s.IndexOf(mark));
	}

	public string WaitFor(string text)
	{
		string s = WaitUntil(x => x.Contains(text));
		Assert.Contains(text, s);
		return s;
	}

	public string WaitUntil(Func<string, bool> ok)
	{
		string s = string.Empty;
		Table.RunUntil(() => ok(s = Show()));
		return s;
	}

	public static int Count(string screen, string text)
	{
		return System.Text.RegularExpressions.Regex.Matches(screen, System.Text.RegularExpressions.Regex.Escape(text)).Count;
	}

	public void Dispose()
	{
		if (!process.HasExited)
			Do("quit");
		if (!process.WaitForExit(5000))
			process.Kill();
		lock (output)
			Assert.DoesNotContain("[exception]", output.ToString());
	}
}

// The steps of a player at a table, for the seats' and the hands' tests.
public static class Table
{
	public static void Wait(float seconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		RunUntil(() => watch.ElapsedMilliseconds > seconds * 1000);
	}

	// Runs the game in real time, as the peers' hosts do, until done (20 s at most).
	public static void RunUntil(Func<bool> done)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.ElapsedMilliseconds < 20000 && !done())
		{
			Engine.Step(1f / 30f);
			Thread.Sleep(33);
		}
	}

	public static WarpStandIn.WarpServer AtTable()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		Program.Click("btn_mainmenu_play");
		RunUntil(() => GameData.isReady);
		return server;
	}

	// Sits at the nth free seat with the buy-in at that place of the slider.
	public static void Sit(int n, float buyIn)
	{
		Program.Click("Sit Button", n);
		Program.Command("scroll buyin_scroll " + buyIn);
		Program.Click("buyin_okBtn");
		RunUntil(() => GameData.isSitting);
	}

	public static string Profile(string id)
	{
		return GameData.roomPlayers.Find(p => p.id == id).profileTmp.transform.Find("N and B").GetComponent<tk2dTextMesh>().text;
	}

	// A message to the room as the game sends it: an update of the string's chars.
	public static void SendToRoom(WarpClient client, string sender, string key, JSONClass m)
	{
		m.Add("sender", sender);
		m.Add("key", key);
		string s = m.ToString();
		byte[] bytes = new byte[s.Length * 2];
		Buffer.BlockCopy(s.ToCharArray(), 0, bytes, 0, bytes.Length);
		client.SendUpdatePeers(bytes);
	}
}

public class SeatsTests
{
	static GUIManager Gui { get { return Engine.Objects.Find(g => g.name == "GUIManager").GetComponent<GUIManager>(); } }

	// The peer comes to a table and sits at Seat2; then this player joins it and learns of him.
	static Peer SeatedPeerFirst()
	{
		Peer peer = Peer.AtTable();
		peer.Do("click Sit Button 2", "wait 1", "click buyin_okBtn");
		peer.WaitFor("N and B");
		Program.Click("btn_mainmenu_play");
		Table.RunUntil(() => GameData.roomPlayers.Count == 1 && GameData.admin_id != "");
		return peer;
	}

	// The peer is at the table first and sits; the player who comes after learns the admin and
	// the seat, tries a buy-in above his balance, sits, and the two chat.
	[Fact]
	public void PlayersAtATableSeeTheSameSeatsAndChat()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		using (Peer peer = SeatedPeerFirst())
		{
			string name = SystemInfo.deviceName;
			RoomPlayer other = GameData.roomPlayers[0];
			Assert.Equal(other.id, GameData.admin_id);
			Assert.False(GameData.isUserAdmin);
			Assert.Equal("Seat2", other.seat.name);
			Assert.Equal(name + "\n$20", Table.Profile(other.id));

			GameData.user_balance = 100;
			Program.Click("Sit Button");
			Program.Command("scroll buyin_scroll 1");
			Program.Click("buyin_okBtn");
			Assert.Contains("buyin_msg: \"Not Enough Chips\"", Game.Show());
			Assert.False(GameData.isSitting);
			Table.Sit(1, 0.2f);
			Table.RunUntil(() => GameData.roomPlayers.Count == 2);
			Assert.Equal(name + "\n$96", Table.Profile(GameData.user_id));
			Assert.Equal("Seat1", GameData.user_profileTmp.transform.parent.name);
			Assert.Equal(Gui.usersit_table5.position, GameData.user_profileTmp.transform.parent.position);
			peer.WaitFor("\"" + name + "\\n$96\"");

			Program.Command("key return");
			Program.Command("type hello");
			Game.Run(0.1f);
			Program.Command("key return");
			Game.Run(0.1f);
			peer.Do("click chatBtn", "press ");
			Assert.Contains(": hello", peer.WaitFor("hello"));
			peer.Do("type hi there", "press ");
			Table.RunUntil(() => Game.Show().Contains(": hi there"));
			string screen = Game.Show();
			Assert.Matches(@"\[\d\d:\d\d\] <b><color=red>" + name + "</color></b> : hi there", screen);
			Assert.Equal(1, Peer.Count(peer.Show(), ": hello"));
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// Two come to one empty table at the same moment: exactly one of them is the admin on both
	// clients, and once both sit a hand is dealt.
	[Fact]
	public void TwoWhoComeToAnEmptyTableAtOnceAgreeOnItsAdmin()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		using (Peer peer = new Peer())
		{
			peer.Do("click btn_mainmenu_alltables", "wait 0.5", "click btn_gametable_refresh", "wait 1");
			TablesTests.RefreshedList();
			peer.WaitFor("Table 1");
			peer.Do("click JoinButton");
			Program.Click("JoinButton");
			Table.RunUntil(() => GameData.admin_id != string.Empty && GameData.roomPlayers.Count == 0);
			Table.Wait(1);
			Assert.NotEqual(GameData.isUserAdmin, peer.Show().Contains("gui label: ADMIN"));
			Table.Sit(1, 0);
			peer.Do("click Sit Button 1", "click buyin_okBtn");
			Table.RunUntil(() => GameData.hasGameStarted);
			Assert.True(GameData.hasGameStarted);
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// Standing up frees the seat on every client and leaves the stack in the balance; when the
	// admin leaves, the other player becomes admin.
	[Fact]
	public void StandingUpAndLeavingFreeTheSeats()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		using (Peer peer = SeatedPeerFirst())
		{
			Table.Sit(1, 0);
			Table.RunUntil(() => GameData.roomPlayers.Count == 2);
			Program.Click("backMenuBtn");
			Program.Click("standUp_Btn");
			Table.RunUntil(() => GameData.roomPlayers.Count == 1);
			Assert.False(GameData.isSitting);
			Assert.Equal(0, GameData.user_inGameBalance);
			Assert.Contains("gameTableMsg: \"Take a Seat To Play\"", Game.Show());
			Assert.Equal(1, Peer.Count(peer.WaitUntil(x => Peer.Count(x, "N and B") == 1), "N and B"));

			peer.Do("click to_lobbyBtn");
			Table.RunUntil(() => GameData.isUserAdmin);
			Assert.Empty(GameData.roomPlayers);
			Assert.Equal(GameData.user_id, GameData.admin_id);
			Program.Click("chatBtn");
			Game.Run(0.1f);
			Assert.Contains("has Left the Room", Game.Show());
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// Two ask for one seat: every client gives it to the first. A Facebook player's profile opens
	// his statistics; a guest's opens nothing.
	[Fact]
	public void ASeatAskedForTwiceGoesToTheFirst()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		WarpClient other = new WarpClient();
		other.Connect("4242");
		other.JoinRoom(GameData.joinedRoomAdd);
		other.SubscribeRoom(GameData.joinedRoomAdd);
		other.SetCustomUserData("4242", "{\"name\":\"Fred\",\"fblog\":\"1\",\"url\":\"http://127.0.0.1:1/p.jpg\",\"chips\":\"50\"}");
		Program.Click("Sit Button");
		JSONClass seat = new JSONClass();
		seat.Add("seat", "Seat1");
		Table.SendToRoom(other, "4242", "seat?", seat);
		Thread.Sleep(200);
		Program.Click("buyin_okBtn");
		Table.RunUntil(() => GameData.roomPlayers.Count == 1);
		Program.Click("chatBtn");
		Game.Run(1);
		Assert.False(GameData.isSitting);
		Assert.Equal("Seat1", GameData.roomPlayers[0].seat.name);
		Assert.Equal("Fred\n$50", Table.Profile("4242"));

		Table.Sit(1, 0);
		Program.Click("PlayerProfile(Clone)", 2);
		Assert.False(Gui.windowUserDataViewr.activeSelf);
		Program.Click("PlayerProfile(Clone)", 1);
		Assert.True(Gui.windowUserDataViewr.activeSelf);
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The connection drops at the table: the seats are cleared and the main menu comes back. A
	// return to the menu while the login window shows leaves the player there.
	[Fact]
	public void ALostConnectionAtTheTableClearsTheSeatsButNotTheLoginWindow()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		Table.Sit(1, 0);
		WarpClient.GetInstance().Disconnect();
		Table.RunUntil(() => Game.Show().StartsWith("[WindowMainMenu]") && GameData.isConnectedToServer);
		Assert.Null(Engine.Objects.Find(g => g.name == "PlayerProfile(Clone)"));

		Program.Click("btn_mainmenu_settings");
		Program.Click("btn_mainmenu_logout");
		Table.Wait(1);
		Gui.ReturnToMainMenu();
		Table.Wait(1);
		Assert.StartsWith("[WindowLogin]", Game.Show());
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// Another player leaves while this one's own leave is under way: his notice still comes, after
	// the table's room info is gone.
	[Fact]
	public void APlayerLeavingAsIGoToTheLobbyIsNoError()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		string room = GameData.joinedRoomAdd;
		WarpClient other = new WarpClient();
		other.Connect("4343");
		other.JoinRoom(room);
		Table.Wait(1);
		Program.Click("to_lobbyBtn");
		other.LeaveRoom(room);
		Table.Wait(1);
		Assert.StartsWith("[WindowMainMenu]", Game.Show());
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}
}
