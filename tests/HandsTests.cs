using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class HandsTests
{
	static GUIManager Gui { get { return Engine.Objects.Find(g => g.name == "GUIManager").GetComponent<GUIManager>(); } }

	// Aces and kings for the first two players (the deal's order), a deuce and a seven for the
	// third, and a board that pairs nobody: 3c 8d 9h jc 4s.
	const string Board = "2#20#34#10#42#";
	const string AcesKings = "0#13#12#25#", Low = "27#45#";

	// This player is the admin with $20 at Seat1; the peers come to the table, then sit with the
	// buy-ins given, one after the other, before the admin's countdown is over.
	static List<Peer> AtTable(params float[] buyIns)
	{
		List<Peer> peers = new List<Peer>();
		Table.Sit(1, 0);
		foreach (float b in buyIns)
			peers.Add(Peer.AtTable());
		for (int i = 0; i < peers.Count; i++)
		{
			peers[i].WaitUntil(x => Peer.Count(x, "N and B") == i + 1);
			peers[i].Do("click Sit Button 1", "scroll buyin_scroll " + buyIns[i], "click buyin_okBtn");
			Table.RunUntil(() => GameData.roomPlayers.Count == i + 2);
		}
		return peers;
	}

	// The admin's deal with a stacked deck, sent as the game sends it, ahead of the countdown's.
	static void Deal(string cards)
	{
		string players = string.Empty, chips = string.Empty;
		foreach (RoomPlayer p in GameData.roomPlayers)
		{
			players += p.id + "#";
			chips += p.chips + "#";
		}
		JSONClass m = new JSONClass();
		m.Add("players", players);
		m.Add("chips", chips);
		m.Add("cards", cards);
		m.Add("blind", "2");
		Table.SendToRoom(WarpClient.GetInstance(), GameData.user_id, "deal", m);
		MyTurn();
	}

	static void MyTurn()
	{
		Table.RunUntil(() => Gui.controllBox.activeSelf);
		Assert.True(Gui.controllBox.activeSelf);
	}

	static void HisTurn(Peer p, string button)
	{
		p.WaitFor("[controllBox]");
		p.Do("click " + button);
	}

	// A player's stack as his profile shows it, once it has counted to it.
	static string Stack(int seat)
	{
		Table.Wait(1.2f);
		return Table.Profile(GameData.roomPlayers[seat].id).Split('\n')[1];
	}

	static string Chat()
	{
		Program.Click("chatBtn");
		Game.Run(0.1f);
		return Game.Show();
	}

	// Small blind (this player, aces) calls, the big blind checks, both check to the river: the
	// aces win, both screens show the same board, cards and stacks, and the record keeps the hand.
	[Fact]
	public void AWholeHandBetweenTwoPlayers()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		int played = GameData.user_handPlayed, won = GameData.user_handWon;
		using (Peer peer = AtTable(0)[0])
		{
			Deal(AcesKings + Board);
			Assert.Equal(52, GameData.roomPlayers[1].profileTmp.transform.Find("c1").GetComponent<tk2dSprite>().spriteId);
			Assert.Contains("ct_box_callText: \"Call $2\"", Game.Show());
			Program.Click("ct_box_callBtn");
			HisTurn(peer, "ct_box_callcheckBtn");
			for (int round = 0; round < 3; round++)
			{
				MyTurn();
				Program.Click("ct_box_callcheckBtn");
				HisTurn(peer, "ct_box_callcheckBtn");
			}
			Table.RunUntil(() => !GameData.hasGameStarted);
			Assert.Equal(new[] { "$22", "$18" }, new[] { Stack(0), Stack(1) });
			Assert.Equal(25, GameData.roomPlayers[1].profileTmp.transform.Find("c2").GetComponent<tk2dSprite>().spriteId);
			Assert.Contains(" won 4$ with Pair of Aces", Chat());
			Assert.Equal(new[] { played + 1, won + 1 }, new[] { GameData.user_handPlayed, GameData.user_handWon });
			Assert.Equal(10002, GameData.user_balance);
			Assert.NotEqual(string.Empty, GameData.user_bestCard);
			string seen = peer.WaitFor("\\n$18\"");
			Assert.Contains("\\n$22\"", seen);
			Assert.Contains("flopCards4: sprite 42", seen);
			Assert.Contains("c1: sprite 0\n", seen.Replace("\r", ""));
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The small blind folds: the big blind takes the pot, no cards are shown, and the winner's
	// hand is not the loser's best.
	[Fact]
	public void AFoldWinsThePotWithoutAShowdown()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		GameData.user_bestCard = string.Empty;
		using (Peer peer = AtTable(0)[0])
		{
			Deal(AcesKings + Board);
			Program.Click("ct_box_foldBtn");
			Table.RunUntil(() => !GameData.hasGameStarted);
			Assert.Equal(new[] { "$19", "$21" }, new[] { Stack(0), Stack(1) });
			Assert.Equal(52, GameData.roomPlayers[1].profileTmp.transform.Find("c1").GetComponent<tk2dSprite>().spriteId);
			Assert.False(Gui.flopCards[0].activeSelf);
			string chat = Chat();
			Assert.Contains(" won 2$</color>", chat);
			Assert.DoesNotContain(" with ", chat);
			Assert.Equal(string.Empty, GameData.user_bestCard);
			Assert.Contains("\\n$21\"", peer.WaitFor("\\n$19\""));
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// Three stacks, $20, $40 and $400, all in: the aces take the main pot of $60, the kings the
	// side pot of $40.
	[Fact]
	public void AnAllInMakesASidePot()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		List<Peer> peers = AtTable(0.0527f, 1);
		try
		{
			Deal(AcesKings + Low + Board);
			Program.Click("ct_box_allinBtn");
			HisTurn(peers[0], "ct_box_allinBtn");
			HisTurn(peers[1], "ct_box_callBtn");
			Table.RunUntil(() => !GameData.hasGameStarted);
			Assert.Equal(new[] { "$60", "$40", "$360" }, new[] { Stack(0), Stack(1), Stack(2) });
			string chat = Chat();
			Assert.Contains(" won 60$ with Pair of Aces", chat);
			Assert.Contains(" won 40$ with Pair of Kings", chat);
			Assert.Contains("\\n$360\"", peers[1].WaitFor("\\n$60\""));
		}
		finally
		{
			peers.ForEach(p => p.Dispose());
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The small blind raises with the slider: the first tap opens it, the second sends the amount
	// it shows, and both tables show his bet.
	[Fact]
	public void ARaiseWithTheSliderReachesEveryTable()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		using (Peer peer = AtTable(0)[0])
		{
			Deal(AcesKings + Board);
			Program.Click("ct_box_betraiseBtn");
			Program.Command("scroll ct_box_scroll 0.5");
			string amount = Gui.ct_box_betamountText.text;
			Program.Click("ct_box_betraiseBtn");
			Assert.False(Gui.controllBox.activeSelf);
			// The bet is shown when the move comes, the peer's call once the turn is passed to him.
			Assert.Contains("C2P: \"$" + amount + "\"", peer.WaitFor("ct_box_callText: \"Call $" + amount + "\""));
			Table.RunUntil(() => Game.Show().Contains("C2P: \"$" + amount + "\""));
			Assert.Contains("C2P: \"$" + amount + "\"", Game.Show());
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// This player comes to a hand under way and sits: its timer stops with the room's game, and
	// in the next hand, with all-ins and calls, the turn reaches every player on his own client
	// up to the showdown.
	[Fact]
	public void APlayerWhoSatMidHandGetsHisTurns()
	{
		WarpStandIn.WarpServer server = StartTests.GuestInMainMenu();
		List<Peer> peers = new List<Peer> { Peer.AtTable() };
		try
		{
			peers[0].Do("click Sit Button 1", "click buyin_okBtn");
			peers.Add(Peer.AtTable());
			peers[1].WaitUntil(x => Peer.Count(x, "N and B") == 1);
			peers[1].Do("click Sit Button 1", "click buyin_okBtn");
			Peer first = Turn(peers);
			Program.Click("btn_mainmenu_play");
			Table.RunUntil(() => GameData.roomPlayers.Count == 2);
			Table.Sit(1, 1);
			// The timers' bars fill while the turn runs, and stand still once the room's game stops.
			System.Func<float[]> bars = () => GameData.roomPlayers.ConvertAll(p => p.profileTmp.transform.Find("Timer/ProgressBars/Bar").localScale.x).ToArray();
			float[] scales = bars();
			Table.Wait(0.5f);
			Assert.NotEqual(scales, bars());
			first.Do("click ct_box_foldBtn");
			Table.RunUntil(() => Gui.totalpot_text.text == "Starting A New Game");
			scales = bars();
			Table.Wait(0.5f);
			Assert.Equal(scales, bars());

			Table.RunUntil(() => GameData.hasGameStarted);
			bool mine = false;
			while (GameData.hasGameStarted)
			{
				Peer p = Turn(peers);
				if (p != null)
					p.Do("click ct_box_allinBtn");
				else if (GameData.hasGameStarted)
				{
					Assert.True(Gui.controllBox.activeSelf);
					mine = true;
					Program.Click("ct_box_callBtn");
				}
				Table.Wait(1);
			}
			Assert.True(mine);
			Assert.Contains(" won ", Chat());
		}
		finally
		{
			peers.ForEach(p => p.Dispose());
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The peer whose control box is up, or none when it is this player's or the hand is over.
	static Peer Turn(List<Peer> peers)
	{
		Peer turn = null;
		Table.RunUntil(() => Gui.controllBox.activeSelf || !GameData.hasGameStarted && GameData.isSitting
			|| (turn = peers.Find(p => p.Show().Contains("[controllBox]"))) != null);
		return turn;
	}

	// The big blind queues check/fold on the offline box; when the small blind has called, his
	// check is played for him and the flop comes.
	[Fact]
	public void AQueuedChoiceIsPlayedOnTheTurn()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		using (Peer peer = AtTable(0)[0])
		{
			Deal(AcesKings + Board);
			peer.WaitFor("[ofct_box]");
			peer.Do("toggle ofct_box_group 0");
			peer.WaitFor("selected 0");
			Program.Click("ct_box_callBtn");
			MyTurn();
			Table.RunUntil(() => Gui.flopCards[2].activeSelf);
			Assert.True(Gui.flopCards[2].activeSelf);
			Assert.Contains("<color=blue>" + SystemInfo.deviceName + " Checked</color>", Chat());
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The big blind leaves while the small blind is to act: he is folded out and the small blind
	// wins.
	[Fact]
	public void APlayerLeavingMidHandIsFoldedOut()
	{
		WarpStandIn.WarpServer server = Table.AtTable();
		using (Peer peer = AtTable(0)[0])
		{
			Deal(AcesKings + Board);
			peer.Do("click to_lobbyBtn");
			Table.RunUntil(() => !GameData.hasGameStarted);
			Assert.Single(GameData.roomPlayers);
			Assert.Equal("$21", Stack(0));
			Assert.False(Gui.controllBox.activeSelf);
			Assert.Contains("has Left the Room", Chat());
		}
		Assert.Empty(Engine.exceptions);
		server.Stop();
	}

	// The best hand kept is the better of the two on all five cards: here only the last kicker
	// differs, and a worse hand afterwards does not replace it.
	[Fact]
	public void TheBestHandKeptIsDecidedOnAllFiveCards()
	{
		Game.Start();
		GameData.user_id = "me";
		GameData.user_bestCard = " ah kd qc jh 8s";
		foreach (string h in new[] { " ah kd qc jh 9s", " ah kd qc 10h 9s" })
			Gui.AnimateWinningHand("{\"id\":\"me\",\"amount\":\"10\",\"descrip\":\"High card (Ace)\",\"bestH\":\"" + h + "\"}");
		Assert.Equal(" ah kd qc jh 9s", GameData.user_bestCard);
		Assert.Empty(Engine.exceptions);
	}
}
