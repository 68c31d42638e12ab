/*
 * Exercises the table flows from a guest's main menu: the all-tables list and its refresh, the
 * hold'em stakes window, Play Now, join buttons and invitations, and leaving a room. Every test
 * starts through StartTests.GuestInMainMenu and stops the server at its end. Other WarpClient
 * instances act as second players that join or delete rooms. RunUntil polls game time until a
 * condition holds, Rows reads the list back as text, and AssertAtTable checks the seat layout and
 * the joined-room state in GameData.
 */
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;
using UnityEngine;
using Xunit;

public class TablesTests
{
	static GameObject Named(string name) { return Engine.Objects.Find(g => g.name == name); }

	// Runs the game until done (the answers come at the pace of the server), then a second more.
	static void RunUntil(System.Func<bool> done)
	{
		// The loop is capped at 300 steps of 0.1 seconds, which is 30 seconds of game time. A
		// condition that never comes true ends the loop instead of hanging, and the asserts after
		// it then fail.
		for (int i = 0; i < 300 && !done(); i++)
			Game.Run(0.1f);
		Game.Run(1);
	}

	/// <summary>
	/// joinedRoomInfo becomes non-null once a room is joined, which makes it the signal for having
	/// reached a table.
	/// </summary>
	static void RunToTable() { RunUntil(() => GameData.joinedRoomInfo != null); }

	// The rows of the all-tables list, as "name players blind min/max", and their join buttons.
	static List<string> Rows(List<JoinButtonEventListener> buttons = null)
	{
		List<string> rows = new List<string>();
		// Enumerating a Transform yields its children, one per list row.
		foreach (Transform row in Named("template_container").transform)
		{
			// The array of child names is overwritten in place with each child's text, giving a
			// row such as "Table 1 0/5 2 20/400".
			string[] cells = { "RoomName", "Players", "Blind", "MinMax" };
			for (int i = 0; i < cells.Length; i++)
				cells[i] = row.FindChild(cells[i]).GetComponent<tk2dTextMesh>().text;
			rows.Add(string.Join(" ", cells));
			// The join buttons are collected in the same order as the rows.
			if (buttons != null) buttons.Add(row.FindChild("JoinButton").GetComponent<JoinButtonEventListener>());
		}
		return rows;
	}

	internal static List<JoinButtonEventListener> RefreshedList()
	{
		Program.Click("btn_mainmenu_alltables");
		Game.Run(0.5f);
		Program.Click("btn_gametable_refresh");
		// The list is ready once the connection job is gone from the screen.
		RunUntil(() => !Game.Show().Contains("[ConnectionJob]"));
		List<JoinButtonEventListener> buttons = new List<JoinButtonEventListener>();
		Rows(buttons);
		return buttons;
	}

	static void AssertAtTable(string name, int seats)
	{
		string screen = Game.Show();
		Assert.StartsWith("[WindowGameTable]", screen);
		Assert.Contains("gameTableMsg: \"Take a Seat To Play\"", screen);
		GUIManager gui = Named("GUIManager").GetComponent<GUIManager>();
		// Only the seat array matching the room's size may be visible. The first seat of the other
		// array must be inactive.
		Assert.True((seats == 5 ? gui.seats_5 : gui.seats_9)[0].activeInHierarchy);
		Assert.False((seats == 5 ? gui.seats_9 : gui.seats_5)[0].activeSelf);
		Assert.Equal(name, GameData.joinedRoomInfo.roomName);
		Assert.Equal(seats, GameData.joinedRoomInfo.maxUser);
		// joinedRoomAdd holds the joined room's id.
		Assert.Equal(GameData.joinedRoomInfo.roomID, GameData.joinedRoomAdd);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheRefreshButtonListsEveryRoom()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		RefreshedList();
		Assert.StartsWith("[WindowHoldemTables]", Game.Show());
		// The server starts with these four rooms, all empty.
		Assert.Equal(new[] { "Table 1 0/5 2 20/400", "Table 2 0/9 2 20/400", "Table 3 0/5 20 200/4000", "Table 4 0/9 200 2000/40000" }, Rows());
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The zone has no room left: the list empties and its job ends.
	[Fact]
	public void TheRefreshButtonEmptiesTheListOfAnEmptyZone()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		WarpClient other = new WarpClient();
		other.Connect("Other");
		RefreshedList();
		// The other client deletes every listed room, and the one-second Run lets the deletions
		// arrive before the refresh.
		foreach (RoomInfo room in GameData.room_infos)
			other.DeleteRoom(room.roomID);
		Game.Run(1);
		Program.Click("btn_gametable_refresh");
		RunUntil(() => !Game.Show().Contains("[ConnectionJob]"));
		Assert.Empty(Rows());
		Assert.DoesNotContain("[ConnectionJob]", Game.Show());
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	[Fact]
	public void TheHoldemWindowJoinsTheTableOfItsStakesAndSize()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		Program.Click("btn_mainmenu_holdem");
		Game.Run(0.5f);
		string screen = Game.Show();
		Assert.Contains("holdem_stakes: \"$1/$2\"", screen);
		Assert.Contains("holdem_minmax: \"$20/$400\"", screen);
		// Scrolling to 0.2 and picking the nine-seat button selects $100/$200 stakes, which only
		// Table 4 (blind 200, nine seats) has.
		Program.Command("scroll holdem_scroll 0.2");
		Program.Click("holdem_9PBtn");
		Assert.Contains("holdem_stakes: \"$100/$200\"", Game.Show());
		Program.Click("holdem_btnJoin");
		RunToTable();
		AssertAtTable("Table 4", 9);
		server.Stop();
	}

	// No room has these stakes: the listener makes a turn room with the properties and joins it.
	[Fact]
	public void StakesThatNoTableHasMakeANewTable()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		Program.Click("btn_mainmenu_holdem");
		Game.Run(0.5f);
		// Scrolling to 0.99 picks a blind of 500000000, which no listed room has.
		Program.Command("scroll holdem_scroll 0.99");
		Program.Click("holdem_btnJoin");
		RunToTable();
		AssertAtTable(GameData.joinedRoomInfo.roomName, 5);
		Assert.StartsWith("TrunRoom", GameData.joinedRoomInfo.roomName);
		Assert.Equal("500000000", GameData.joinedRoomInfo.properties["Blind"]);
		Assert.Equal("1", GameData.joinedRoomInfo.properties["isEmpty"]);
		server.Stop();
	}

	[Fact]
	public void PlayNowJoinsATableWithPlayers()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		RefreshedList();
		// room_infos[2] is the third row, Table 3, and the other client joins it so that it is the
		// only table with a player.
		string table3 = GameData.room_infos[2].roomID;
		WarpClient other = new WarpClient();
		other.Connect("Other");
		other.JoinRoom(table3);
		Program.Click("btn_gametable_back");
		Game.Run(0.5f);
		Program.Click("btn_mainmenu_play");
		RunToTable();
		AssertAtTable("Table 3", 5);
		server.Stop();
	}

	// Every table is empty: the second try finds none either, so a table of the Play Now
	// properties is made.
	[Fact]
	public void PlayNowMakesATableWhenNoneHasPlayers()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		Program.Click("btn_mainmenu_play");
		RunToTable();
		AssertAtTable(GameData.joinedRoomInfo.roomName, 5);
		Assert.StartsWith("TrunRoom", GameData.joinedRoomInfo.roomName);
		Assert.Equal("2", GameData.joinedRoomInfo.properties["Blind"]);
		// The Play Now flag must be cleared once the made table is joined.
		Assert.False(Named("GUIManager").GetComponent<GUIManager>().isPlayNowBtnHit);
		server.Stop();
	}

	// From the list: the first row's table. An invitation to another room leaves that table
	// first; one to the room the player is in only closes the invitation window.
	[Fact]
	public void AJoinButtonEntersItsRoomLeavingTheCurrentOne()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		RefreshedList();
		// The first JoinButton found is the first row's, so the player goes to Table 1.
		Program.Click("JoinButton");
		RunToTable();
		AssertAtTable("Table 1", 5);

		GUIManager gui = Named("GUIManager").GetComponent<GUIManager>();
		gui.ShowInvitation("Come", GameData.room_infos[3].roomID);
		Program.Click("of_invitation_joinBtn");
		RunToTable();
		AssertAtTable("Table 4", 9);
		Assert.False(gui.WindowFriendsInvitation.activeSelf);
		gui.ShowInvitation("Come", GameData.room_infos[3].roomID);
		Program.Click("of_invitation_joinBtn");
		// RunToTable would end at once here because joinedRoomInfo is already set, so a fixed
		// second is run instead.
		Game.Run(1);
		AssertAtTable("Table 4", 9);
		Assert.False(gui.WindowFriendsInvitation.activeSelf);

		Program.Click("to_lobbyBtn");
		RunUntil(() => GameData.joinedRoomAdd == "");
		RefreshedList();
		// After leaving, every table shows 0 players again.
		Assert.Equal(new[] { "Table 1 0/5 2 20/400", "Table 2 0/9 2 20/400", "Table 3 0/5 20 200/4000", "Table 4 0/9 200 2000/40000" }, Rows());
		server.Stop();
	}

	// The lobby button leaves the room (its list row shows nobody), and so does the room's end.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LeavingOrLosingTheRoomReturnsToTheMainMenu(bool destroyed)
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		Program.Click("btn_mainmenu_play");
		RunToTable();
		string name = GameData.joinedRoomInfo.roomName;
		WarpClient other = new WarpClient();
		other.Connect("Other");
		if (destroyed)
			other.DeleteRoom(GameData.joinedRoomAdd);
		else
			Program.Click("to_lobbyBtn");
		RunUntil(() => GameData.joinedRoomAdd == "");
		Assert.StartsWith("[WindowMainMenu]", Game.Show());
		Assert.Equal("", GameData.joinedRoomAdd);
		Assert.Null(GameData.joinedRoomInfo);
		RefreshedList();
		// Play Now made a fifth room. It stays listed after the player leaves, showing nobody, and
		// is gone when it was deleted.
		Assert.Equal(destroyed ? 4 : 5, Rows().Count);
		if (!destroyed)
			Assert.Equal(name + " 0/5 2 20/400", Rows()[4]);
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}
}
