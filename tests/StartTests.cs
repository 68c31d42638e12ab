/*
 * Drives the game's start-up path end to end against a WarpStandIn.WarpServer: the login window,
 * the version check fed by a JSON document written under APP42_DATA, guest login with its
 * encrypted balance, settings that outlive a restart, logout, and recovery from a lost server or a
 * taken name. GuestInMainMenu is the shared entry point, and TablesTests uses it too. It clears
 * the static GameData flags, points WARP_SERVER at a fresh server and clicks through to the main
 * menu. Each test that gets a server from it stops that server at its end, and each test checks
 * that Engine.exceptions stayed empty.
 */
using System;
using System.IO;
using com.shephertz.app42.gaming.multiplayer.client;
using UnityEngine;
using Xunit;

public class StartTests
{
	// Starts the game with a server of its own, lets a guest in and waits for the main menu.
	public static WarpStandIn.WarpServer GuestInMainMenu()
	{
		WarpStandIn.WarpServer server = new WarpStandIn.WarpServer();
		// Set before Game.Start so that the game started below reads this server's address. The
		// port is the number Start returns, and the lost-connection test later parses it back out
		// of WARP_SERVER.
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + server.Start(0));
		// The game's state that an earlier test left behind.
		GameData.joinedRoomAdd = string.Empty;
		GameData.joinedRoomInfo = null;
		// The chained assignment sets all five flags to false in one statement.
		GameData.isGameHalt = GameData.isConnectedToServer = GameData.isUserAdmin = GameData.isPlaying = GameData.isSitting = false;
		Game.Start();
		// One second lets the login window appear before its guest button is clicked, and the
		// second Run gives the connection time to reach the main menu.
		Game.Run(1);
		Program.Click("loginWindow_guestplayBtn");
		Game.Run(1);
		return server;
	}

	/// <summary>
	/// CreateDirectory does nothing if the folder already exists. The document is a JSON array of
	/// records, each with a docId and a doc, and the version check reads it from base.version.json.
	/// </summary>
	static void WriteVersion(string doc)
	{
		Directory.CreateDirectory(Environment.GetEnvironmentVariable("APP42_DATA"));
		File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("APP42_DATA"), "base.version.json"), doc);
	}

	[Fact]
	public void TheGameStartsAtTheLoginWindow()
	{
		Game.Start();
		Game.Run(1);
		string screen = Game.Show();
		Assert.StartsWith("[WindowLogin]", screen);
		Assert.Contains("loginWindow_loginBtn: button", screen);
		Assert.Contains("loginWindow_guestplayBtn: button", screen);
		Assert.DoesNotContain("[ConnectionJob]", screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ANewerServerVersionAsksForTheUpdateAndItsButtonQuits()
	{
		Game.Start();
		WriteVersion("[{\"docId\":\"version\",\"doc\":{\"v_android\":\"1.2.0\"}}]");
		Game.Run(0.03f);
		Assert.Contains("log: \"Checking Game Version\"", Game.Show());
		Game.Run(1);
		// Carriage returns are removed so the expected text, written with \n only, matches
		// whatever line endings Show produces.
		Assert.Contains("[WindowVersionMisMatch]\n  version_okBtn: button\n    ButtonGraphic: sprite 0\n  version_msg: \"Please download the latest update!\"", Game.Show().Replace("\r", ""));
		Program.Click("version_okBtn");
		Assert.True(Engine.quitting);
		Assert.Empty(Engine.exceptions);
	}

	// An older server version lets the player on, also one whose part has two digits (1.0.20 is
	// older than 1.1.5); no version document (2601) asks for the update;
	// storage that fails without an app error code (its folder is a file) means no internet.
	[Theory]
	[InlineData("[{\"docId\":\"version\",\"doc\":{\"v_android\":\"1.0.9\"}}]", null)]
	[InlineData("[{\"docId\":\"version\",\"doc\":{\"v_android\":\"1.0.20\"}}]", null)]
	[InlineData("[]", "Please download the latest update!")]
	[InlineData(null, "No Internet Connection Found!")]
	public void TheVersionAnswerDecidesWhetherThePlayerGoesOn(string doc, string message)
	{
		// With a null doc, an empty file is written at the APP42_DATA path itself, so the version
		// document can't be stored or read there.
		Game.Start();
		if (doc != null)
			WriteVersion(doc);
		else
			File.WriteAllText(Environment.GetEnvironmentVariable("APP42_DATA"), "");
		Game.Run(1);
		string screen = Game.Show();
		Assert.DoesNotContain("[ConnectionJob]", screen);
		// A null message means the player goes on, so the only check is that no mismatch window
		// opened.
		if (message == null)
			Assert.DoesNotContain("WindowVersionMisMatch", screen);
		else
			Assert.Contains("version_msg: \"" + message + "\"", screen);
		Assert.Empty(Engine.exceptions);
	}

	// A return to the main menu from the login window leaves the player there, not logged in.
	[Fact]
	public void TheListenersReturnToTheMainMenuKeepsTheLoginWindow()
	{
		Game.Start();
		Game.Run(1);
		new AssemblyCSharp.AppWarpListener().ReturnToMainMenu();
		Game.Run(1);
		Assert.StartsWith("[WindowLogin]", Game.Show());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GuestPlayReachesAConnectedMainMenu()
	{
		// The login count is read before login because GameData keeps it between tests, and one
		// guest login must raise it by exactly one.
		int logins = GameData.user_totalLogin;
		WarpStandIn.WarpServer server = GuestInMainMenu();
		string screen = Game.Show();
		Assert.StartsWith("[WindowMainMenu]", screen);
		Assert.Contains("user_balance: \"$10,000\"", screen);
		Assert.DoesNotContain("[ConnectionJob]", screen);
		Assert.DoesNotContain("[noNetText]", screen);
		Assert.True(GameData.isConnectedToServer);
		// The client's session id must be the same one saved under "SessionID" in PlayerPrefs.
		Assert.Equal(WarpClient.GetInstance().GetSessionId(), PlayerPrefs.GetInt("SessionID"));
		Assert.Equal(logins + 1, GameData.user_totalLogin);
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The saved balance is kept encrypted, and a guest never starts below 10000.
	[Theory]
	[InlineData("25000", "$25,000")]
	[InlineData("500", "$10,000")]
	public void TheGuestBalanceIsReadEncryptedWithAFloor(string saved, string shown)
	{
		Game.Start();
		SecurePlayerPrefs.SetString("guestbalance", saved, "YOUR_PREFS_PASSWORD");
		// The saved text must not appear in the prefs file, which shows it was stored encrypted.
		Assert.DoesNotContain(saved, File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS")));
		Game.Run(1);
		Program.Click("loginWindow_guestplayBtn");
		Assert.Contains("user_balance: \"" + shown + "\"", Game.Show());
		// The floor applies only to what is shown. With 500 saved, the screen shows $10,000 while
		// the stored value stays "500".
		Assert.Equal(saved, SecurePlayerPrefs.GetString("guestbalance", "0", "YOUR_PREFS_PASSWORD"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheSettingsFlipSoundAndVibrateAndKeepThemAfterARestart()
	{
		WarpStandIn.WarpServer server = GuestInMainMenu();
		Program.Click("btn_mainmenu_settings");
		Assert.Contains("[settingsButtonsContainer]", Game.Show());
		Program.Click("btn_mainmenu_sound");
		// Choosing sound closes the settings container, so settings is opened again before each
		// further button.
		Assert.DoesNotContain("[settingsButtonsContainer]", Game.Show());
		Program.Click("btn_mainmenu_settings");
		Program.Click("btn_mainmenu_vibrate");
		Program.Click("btn_mainmenu_settings");
		string screen = Game.Show();
		// After one toggle each, the sound and vibrate buttons show these sprite indices, and the
		// restart below must bring back the same ones.
		Assert.Contains("btn_mainmenu_sound: button\n    ButtonGraphic: sprite 13", screen);
		Assert.Contains("btn_mainmenu_vibrate: button\n    ButtonGraphic: sprite 23", screen);
		Assert.False(AudioManager.instance.isSoundOn);

		// The path is read before Game.Start because the new game uses another prefs file. The old
		// file is copied there, and Reload makes PlayerPrefs read the copied values. The server
		// from GuestInMainMenu keeps running for the second login.
		string prefs = Environment.GetEnvironmentVariable("PLAYERPREFS");
		Game.Start();
		File.Copy(prefs, Environment.GetEnvironmentVariable("PLAYERPREFS"));
		PlayerPrefs.Reload();
		Game.Run(1);
		Program.Click("loginWindow_guestplayBtn");
		Program.Click("btn_mainmenu_settings");
		screen = Game.Show();
		Assert.Contains("btn_mainmenu_sound: button\n    ButtonGraphic: sprite 13", screen);
		Assert.Contains("btn_mainmenu_vibrate: button\n    ButtonGraphic: sprite 23", screen);
		Assert.False(AudioManager.instance.isSoundOn);
		Program.Click("btn_mainmenu_sound");
		Assert.True(AudioManager.instance.isSoundOn);
		// Turning sound back on stores 1 under "sound".
		Assert.Equal(1, PlayerPrefs.GetInt("sound"));
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	[Fact]
	public void LogoutDisconnectsAndGuestPlayWorksAgain()
	{
		WarpStandIn.WarpServer server = GuestInMainMenu();
		Program.Click("btn_mainmenu_settings");
		Program.Click("btn_mainmenu_logout");
		// Logout sets the manager's disconnected state. The next guest click only clears it and
		// leaves the player at the login window, with connection state 0, and it takes a second
		// click to connect.
		Assert.True(AppWarpManager.instance.isDisconnected());
		Program.Click("loginWindow_guestplayBtn");
		Game.Run(1);
		Assert.StartsWith("[WindowLogin]", Game.Show());
		Assert.False(GameData.isConnectedToServer);
		Assert.Equal(0, WarpClient.GetInstance().GetConnectionState());
		Assert.False(AppWarpManager.instance.isDisconnected());

		Program.Click("loginWindow_guestplayBtn");
		Game.Run(1);
		Assert.StartsWith("[WindowMainMenu]", Game.Show());
		Assert.True(GameData.isConnectedToServer);
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The server goes away: the no-network text shows, the recovery fails and the manager retries
	// until a server answers on that port again.
	[Fact]
	public void ALostConnectionShowsTheNoNetTextUntilTheServerIsBack()
	{
		WarpStandIn.WarpServer server = GuestInMainMenu();
		// Seven seconds give the game time to notice the loss, fail its recovery and show the
		// no-network text while it keeps retrying.
		server.Stop();
		Game.Run(7);
		string screen = Game.Show();
		Assert.Contains("[noNetText]", screen);
		Assert.Contains("log: \"Connecting to Server\"", screen);
		Assert.True(GameData.isGameHalt);

		server = new WarpStandIn.WarpServer();
		// The new server must listen on the same port, because the game keeps retrying the address
		// already in WARP_SERVER.
		server.Start(int.Parse(Environment.GetEnvironmentVariable("WARP_SERVER").Split(':')[1]));
		Game.Run(4);
		screen = Game.Show();
		Assert.StartsWith("[WindowMainMenu]", screen);
		Assert.DoesNotContain("[noNetText]", screen);
		Assert.DoesNotContain("[ConnectionJob]", screen);
		Assert.True(GameData.isConnectedToServer);
		Assert.False(GameData.isGameHalt);
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// A name that the server holds already is refused; the manager tries again until it is free.
	[Fact]
	public void ATakenNameIsTriedAgainUntilItIsFree()
	{
		WarpStandIn.WarpServer server = GuestInMainMenu();
		// A second client holds the name "Taken" on the server, so the manager's connection with
		// that name is refused.
		WarpClient other = new WarpClient();
		other.Connect("Taken");
		Program.Click("btn_mainmenu_settings");
		Program.Click("btn_mainmenu_logout");
		Game.Run(1);
		// After logout, user_id and the connected flag are set by hand and ConnectToServer is
		// called directly to force a connection with the taken name.
		GameData.user_id = "Taken";
		GameData.isConnectedToServer = false;
		AppWarpManager.instance.ConnectToServer();
		Game.Run(1);
		Assert.False(GameData.isConnectedToServer);
		Assert.Contains("log: \"Connecting to Server\"", Game.Show());

		// Once the other client frees the name, a retry within four seconds must connect.
		other.Disconnect();
		Game.Run(4);
		Assert.True(GameData.isConnectedToServer);
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}
}
