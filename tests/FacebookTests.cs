using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using PokerClass;
using com.shephertz.app42.gaming.multiplayer.client;
using UnityEngine;
using Xunit;

// Issue 8: Facebook sign-in, the player's App42 record, daily chips, the statistics window and push sign-up.
public class FacebookTests : IDisposable
{
	WarpStandIn.WarpServer server = new WarpStandIn.WarpServer();
	/// <summary>
	/// A single instant feeds both date strings, so they agree with each other even if the test
	/// runs across midnight.
	/// </summary>
	DateTime now = DateTime.UtcNow;
	string today, startDay;

	public FacebookTests()
	{
		FB.Logout();
		GameData.isLogedinWithFB = GameData.isConnectedToServer = GameData.isReadyToConnect = false;
		ActiveUserInfoDatabase.userInfos.Clear();
		Environment.SetEnvironmentVariable("FB_USER", null);
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + server.Start(0));
		Game.Start();
		// today is day and month padded to two digits, then the year: 5 March 2026 gives
		// "05032026" (always eight characters). startDay is unpadded with dashes: "5-3-2026".
		today = now.Day.ToString("00") + now.Month.ToString("00") + now.Year;
		startDay = now.Day + "-" + now.Month + "-" + now.Year;
	}

	// The connection and the answers still on their way end here, not in the next test.
	public void Dispose()
	{
		WarpClient.GetInstance().Disconnect();
		FB.Logout();
		Game.Run(0.5f);
		// The flags are cleared after the half second of frames, so an answer handled in those
		// frames leaves none of them set for the next test.
		GameData.isLogedinWithFB = GameData.isConnectedToServer = GameData.isReadyToConnect = false;
		Environment.SetEnvironmentVariable("FB_USER", null);
		server.Stop();
	}

	/// <summary>
	/// Steps 1/30 s frames and sleeps 5 ms between them so the server gets real time. If the
	/// condition still fails after ten seconds, the assertion fails and prints the screen dump.
	/// </summary>
	static void RunUntil(Func<bool> done)
	{
		Stopwatch w = Stopwatch.StartNew();
		while (!done() && w.Elapsed.TotalSeconds < 10)
		{
			Engine.Step(1f / 30f);
			Thread.Sleep(5);
		}
		Assert.True(done(), Game.Show());
	}

	// Ann (1001, friend Bob 1002) logs in with the login button; record, when given, is her saved document.
	void Login(string record = null)
	{
		string user = Path.Combine(Game.Dir, "ann.json");
		// Ann has id 1001 and one friend, Bob, with id 1002.
		File.WriteAllText(user, "{\"id\":\"1001\",\"first_name\":\"Ann\",\"friends\":[{\"id\":\"1002\",\"first_name\":\"Bob\"}]}");
		Environment.SetEnvironmentVariable("FB_USER", user);
		if (record != null)
			File.WriteAllText(Data("base.general.json"), "[{\"docId\":\"d1\",\"doc\":" + record + "}]");
		// The login window gets half a second of frames before its button is clicked.
		Game.Run(0.5f);
		Program.Click("loginWindow_loginBtn");
	}

	static GameObject Obj(string name)
	{
		return Engine.Objects.Find(g => g.name == name);
	}

	static string Data(string file)
	{
		// The directory is created on demand, so a record can be seeded before the game has
		// written anything there.
		Directory.CreateDirectory(Environment.GetEnvironmentVariable("APP42_DATA"));
		return Path.Combine(Environment.GetEnvironmentVariable("APP42_DATA"), file);
	}

	static JsonNode Record()
	{
		// Reads the "doc" of the first stored document, the one the seeding writes.
		return JsonNode.Parse(File.ReadAllText(Data("base.general.json")))[0]["doc"];
	}

	string Saved(string lastDate)
	{
		// The numbers are chosen so derived values can be checked: 3 wins out of 12 hands shows as
		// 25.00%, 25000 shows as $25K, num_logins 7 becomes 8 after one login, and daily_bonus 4
		// becomes 5 on a new day.
		return "{\"id\":\"1001\",\"fbname\":\"Ann\",\"balance\":\"2500\",\"lastdata\":\"" + lastDate + "\",\"hands_played\":\"12\",\"hands_won\":\"3\","
			+ "\"highest_balance\":\"25000\",\"best_cards\":\" as ks qs js 10s\",\"max_hand_won_amount\":\"4200\",\"num_logins\":\"7\","
			+ "\"daily_bonus\":\"4\",\"friendsinvitedno\":\"2\",\"buy_menu_click\":\"1\",\"money_spent\":\"0\",\"androidids\":\"\",\"iosids\":\"\",\"start_date\":\"1-11-2026\"}";
	}

	[Fact]
	public void FacebookLoginShowsTheMainMenuAfterTheConnectionJobs()
	{
		Login();
		RunUntil(() => Game.Show().Contains("JOB: Connecting to Database"));
		string screen = Game.Show();
		Assert.Contains("user_name: \"Ann\"", screen);
		Assert.True(Obj("btn_mainmenu_logout").activeSelf);
		Assert.NotNull(Obj("pro_pic").GetComponent<Renderer>().material.mainTexture);
		// The checks compare where each job line sits in the screen text: the database line first,
		// then version, friends and info.
		int info = screen.IndexOf("JOB: Getting Facebook Info"), friends = screen.IndexOf("JOB: Getting Facebook Friends");
		int version = screen.IndexOf("JOB: Checking Game Version"), db = screen.IndexOf("JOB: Connecting to Database");
		Assert.True(db < version && version < friends && friends < info, screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WithNoFacebookUserTheLoginIsRefused()
	{
		Game.Run(0.5f);
		Program.Click("loginWindow_loginBtn");
		Game.Run(1);
		Assert.StartsWith("[WindowLogin]", Game.Show());
		Assert.False(FB.IsLoggedIn);
		Assert.Empty(Engine.exceptions);
	}

	// The new player's record is written before the connection; the window reads it back, best cards empty.
	[Fact]
	public void TheFirstLoginCreatesTheRecordThenConnects()
	{
		Login();
		// num_logins "1" shows the new record was written and this login counted. Waiting for the
		// connection as well keeps the later clicks from arriving too early.
		RunUntil(() => GameData.isConnectedToServer && (string)Record()["num_logins"] == "1");
		JsonNode doc = Record();
		Assert.Equal("1001", (string)doc["id"]);
		// A new player starts with a balance of 10000 and no hands played.
		Assert.Equal("10000", (string)doc["balance"]);
		Assert.Equal(startDay, (string)doc["start_date"]);
		Assert.Equal(today, (string)doc["lastdata"]);
		Assert.Equal("0", (string)doc["hands_played"]);
		Assert.False(Obj("WindowGotChipsMsg").activeSelf);

		Program.Click("btn_mainmenu_buyMore");
		// Opening the buy menu is counted in the record.
		RunUntil(() => (string)Record()["buy_menu_click"] == "1");

		Program.Click("btn_mainmenu_userInfoBtn");
		Game.Run(3);
		Assert.Contains("udv_startdate: \"" + startDay + "\"", Game.Show());
		// With best cards empty, the first card shows sprite PlayingCards_113.
		Assert.Contains("card (0): sprite PlayingCards_113", Game.Show());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AFoundRecordFillsGameDataAndGivesNoChipsTheSameDay()
	{
		Login(Saved(today));
		// The seeded num_logins of 7 becomes 8, which shows that the found record was loaded
		// rather than replaced.
		RunUntil(() => GameData.isConnectedToServer && (string)Record()["num_logins"] == "8");
		Assert.Equal(2500, GameData.user_balance);
		Assert.Equal(12, GameData.user_handPlayed);
		Assert.Equal(3, GameData.user_handWon);
		Assert.Equal(25000, GameData.user_maxBalanceEver);
		Assert.Equal(" as ks qs js 10s", GameData.user_bestCard);
		Assert.Equal(2, GameData.user_noOfFrndsInvited);
		Assert.Equal(4, GameData.user_dailyBonusGotTime);
		Assert.Equal("d1", GameData.user_docID);
		Assert.False(Obj("WindowGotChipsMsg").activeSelf);
		Assert.Contains("user_balance: \"$2,500\"", Game.Show());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ANewDateTopsTheBalanceUpAndKeepsTheDate()
	{
		// "1112026" has seven characters, while today always has eight, so the saved date never
		// matches and the daily top-up applies.
		Login(Saved("1112026"));
		RunUntil(() => GameData.isConnectedToServer);
		Assert.True(Obj("WindowGotChipsMsg").activeSelf);
		// The seeded balance of 2500 is raised to 10000, and daily_bonus goes from 4 to 5.
		Assert.Contains("user_balance: \"$10,000\"", Game.Show());
		JsonNode doc = Record();
		Assert.Equal("10000", (string)doc["balance"]);
		Assert.Equal("5", (string)doc["daily_bonus"]);
		Assert.Equal(today, (string)doc["lastdata"]);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheUserInfoButtonShowsTheRecordInTheStatisticsWindow()
	{
		Login(Saved(today));
		RunUntil(() => GameData.isConnectedToServer);
		Program.Click("btn_mainmenu_userInfoBtn");
		// Right after the click, before the record has been fetched, the window shows
		// "Updating..".
		Assert.Contains("udv_balance: \"Updating..\"", Game.Show());
		Game.Run(3);
		string screen = Game.Show();
		Assert.Contains("udv_name: \"Ann\"", screen);
		Assert.Contains("udv_handPlayed: \"12\"", screen);
		Assert.Contains("udv_winlossRation: \"25.00%\"", screen);
		Assert.Contains("udv_maxBalance: \"$25K\"", screen);
		Assert.Contains("udv_startdate: \"1-11-2026\"", screen);
		// card (4) is the fifth card, and its sprite id is that of "10s", the last of the saved
		// best cards.
		Assert.Equal(Card.GetIndex("10s"), Obj("udv_bestCard").transform.FindChild("card (4)").GetComponent<tk2dSlicedSprite>().spriteId);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheStatisticsWindowClosesForAGuestWithNoRecord()
	{
		Game.Run(0.5f);
		Program.Click("loginWindow_guestplayBtn");
		Game.Run(1);
		Program.Click("btn_mainmenu_userInfoBtn");
		// For a guest the window opens and then closes again within a second.
		Assert.True(Obj("windowUserDataViewr").activeSelf);
		Game.Run(1);
		Assert.False(Obj("windowUserDataViewr").activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	// A device signed up for another player is signed up again; logout signs it off and logs out of Facebook.
	[Fact]
	public void LoginSubscribesTheDeviceAndLogoutUnsubscribesIt()
	{
		// A registerID of another player ("999") is expected to be replaced by Ann's id 1001.
		PlayerPrefs.SetString("registerID", "999");
		Login();
		RunUntil(() => PlayerPrefs.GetString("registerID", "null") == "1001");
		Assert.Contains("\"userName\": \"1001\"", File.ReadAllText(Data("push.devices.json")));
		RunUntil(() => GameData.isConnectedToServer && !Obj("ConnectionJob").activeSelf);
		Program.Click("btn_mainmenu_settings");
		Program.Click("btn_mainmenu_logout");
		// After logout the key is gone, so GetString falls back to its default of "null".
		RunUntil(() => PlayerPrefs.GetString("registerID", "null") == "null");
		Game.Run(1);
		Assert.DoesNotContain("1001", File.ReadAllText(Data("push.devices.json")));
		Assert.False(FB.IsLoggedIn);
		Assert.StartsWith("[WindowLogin]", Game.Show());
		Assert.Empty(Engine.exceptions);
	}
}
