// Issue 3: the hand engine in src/PokerClass (blinds, turns, betting rounds, board reveals, pots) and
// the rules that the table screens read (Card.GetIndex, PlayerInput, RoomInfo, what a player may do).
using System;
using System.Collections.Generic;
using PokerClass;
using UnityEngine;
using Xunit;

public class PokerRulesTests
{
	List<byte> boards = new List<byte>();
	string result;

	// Poker.HandEvaluation writes the board to GUIManager.instance, so the scene is built first.
	public PokerRulesTests() { Game.Start(); }

	// Deals seat by seat the hole cards, then the five board cards, in the order given.
	Poker Deal(long blind, long[] chips, string cards)
	{
		Poker g = new Poker();
		Player[] p = new Player[chips.Length];
		for (int i = 0; i < p.Length; i++)
		{
			p[i] = new Player("p" + i, i, g);
			p[i].currentChips = chips[i];
		}
		g.OnHandOver += h => boards.Add(h);
		g.OnGameOver += m => result = m;
		g.InitializeGame(p, blind, Array.ConvertAll(cards.Split(' '), Card.GetIndex));
		return g;
	}

	// Each move ("CALL", "BET 40", ...) is played by the active seat; returns the seats that acted.
	static string Play(Poker g, params string[] moves)
	{
		string seats = string.Empty;
		foreach (string m in moves)
		{
			string[] t = m.Split(' ');
			seats += g.activePlayerID + " ";
			g.player[g.activePlayerID].PlayerInput(new Dictionary<string, string> {
				{ Poker.KEY_TURN, t[0] }, { Poker.KEY_AMMOUNT, t.Length > 1 ? t[1] : "0" } });
		}
		return seats.Trim();
	}

	static string Won(string id, int amount, string descrip, string bestH)
	{
		return "#{\"id\":\"" + id + "\",\"amount\":\"" + amount + "\",\"descrip\":\"" + descrip + "\",\"bestH\":\" " + bestH + "\"}";
	}

	static string Can(Player p)
	{
		return (p.isAbleToCall() ? "call " : "") + (p.isAbleToCheck() ? "check " : "") + (p.isAbleToBet() ? "bet " : "")
			+ (p.isAbleToRaise() ? "raise " : "") + (p.isAbleToAllin() ? "allin" : "");
	}

	static string MinMax(Player p)
	{
		return p.ValidMinAmount() + "-" + p.ValidMaxAmount();
	}

	[Fact]
	public void AHandOfThreePlayersIsBetShownDownAndWonByTheBestFiveCards()
	{
		Poker g = Deal(20, new long[] { 1000, 1000, 1000 }, "10h jc 2c 7d qh qs qd ks ah 2s 3d");
		// Pre-flop from under the gun to the big blind; after the flop from the small blind round
		// to under the gun; once the small blind folds, the big blind opens.
		Assert.Equal("0 1 2 1 2 0 1 2 2 0 2 0", Play(g, "CALL", "CALL", "CHECK", "CHECK", "BET 40", "RAISE 100", "FOLD", "CALL", "CHECK", "CHECK", "CHECK", "CHECK"));
		Assert.Equal(new byte[] { 0, 1, 2 }, boards.ToArray());
		Assert.Equal(Won("p0", 60, "Straight (Ace high)", "10h jc qd ks ah") + Won("p0", 200, "Straight (Ace high)", "10h jc qd ks ah"), result);
		Assert.False(g.isDefaultWin);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BlindsArePostedAndEveryLiveSeatActsInOrderEachRound()
	{
		// Heads-up: seat 0 posts half the blind (rounded down) and acts first; seat 1 closes
		// every round, also after it bet on the flop.
		Poker g = Deal(25, new long[] { 1000, 1000 }, "as ks 2c 7d ah kd 5c 9h 3s");
		Assert.Equal(new[] { PlayerState.SmallBlind, PlayerState.BigBlind }, g.stat);
		Assert.Equal(988, g.player[0].currentChips);
		Assert.Equal(975, g.player[1].currentChips);
		Assert.Equal(37, g.totalPot);
		Assert.Equal("0 1 0 1 0 0 1 0 1", Play(g, "CALL", "CHECK", "CHECK", "BET 50", "CALL", "CHECK", "CHECK", "CHECK", "CHECK"));
		Assert.NotNull(result);

		// Four seats: the small blind folds and the big blind goes all-in; after the flop the
		// first live seat past the small blind (wrapping to seat 0) opens and seat 1 closes.
		boards.Clear();
		g = Deal(20, new long[] { 1000, 1000, 1000, 60 }, "as ks 2c 7d 3h 8h 4c 4d ah kd 5c 9h 3s");
		Assert.Equal(new[] { PlayerState.UnderTheGun, PlayerState.Other, PlayerState.SmallBlind, PlayerState.BigBlind }, g.stat);
		Assert.Equal("0 1 2 3 0 1 0 1 0 1 0 1", Play(g, "CALL", "CALL", "FOLD", "ALLIN", "CALL", "CALL", "CHECK", "CHECK", "CHECK", "CHECK", "CHECK", "CHECK"));
		Assert.Equal(new byte[] { 0, 1, 2 }, boards.ToArray());
		Assert.Equal(Won("p0", 40, "Two pair, Aces and Kings", "as ks ah kd 9h") + Won("p0", 150, "Two pair, Aces and Kings", "as ks ah kd 9h"), result);

		// However often a seat raises past a folded seat, the seat before it closes the round.
		boards.Clear();
		g = Deal(20, new long[] { 1000, 1000, 1000 }, "as ks 2c 7d 3h 8h ah kd 5c 9h 3s");
		Play(g, "CALL", "CALL", "FOLD", "BET 0");
		for (int i = 0; i < 7; i++)
			Play(g, "RAISE 0", i < 6 ? "RAISE 0" : "CALL");
		Assert.Equal(new byte[] { 0, 1 }, boards.ToArray());
	}

	[Fact]
	public void BetsRaisesCallsAndAllInsMoveTheRightChips()
	{
		Poker g = Deal(20, new long[] { 1000, 1000 }, "as ks 2c 7d ah kd 5c 9h 3s");
		Player a = g.player[0], b = g.player[1];
		// Pre-flop a bet or raise is at least double the current bet.
		Play(g, "RAISE 30");
		Assert.Equal("Betted 40$", a.turnMsg);
		Play(g, "RAISE 50");
		Assert.Equal("Raised 80$", b.turnMsg);
		Play(g, "CALL");
		Assert.Equal("Called With 80$", a.turnMsg);
		Play(g, "CHECK");
		Assert.Equal("Checked ", a.turnMsg);
		// After the flop a bet is at least the current bet plus one blind.
		Play(g, "BET 10", "RAISE 30");
		Assert.Equal("Betted 20$", b.turnMsg);
		Assert.Equal("Raised 40$", a.turnMsg);
		Assert.Equal(880, a.currentChips);
		Play(g, "ALLIN");
		Assert.Equal("is ALL-IN", b.turnMsg);
		Assert.Equal(920, g.currentBet);
		// Calling with a stack short of the bet puts the rest in and shows the hand down.
		Play(g, "CALL");
		Assert.Equal("Called With 920$", a.turnMsg);
		Assert.True(a.isAllin);
		Assert.Equal(0, a.currentChips);
		Assert.Equal(Won("p0", 2000, "Two pair, Aces and Kings", "as ks ah kd 9h"), result);

		// A raise above the stack is a raise of the whole stack.
		g = Deal(20, new long[] { 1000, 1000 }, "as ks 2c 7d ah kd 5c 9h 3s");
		Play(g, "CALL", "CHECK", "BET 20", "RAISE 5000");
		Assert.Equal("Raised 980$", g.player[1].turnMsg);
		Assert.True(g.player[1].isAllin);

		// An all-in puts in no more than the other can match, also when the chips given this round
		// make up the excess.
		g = Deal(20, new long[] { 1000, 995 }, "as ks 2c 7d ah kd 5c 9h 3s");
		Play(g, "ALLIN");
		Assert.Equal(1995, g.totalPot + g.player[0].currentChips + g.player[1].currentChips);
	}

	[Fact]
	public void PotsGoToTheLastPlayerSplitEvenlyAndSplitIntoSidePots()
	{
		// Everyone else folds: each pot goes to the last player, without a hand description.
		Poker g = Deal(20, new long[] { 1000, 1000, 1000 }, "as ks 2c 7d 3h 8h ah kd 5c 9h 3s");
		Play(g, "RAISE 60", "FOLD", "FOLD");
		Assert.Equal("has Folded", g.player[2].turnMsg);
		Assert.True(g.isDefaultWin);
		Assert.Empty(boards);
		Assert.Equal(Won("p0", 30, "null", "as ks ah kd 9h") + Won("p0", 20, "null", "as ks ah kd 9h") + Won("p0", 40, "null", "as ks ah kd 9h"), result);

		// A tie splits each pot by integer division: 33 gives 16 each.
		g = Deal(22, new long[] { 1000, 1000, 1000 }, "2c 3d 4c 5d 2h 3s ah kd qc jh 9s");
		Play(g, "CALL", "FOLD", "CHECK", "CHECK", "CHECK", "CHECK", "CHECK", "CHECK", "CHECK");
		string tie = "High card (Ace)", board = "ah kd qc jh 9s";
		Assert.Equal(Won("p0", 16, tie, board) + Won("p2", 16, tie, board) + Won("p0", 11, tie, board) + Won("p2", 11, tie, board), result);

		// Uneven all-ins of 100, 50 and 100 (the big stack keeps the rest) make pots of 150 and 100.
		g = Deal(20, new long[] { 100, 50, 1000 }, "3h 8h as ks 2c 7d ah kd 5c 9h 3s");
		Play(g, "ALLIN", "ALLIN", "ALLIN");
		Assert.Equal(900, g.player[2].currentChips);
		Assert.Equal(Won("p1", 150, "Two pair, Aces and Kings", "as ks ah kd 9h") + Won("p0", 100, "Pair of Threes", "3h ah kd 9h 3s"), result);

		// A call that matches the largest other stack counts as all-in, so when the last seat then
		// folds the board is dealt out and the hand shown down.
		g = Deal(20, new long[] { 1000, 2000, 500 }, "as ks 2c 7d 3h 8h ah kd 5c 9h 3s");
		Play(g, "ALLIN", "CALL", "FOLD");
		Assert.Equal(Won("p0", 60, "Two pair, Aces and Kings", "as ks ah kd 9h") + Won("p0", 1960, "Two pair, Aces and Kings", "as ks ah kd 9h"), result);
	}

	[Fact]
	public void APlayerMayDoOnlyWhatTheTableAllows()
	{
		Poker g = Deal(20, new long[] { 1000, 100 }, "as ks 2c 7d ah kd 5c 9h 3s");
		// Pre-flop the bet is still the blind, so it opens as a bet; the most is what the
		// other stack can match.
		Assert.Equal("call bet allin", Can(g.player[0]));
		Assert.Equal("40-100", MinMax(g.player[0]));
		Play(g, "CALL", "CHECK");
		Assert.Equal("check bet allin", Can(g.player[0]));
		Assert.Equal("20-80", MinMax(g.player[0]));
		Play(g, "BET 20");
		Assert.Equal("call raise allin", Can(g.player[1]));
		Assert.Equal("40-80", MinMax(g.player[1]));
		// Facing an all-in that the stack covers, the only moves left are call and fold.
		Play(g, "ALLIN");
		Assert.Equal("call ", Can(g.player[0]));

		// An all-in above the bet, made with the chips given this round, must still be called.
		g = Deal(20, new long[] { 1000, 70 }, "as ks 2c 7d ah kd 5c 9h 3s");
		Play(g, "RAISE 60", "ALLIN");
		Assert.Equal("call ", Can(g.player[0]));
	}

	[Fact]
	public void TheTableScreensReadCardsTurnsAndBuyIns()
	{
		Assert.Equal(new[] { 0, 25, 35, 39 }, Array.ConvertAll(new[] { "ac", "kd", "10h", "AS" }, Card.GetIndex));

		// call#check#bet#raise#allin#min#max#current bet
		PlayerInput input = new PlayerInput("1#0#0#1#1#40#980#20");
		Assert.Equal(new[] { true, false, false, true, true }, new[] { input.isAbleToCall(), input.isAbleToCheck(), input.isAbleToBet(), input.isAbleToRaise(), input.isAbleToAllin() });
		Assert.Equal(new long[] { 40, 980, 20 }, new[] { input.ValidMinAmount(), input.ValidMaxAmount(), input.CurrentBet() });

		RoomInfo room = new RoomInfo { properties = new Dictionary<string, object> { { "Blind", "50" } } };
		Assert.Equal(new long[] { 50, 500, 10000 }, new[] { room.GetBlind(), room.GetMinBuyIn(), room.GetMaxBuyIn() });
	}
}
