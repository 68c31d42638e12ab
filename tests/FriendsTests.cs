using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using UnityEngine;
using Xunit;

// What reaches a friend's own client: each call to his listeners as "method args".
public class Heard : DispatchProxy
{
	/// <summary>
	/// Shared by every friend client and kept in the order calls arrive. The constructor clears it,
	/// so lines never carry over between tests.
	/// </summary>
	public static List<string> lines = new List<string>();
	protected override object Invoke(MethodInfo m, object[] a)
	{
		// A RoomEvent argument is recorded by its room id and every other argument by its string
		// form. For example, onJoinRoomDone for room 123 is recorded as "onJoinRoomDone 123",
		// which is what Online splits to get the room.
		lines.Add(m.Name + " " + string.Join(" ", a.Select(x => x is RoomEvent e ? e.getData().getId() : x)));
		return null;
	}
}

// Issue 9: friends. Ann (9001) is the player; her friends Bob (9002) and Cid (9003) are online when a
// WarpClient of theirs is connected under their id.
public class FriendsTests : IDisposable
{
	WarpStandIn.WarpServer server = new WarpStandIn.WarpServer();
	/// <summary>
	/// Every client made by Online is kept here so that RunUntil can update it and Dispose can
	/// disconnect it.
	/// </summary>
	List<WarpClient> friends = new List<WarpClient>();

	public FriendsTests()
	{
		FB.Logout();
		Heard.lines.Clear();
		GameData.isLogedinWithFB = GameData.isConnectedToServer = GameData.onFrndsTableWindow = false;
		GameData.joinedRoomAdd = string.Empty;
		GameData.joinedRoomInfo = null;
		// The room ids found for friends carry over between tests unless they are cleared here.
		GameData.friends_room_ids.Clear();
		Environment.SetEnvironmentVariable("FB_USER", null);
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + server.Start(0));
		Game.Start();
	}

	public void Dispose()
	{
		foreach (WarpClient c in friends)
			c.Disconnect();
		WarpClient.GetInstance().Disconnect();
		FB.Logout();
		Game.Run(0.5f);
		GameData.isLogedinWithFB = GameData.isConnectedToServer = GameData.onFrndsTableWindow = false;
		Environment.SetEnvironmentVariable("FB_USER", null);
		server.Stop();
	}

	void RunUntil(Func<bool> done)
	{
		Stopwatch w = Stopwatch.StartNew();
		while (!done() && w.Elapsed.TotalSeconds < 10)
		{
			// Each friend client is updated here, so their requests and notifications are handled
			// in the same loop as the game's frames.
			foreach (WarpClient c in friends)
				c.Update();
			Engine.Step(1f / 30f);
			Thread.Sleep(5);
		}
		Assert.True(done(), Game.Show());
	}

	// Ann logs in with these friends and waits in the main menu.
	void Login(string friendsJson = "[{\"id\":\"9002\",\"first_name\":\"Bob\"},{\"id\":\"9003\",\"first_name\":\"Cid\"}]")
	{
		string user = Path.Combine(Game.Dir, "ann.json");
		File.WriteAllText(user, "{\"id\":\"9001\",\"first_name\":\"Ann\",\"friends\":" + friendsJson + "}");
		Environment.SetEnvironmentVariable("FB_USER", user);
		Game.Run(0.5f);
		Program.Click("loginWindow_loginBtn");
		// Login ends only when Ann is connected and the connection overlay has gone from the
		// screen, so later clicks land on the main menu.
		RunUntil(() => GameData.isConnectedToServer && !Game.Show().Contains("[ConnectionJob]"));
	}

	// A friend comes online; atTable sits him (in the room list) at the 20-blind, 5-seat table. Returns his room.
	string Online(string id, bool atTable)
	{
		WarpClient c = new WarpClient();
		c.AddNotificationListener(DispatchProxy.Create<NotifyListener, Heard>());
		c.AddRoomRequestListener(DispatchProxy.Create<RoomRequestListener, Heard>());
		friends.Add(c);
		c.Connect(id);
		RunUntil(() => c.GetConnectionState() == 2);
		// The custom data names the friend by his id and marks him as a Facebook login with zero
		// chips.
		c.SetCustomUserData(id, "{\"name\":\"" + id + "\",\"fblog\":\"1\",\"url\":\"\",\"chips\":\"0\"}");
		if (!atTable)
			return "";
		c.JoinRoomWithProperties(new Dictionary<string, object> { { "Blind", "20" }, { "Player", "5" } });
		RunUntil(() => Heard.lines.Any(l => l.StartsWith("onJoinRoomDone")));
		// First takes the earliest onJoinRoomDone in the shared list, so with two seated friends
		// it would return the first friend's room. Each test seats at most one friend.
		return Heard.lines.First(l => l.StartsWith("onJoinRoomDone")).Split(' ')[1];
	}

	static GameObject Obj(string name) { return Engine.Objects.Find(g => g.name == name); }

	// The rows of a list: each row's "Name" and the named button.
	static List<Transform> Rows(string container) { return Obj(container).transform.Cast<Transform>().ToList(); }

	void OpenPlayWithFriends()
	{
		Program.Click("btn_mainmenu_playWithFrnds");
		// Waits both for the overlay to go and for the play-with-friends window to be the one on
		// top.
		RunUntil(() => !Game.Show().Contains("[ConnectionJob]") && Game.Show().StartsWith("[WindowPlayWithFriends]"));
	}

	// Bob is at a table, Cid in the lobby, Dan offline: online rows with a join button or "In Lobby",
	// an offline row with a ping button, each with a picture (blank, no network).
	[Fact]
	public void PlayWithFriendsListsOnlineAndOfflineFriendsWithPictures()
	{
		Login("[{\"id\":\"9002\",\"first_name\":\"Bob\"},{\"id\":\"9003\",\"first_name\":\"Cid\"},{\"id\":\"9004\",\"first_name\":\"Dan Smith\"}]");
		Online("9002", true);
		Online("9003", false);
		OpenPlayWithFriends();
		List<Transform> on = Rows("playwithFrnds_OnF_container"), off = Rows("playwithFrnds_OffF_container");
		// Online rows follow the order of the friends list, Bob before Cid.
		Assert.Equal(new[] { "Bob", "Cid" }, on.Select(r => r.FindChild("Name").GetComponent<tk2dTextMesh>().text));
		Assert.True(on[0].FindChild("JoinButton").GetComponent<Collider>().enabled);
		// A friend who is online but at no table gets a disabled join button labelled "In Lobby".
		Assert.False(on[1].FindChild("JoinButton").GetComponent<Collider>().enabled);
		Assert.Equal("In Lobby", on[1].FindChild("JoinButton/ButtonGraphic/Text").GetComponent<tk2dTextMesh>().text);
		// "Dan Smith" is shown by first name only.
		Assert.Equal("Dan", off.Single().FindChild("Name").GetComponent<tk2dTextMesh>().text);
		RunUntil(() => on.Concat(off).All(r => r.FindChild("ProPic").GetComponent<Renderer>().material.mainTexture != null));
		// With no network the picture is a blank texture with an empty name, but it is still set.
		Assert.Equal("", off[0].FindChild("ProPic").GetComponent<Renderer>().material.mainTexture.name);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnOnlineFriendsJoinButtonEntersHisTable()
	{
		Login();
		string room = Online("9002", true);
		OpenPlayWithFriends();
		Program.Click("JoinButton");
		RunUntil(() => GameData.joinedRoomInfo != null && Game.Show().StartsWith("[WindowGameTable]"));
		Assert.Equal(room, GameData.joinedRoomAdd);
		Assert.Equal("Table 3", GameData.joinedRoomInfo.roomName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PingingAnOfflineFriendSendsHimAPush()
	{
		Login();
		OpenPlayWithFriends();
		Assert.Empty(Rows("playwithFrnds_OnF_container"));
		// With no friend online, Bob and Cid are both offline rows. The push going to 9003 shows
		// that the second ping button belongs to Cid.
		Program.Click("PingButton", 2);
		string pushes = Path.Combine(Environment.GetEnvironmentVariable("APP42_DATA"), "push.messages.json");
		RunUntil(() => File.Exists(pushes));
		JsonNode push = JsonNode.Parse(File.ReadAllText(pushes))[0];
		Assert.Equal("9003", (string)push["userName"]);
		Assert.Equal("Ann wants to play poker with you. Click here to join!", (string)push["message"]);
		Assert.True(Obj("WindowPingMsgSend").activeSelf);
		Program.Click("pingMsgOkBtn");
		Assert.False(Obj("WindowPingMsgSend").activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AGuestGetsTheLoginWithFacebookMessage()
	{
		Game.Run(0.5f);
		Program.Click("loginWindow_guestplayBtn");
		RunUntil(() => GameData.isConnectedToServer);
		Program.Click("btn_mainmenu_playWithFrnds");
		// A guest sees the Facebook message box and never opens the play-with-friends window.
		Assert.True(Obj("WindowLoginWithFBMsgBox").activeSelf);
		Assert.False(Obj("WindowPlayWithFriends").activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WithNoFriendsTheListsAreEmptyAndTheOverlayGoes()
	{
		Login("[]");
		OpenPlayWithFriends();
		Assert.Empty(Rows("playwithFrnds_OnF_container"));
		Assert.Empty(Rows("playwithFrnds_OffF_container"));
		Assert.Empty(Engine.exceptions);
	}

	// At the table the invite button lists the online friends only; a friend's invite button sends him this room.
	[Fact]
	public void TheInviteButtonSendsAFriendThisRoom()
	{
		Login();
		string room = Online("9002", true);
		Program.Click("btn_mainmenu_play");
		RunUntil(() => GameData.joinedRoomInfo != null && Game.Show().StartsWith("[WindowGameTable]"));
		Assert.Equal(room, GameData.joinedRoomAdd);
		Program.Click("inviteBtn");
		RunUntil(() => Obj("WindowOnlineFriends").activeSelf);
		// Only Bob is listed, because Cid has no connected client.
		Assert.Equal(new[] { "Bob" }, Rows("of_template_container").Select(r => r.FindChild("Name").GetComponent<tk2dTextMesh>().text));
		Program.Click("InviteButton");
		RunUntil(() => Heard.lines.Any(l => l.StartsWith("onPrivateChatReceived 9001") && l.Contains("invite")));
		// Removing the prefix "onPrivateChatReceived 9001 " leaves the chat text, which is JSON
		// holding the inviter's name and the room id.
		JsonNode m = JsonNode.Parse(Heard.lines.First(l => l.Contains("invite")).Substring("onPrivateChatReceived 9001 ".Length));
		Assert.Equal("Ann", (string)m["name"]);
		Assert.Equal(room, (string)m["room"]);
		Program.Click("of_cancelBtn");
		Assert.False(Obj("WindowOnlineFriends").activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	// The invitation's join button brings Ann to the table, then only closes it while she is there; cancel closes it.
	[Fact]
	public void AnInvitationShowsWhoInvitesAndJoinsHisTable()
	{
		Login();
		string room = Online("9002", true);
		// The message has the same name and room fields as the one the game sends, plus a sender
		// and the "invite" key.
		string invite = "{\"sender\":\"9002\",\"key\":\"invite\",\"name\":\"Bob\",\"room\":\"" + room + "\"}";
		friends[0].sendPrivateChat("9001", invite);
		RunUntil(() => Obj("WindowFriendsInvitation").activeSelf);
		Assert.Contains("of_invitationText: \"Bob invites you to play at the table\"", Game.Show());
		Program.Click("of_invitation_joinBtn");
		RunUntil(() => GameData.joinedRoomInfo != null && Game.Show().StartsWith("[WindowGameTable]"));
		Assert.Equal(room, GameData.joinedRoomAdd);
		Assert.False(Obj("WindowFriendsInvitation").activeSelf);
		// A second invitation arrives while Ann is already at that table. Join then only closes
		// the window, and her room stays the same.
		friends[0].sendPrivateChat("9001", invite);
		RunUntil(() => Obj("WindowFriendsInvitation").activeSelf);
		Program.Click("of_invitation_joinBtn");
		Game.Run(1);
		Assert.False(Obj("WindowFriendsInvitation").activeSelf);
		Assert.Equal(room, GameData.joinedRoomAdd);
		friends[0].sendPrivateChat("9001", invite);
		RunUntil(() => Obj("WindowFriendsInvitation").activeSelf);
		Program.Click("of_invitation_cancelBtn");
		Assert.False(Obj("WindowFriendsInvitation").activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	// Only the table where a friend sits is listed; refresh lists it again, its join button enters it; back
	// returns to the main menu.
	[Fact]
	public void FriendsTablesListsTheTablesWhereFriendsSit()
	{
		Login();
		string room = Online("9002", true);
		Program.Click("btn_mainmenu_frndstables");
		RunUntil(() => Rows("f_template_container").Count == 1);
		Program.Click("btn_frndtable_refresh");
		Game.Run(0.5f);
		// The list must still hold exactly one row once the refresh has finished and the overlay
		// has gone.
		RunUntil(() => !Game.Show().Contains("[ConnectionJob]") && Rows("f_template_container").Count == 1);
		List<Transform> rows = Rows("f_template_container");
		Assert.Equal("Table 3", rows[0].FindChild("RoomName").GetComponent<tk2dTextMesh>().text);
		// "1/5" means Bob is the one player at a table of five seats.
		Assert.Equal("1/5", rows[0].FindChild("Players").GetComponent<tk2dTextMesh>().text);
		Program.Click("btn_frndtable_back");
		RunUntil(() => Game.Show().StartsWith("[WindowMainMenu]"));
		Program.Click("btn_mainmenu_frndstables");
		RunUntil(() => Rows("f_template_container").Count == 1);
		Program.Click("JoinButton");
		RunUntil(() => GameData.joinedRoomInfo != null && Game.Show().StartsWith("[WindowGameTable]"));
		Assert.Equal(room, GameData.joinedRoomAdd);
		Assert.Empty(Engine.exceptions);
	}

	// The Facebook dialog invites both friends; the record counts them.
	[Fact]
	public void FacebookInvitesAddToTheInvitedCount()
	{
		Login();
		OpenPlayWithFriends();
		Program.Click("playWithFrnds_inviteBtn");
		string records = Path.Combine(Environment.GetEnvironmentVariable("APP42_DATA"), "base.general.json");
		// Both friends in Ann's list are invited, so the record's count becomes "2" and GameData
		// matches it.
		RunUntil(() => (string)JsonNode.Parse(File.ReadAllText(records))[0]["doc"]["friendsinvitedno"] == "2");
		Assert.Equal(2, GameData.user_noOfFrndsInvited);
		Assert.Empty(Engine.exceptions);
	}
}
