using System;
using System.IO;
using System.Reflection;
using Billing;
using UnityEngine;
using Xunit;

// Issue 10: the buy-more window and its purchases through unibillpoker and the store stand-in.
public class StoreTests
{
	static GUIManager gui;

	static void MainMenu(string loginButton)
	{
		Environment.SetEnvironmentVariable("WARP_SERVER", "127.0.0.1:" + new WarpStandIn.WarpServer().Start(0));
		Game.Start();
		gui = Engine.Objects.Find(g => g.name == "GUIManager").GetComponent<GUIManager>();
		Game.Run(1);
		Program.Click(loginButton);
		Game.Run(3);
		Assert.StartsWith("[WindowMainMenu]", Game.Show());
	}

	static bool BuyInPressed() { return (bool)typeof(GUIManager).GetField("isBuyInPressed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gui); }

	static void Buy(int pack)
	{
		Program.Click("btn_mainmenu_buyMore");
		Game.Run(0.2f);
		Program.Click("buyMore_chips" + pack + "Btn");
		Game.Run(0.2f);
	}

	[Fact]
	public void AFacebookPlayersRecordKeepsTheBuyMenuClicks()
	{
		string user = Path.Combine(Path.GetTempPath(), "store-fb-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(user, "{\"id\":\"5151\",\"first_name\":\"Fay\",\"friends\":[]}");
		Environment.SetEnvironmentVariable("FB_USER", user);
		try
		{
			MainMenu("loginWindow_loginBtn");
			int clicks = GameData.user_noOfTimesBuyMenuClicked;
			Program.Click("btn_mainmenu_buyMore");
			Game.Run(0.5f);
			Assert.Contains("[WindowBuyMore]", Game.Show());
			Assert.Equal(clicks + 1, GameData.user_noOfTimesBuyMenuClicked);
			Assert.Contains("\"buy_menu_click\": \"" + (clicks + 1) + "\"", File.ReadAllText(Path.Combine(Game.Dir, "App42", "base.general.json")));
			Program.Click("buyMore_cancelBtn");
			Game.Run(0.5f);
			Assert.DoesNotContain("[WindowBuyMore]", Game.Show());
		}
		finally
		{
			// Signed out again, so that the next test's game starts as a fresh one.
			FB.Logout();
			GameData.isLogedinWithFB = false;
			Environment.SetEnvironmentVariable("FB_USER", null);
			File.Delete(user);
		}
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnUnpaidPurchaseLeavesTheBalanceAndTheGameRunning()
	{
		MainMenu("loginWindow_guestplayBtn");
		long balance = GameData.user_balance;
		Buy(3);
		string screen = Game.Show();
		Assert.StartsWith("[WindowMainMenu]", screen);
		Assert.DoesNotContain("[ConnectionJob]", screen);
		Assert.DoesNotContain("[WindowBuyMore]", screen);
		Assert.DoesNotContain("[WindowGotChipsMsg]", screen);
		Assert.Equal(balance, GameData.user_balance);
		Assert.False(BuyInPressed());
		Assert.Empty(Engine.exceptions);
	}

	// Only the test's own call lets a purchase pass: the pack's chips are added, kept in the guest's
	// prefs and shown, and the got-chips window opens; the next purchase is unpaid again.
	[Fact]
	public void APaidPurchaseAddsThePacksChips()
	{
		MainMenu("loginWindow_guestplayBtn");
		long balance = GameData.user_balance;
		Store.PassNext();
		Buy(2);
		long paid = balance + Store.packChips[1];
		Assert.Equal(paid, GameData.user_balance);
		Assert.Equal(paid.ToString(), SecurePlayerPrefs.GetString("guestbalance", "0", "YOUR_PREFS_PASSWORD"));
		string screen = Game.Show();
		Assert.Contains("user_balance: \"" + gui.FormatedNumberM(paid) + "\"", screen);
		Assert.Contains("[WindowGotChipsMsg]", screen);
		Assert.DoesNotContain("[ConnectionJob]", screen);
		Assert.False(BuyInPressed());
		Program.Click("gotChips_okBtn");
		Buy(2);
		Assert.Equal(paid, GameData.user_balance);
		Assert.Empty(Engine.exceptions);
	}

	// At the table (the table list and seats are other issues' jobs; the code's own coroutine shows
	// the table), the seat's buy-in window's buy-more button opens the store and stops the
	// auto-kick, which would have sent a player without chips to the lobby after 30 seconds.
	[Fact]
	public void TheBuyInWindowsBuyMoreButtonOpensTheStore()
	{
		MainMenu("loginWindow_guestplayBtn");
		GameData.joinedRoomInfo = new RoomInfo { properties = new System.Collections.Generic.Dictionary<string, object> { { "Blind", "2" } }, maxUser = 9 };
		GameData.user_inGameBalance = 0;
		gui.StartCoroutine(gui.ShowGameTableWindow());
		Game.Run(2);
		Program.Click("Sit Button");
		Game.Run(0.5f);
		Assert.Contains("[WindowBuyIn]", Game.Show());
		int clicks = GameData.user_noOfTimesBuyMenuClicked;
		Program.Click("buyin_buyMoreBtn");
		Game.Run(0.5f);
		string screen = Game.Show();
		Assert.DoesNotContain("[WindowBuyIn]", screen);
		Assert.Contains("[WindowBuyMore]", screen);
		Assert.Equal(clicks + 1, GameData.user_noOfTimesBuyMenuClicked);
		Program.Click("buyMore_cancelBtn");
		Game.Run(31);
		Assert.StartsWith("[WindowGameTable]", Game.Show());
		Assert.Empty(Engine.exceptions);
	}
}
