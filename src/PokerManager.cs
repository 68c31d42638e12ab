using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using PokerClass;
using com.shephertz.app42.gaming.multiplayer.client;

/// <summary>
/// Runs the table's poker game: the countdown, the deal and the moves of every player.
/// The admin counts down and deals: he sends the players, their stacks and the card indexes to the
/// room once ("deal"), so every client runs the same Poker; every move ("move") is applied on every
/// client in the order the server took it, and its mover passes the turn with the turn-based
/// room's move. At the end of a hand the admin rests, stops the room's game and starts the next.
/// </summary>
public class PokerManager : MonoBehaviour
{
	public static PokerManager instance;
	internal Poker new_poker_game = new Poker();
	const int countDownSeconds = 5;
	const float restSeconds = 5f;
	// The admin's state: a countdown or a deal under way, the rest after a hand, the admin
	// passed on; the hands dealt so far (the first player moves one seat each hand).
	bool counting, resting, passingAdmin;
	int handNo;
	string endedWith;
	float turnStart = -1f;

	void Awake()
	{
		instance = this;
	}

	// The admin starts a hand when two players can play; every player whose turn runs out plays
	// NoTurnInTime.
	void Update()
	{
		if (!GameData.isUserAdmin)
			passingAdmin = false;
		else if (GameData.isReady && GameData.joinedRoomInfo != null && !GameData.hasGameStarted && !counting && !resting
			&& !GameData.isGameHalt && EligibleCount() > 1)
		{
			if (AdminSeated())
				CountDownStart();
			else if (!passingAdmin)
			{
				// The admin deals from his own seat: a standing admin passes it on.
				passingAdmin = true;
				AppWarpManager.instance.listen.requesting4NextAdmin = true;
				WarpClient.GetInstance().GetLiveRoomInfo(GameData.joinedRoomAdd);
			}
		}
		if (!AppWarpManager.instance.canSendMove)
			turnStart = -1f;
		else if (turnStart < 0f)
			turnStart = Time.time;
		else if (Time.time - turnStart > GameData.turnTime)
			NoTurnInTime();
	}

	static int EligibleCount()
	{
		long blind = GameData.joinedRoomInfo.GetBlind();
		return GameData.roomPlayers.FindAll(p => p.chips > blind).Count;
	}

	static bool AdminSeated()
	{
		return GUIManager.instance.occupied_seats.ContainsKey(GameData.admin_id);
	}

	// The admin's countdown to the next hand, shown on every client.
	public void CountDownStart()
	{
		if (!GameData.isUserAdmin || counting || resting || GameData.hasGameStarted || EligibleCount() < 2 || !AdminSeated())
		{
			if (!GameData.hasGameStarted)
				GameData.isPlaying = false;
			return;
		}
		counting = true;
		JSONClass m = new JSONClass();
		m.Add("sec", countDownSeconds.ToString());
		AppWarpManager.instance.SendGameMessage("countdown", m);
	}

	// While the admin's countdown runs, the deal follows its end; otherwise it checks whether a
	// countdown can start.
	public void FireCheckPokerStart()
	{
		if (!GameData.isUserAdmin || GameData.hasGameStarted)
			return;
		if (!counting)
		{
			CountDownStart();
			return;
		}
		StopCoroutine("DealAfterCountDown");
		StartCoroutine("DealAfterCountDown");
	}

	IEnumerator DealAfterCountDown()
	{
		yield return new WaitForSeconds(countDownSeconds);
		Deal();
	}

	// The players from the admin's seat round the table, the first moved on by one each hand, and a
	// shuffled deck; the game of the room is stopped first, in case an earlier admin left it running.
	void Deal()
	{
		if (!counting || !GameData.isUserAdmin || GameData.hasGameStarted || !AdminSeated())
		{
			counting = false;
			return;
		}
		long blind = GameData.joinedRoomInfo.GetBlind();
		GUIManager.instance.GetEligiblePlayerList(blind);
		List<RoomPlayer> players = GameData.roomPlayers_Playing;
		if (players.Count < 2)
		{
			counting = false;
			GameData.isPlaying = false;
			return;
		}
		int shift = handNo++ % players.Count;
		string ids = string.Empty, chips = string.Empty, cards = string.Empty;
		for (int i = 0; i < players.Count; i++)
		{
			RoomPlayer p = players[(i + shift) % players.Count];
			ids += p.id + "#";
			chips += p.chips + "#";
		}
		List<int> deck = new List<int>();
		for (int i = 0; i < 52; i++)
			deck.Add(i);
		for (int i = 0; i < players.Count * 2 + 5; i++)
		{
			int k = UnityEngine.Random.Range(0, deck.Count);
			cards += deck[k] + "#";
			deck.RemoveAt(k);
		}
		JSONClass m = new JSONClass();
		m.Add("players", ids);
		m.Add("chips", chips);
		m.Add("cards", cards);
		m.Add("blind", blind.ToString());
		WarpClient.GetInstance().stopGame();
		AppWarpManager.instance.SendGameMessage("deal", m);
	}

	// The game's messages to the room, from AppWarpManager.
	internal void ProcessGameMessage(string key, string sender, JObject ob)
	{
		switch (key)
		{
		case "countdown":
			GUIManager.instance.StartCountDown(int.Parse(AppWarpManager.Field(ob, "sec")));
			break;
		case "deal":
			StartHand(ob);
			break;
		case "move":
			ApplyMove(sender, AppWarpManager.Field(ob, "turn"), AppWarpManager.Field(ob, "amount"));
			break;
		case "timer":
			if (!GameData.isPlaying)
				GUIManager.instance.StartNextPlayerCounter(AppWarpManager.Field(ob, "id"), AppWarpManager.Field(ob, "turns"));
			break;
		}
	}

	void StartHand(JObject ob)
	{
		GUIManager gui = GUIManager.instance;
		StopCoroutine("DealAfterCountDown");
		counting = false;
		string[] ids = AppWarpManager.Field(ob, "players").TrimEnd('#').Split('#');
		string[] chips = AppWarpManager.Field(ob, "chips").TrimEnd('#').Split('#');
		string[] cardText = AppWarpManager.Field(ob, "cards").TrimEnd('#').Split('#');
		int[] cards = Array.ConvertAll(cardText, int.Parse);
		Poker game = new_poker_game = new Poker();
		new_poker_game.OnHandOver += HandOver;
		new_poker_game.OnGameOver += GameOver;
		Player[] players = new Player[ids.Length];
		GameData.thisPokerPlayerID = -1;
		for (int i = 0; i < ids.Length; i++)
		{
			players[i] = new Player(ids[i], i, new_poker_game);
			players[i].currentChips = long.Parse(chips[i]);
			if (ids[i] == GameData.user_id)
				GameData.thisPokerPlayerID = i;
		}
		new_poker_game.InitializeGame(players, long.Parse(AppWarpManager.Field(ob, "blind")), cards);
		GameData.hasGameStarted = true;
		GameData.isPlaying = GameData.thisPokerPlayerID >= 0;
		gui.Reset();
		gui.ClearAllNotification();
		foreach (Player p in players)
			ShowPlayer(p, "null", "$0");
		int mine = GameData.thisPokerPlayerID;
		gui.DistributeCardsFromDealer(AppWarpManager.Field(ob, "players"), () =>
		{
			if (new_poker_game != game || !GameData.hasGameStarted)
				return;
			if (mine >= 0)
			{
				Player me = players[mine];
				gui.ShowUserCard(me.playingCard1.cardNum + me.playingCard1.cardType, me.playingCard2.cardNum + me.playingCard2.cardType);
			}
			// The admin starts the room's game with the first turn; the dealer sits before the
			// small blind (heads-up the small blind deals).
			if (GameData.isUserAdmin)
			{
				JSONClass data = new JSONClass();
				data.Add("turns", TurnData());
				data.Add("DealerID", ids[ids.Length == 2 ? 0 : ids.Length - 3]);
				WarpClient.GetInstance().startGame(data.ToString(), ActiveName());
			}
		});
	}

	// What the active player may do, as PlayerInput reads it: call, check, bet, raise and all-in
	// flags, then the least and most he may bet and the bet to meet.
	internal string TurnData()
	{
		Player p = new_poker_game.player[new_poker_game.activePlayerID];
		return Flag(p.isAbleToCall()) + Flag(p.isAbleToCheck()) + Flag(p.isAbleToBet()) + Flag(p.isAbleToRaise()) + Flag(p.isAbleToAllin())
			+ p.ValidMinAmount() + "#" + p.ValidMaxAmount() + "#" + new_poker_game.currentBet;
	}

	static string Flag(bool b) { return b ? "1#" : "0#"; }

	internal string ActiveName()
	{
		return new_poker_game.player[new_poker_game.activePlayerID].name;
	}

	bool InHand(string id, out Player player)
	{
		player = null;
		if (!GameData.hasGameStarted || new_poker_game.player == null)
			return false;
		foreach (Player p in new_poker_game.player)
			if (p.name == id)
				player = p;
		return player != null;
	}

	// Shows a player's stack, his chips in this round and his move.
	void ShowPlayer(Player p, string turnType, string turnDetails)
	{
		RoomPlayer r = new RoomPlayer();
		r.id = p.name;
		r.chips = p.currentChips;
		r.givenChips = p.givenChips;
		r.turnType = turnType;
		r.turnDetails = turnDetails;
		GUIManager.instance.UpdateRoomPlayerInfo(r, p.name == GameData.user_id);
	}

	// A move reaches every client: the engine plays it, the mover's profile shows it, and the
	// mover passes the turn on.
	void ApplyMove(string sender, string turn, string amount)
	{
		Player p;
		if (!InHand(sender, out p) || new_poker_game.activePlayerID != p.id)
			return;
		long before = p.currentChips;
		Play(p, turn, amount);
		if (turn == Poker.TURN_BET && p.turnMsg.StartsWith("Raised"))
			turn = Poker.TURN_RAISE;
		GUIManager gui = GUIManager.instance;
		JSONClass line = new JSONClass();
		line.Add("mtype", GUIManager.MessageType.Turn.ToString());
		line.Add("chat", NameOf(sender) + " " + (turn == Poker.TURN_CHECK ? "Checked" : p.turnMsg));
		gui.ShowMessage(JSON.Parse(line.ToString()));
		// A move that ends the hand is shown with its end.
		if (endedWith == null)
		{
			ShowPlayer(p, turn, gui.FormatedNumber(before - p.currentChips));
			if (sender == GameData.user_id)
				PassTurn();
		}
		EndHandIfOver();
	}

	// The engine plays the move for the player.
	static void Play(Player p, string turn, string amount)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add(Poker.KEY_TURN, turn);
		data.Add(Poker.KEY_AMMOUNT, amount);
		p.PlayerInput(data);
	}

	void PassTurn()
	{
		JSONClass data = new JSONClass();
		data.Add("turns", TurnData());
		WarpClient.GetInstance().sendMove(data.ToString(), ActiveName());
	}

	static string NameOf(string id)
	{
		RoomPlayer r = GameData.roomPlayers.Find(x => x.id == id);
		return r == null ? id : r.name;
	}

	// A betting round ended: the bets go to the pot and the next board cards are shown.
	void HandOver(byte stage)
	{
		GUIManager gui = GUIManager.instance;
		int first = new_poker_game.PlayerNum * 2 + (stage == 0 ? 0 : stage + 2);
		int count = stage == 0 ? 3 : 1;
		JSONClass reveal = new JSONClass();
		reveal.Add("revealno", count.ToString());
		for (int i = 0; i < count; i++)
			reveal.Add("reveal" + i, new_poker_game.randomCardIndex[first + i].ToString());
		gui.UpdateTotalPotText(new_poker_game.totalPot);
		gui.RevealFlopCard(JSON.Parse(reveal.ToString()));
		foreach (RoomPlayer r in GameData.roomPlayers)
			r.givenChips = 0;
		gui.isHandOver = true;
	}

	// The engine's end of the hand, taken up once the move that ended it is shown.
	void GameOver(string msg)
	{
		endedWith = msg;
	}

	void EndHandIfOver()
	{
		if (endedWith == null)
			return;
		string msg = endedWith;
		endedWith = null;
		EndHand(msg);
	}

	// The hand is over: the cards are shown at a showdown, each pot's winners are paid and
	// announced, the stacks and the player's record are kept, and the admin starts the next hand
	// after a rest.
	void EndHand(string msg)
	{
		GUIManager gui = GUIManager.instance;
		Poker game = new_poker_game;
		GameData.hasGameStarted = false;
		AppWarpManager.instance.canSendMove = false;
		if (!game.isDefaultWin)
			gui.ShowAllUserCard();
		if (GameData.isPlaying)
			GameData.user_handPlayed++;
		bool won = false;
		foreach (string pot in msg.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
		{
			JObject o = JSON.Parse(pot);
			long amount = long.Parse(AppWarpManager.Field(o, "amount"));
			foreach (Player p in game.player)
				if (p.name == AppWarpManager.Field(o, "id"))
					p.currentChips += amount;
			if (AppWarpManager.Field(o, "id") == GameData.user_id)
			{
				won = true;
				if (amount > GameData.user_maxHandWonAmount)
					GameData.user_maxHandWonAmount = amount;
			}
			gui.AnimateWinningHand(pot);
		}
		if (won)
			GameData.user_handWon++;
		foreach (Player p in game.player)
		{
			p.givenChips = 0;
			ShowPlayer(p, "null", "$0");
		}
		gui.isHandOver = true;
		gui.StartCoroutine(gui.StopRunningTimer());
		gui.controllBox.SetActive(false);
		gui.ofct_box.SetActive(false);
		if (GameData.isUserAdmin)
		{
			resting = true;
			StartCoroutine(NextHand());
		}
	}

	IEnumerator NextHand()
	{
		yield return new WaitForSeconds(restSeconds);
		WarpClient.GetInstance().stopGame();
		resting = false;
	}

	// A choice queued on the offline box, played for this player when his turn comes.
	public void PredefinedInput(PredefineChoice choice)
	{
		PlayerInput input = GameData.myInput;
		string turn = Poker.TURN_FOLD;
		if (choice == PredefineChoice.CheckFold)
			turn = input.isAbleToCheck() ? Poker.TURN_CHECK : Poker.TURN_FOLD;
		else if (choice == PredefineChoice.CheckCall)
			turn = input.isAbleToCheck() ? Poker.TURN_CHECK : input.isAbleToCall() ? Poker.TURN_CALL : Poker.TURN_FOLD;
		else if (choice == PredefineChoice.CallAny)
			turn = input.isAbleToCheck() ? Poker.TURN_CHECK : input.isAbleToCall() ? Poker.TURN_CALL : Poker.TURN_ALLIN;
		AppWarpManager.instance.SendGameMove(turn, "0");
	}

	// The player's time ran out: he checks when he may, else he folds.
	public void NoTurnInTime()
	{
		AppWarpManager.instance.SendGameMove(GameData.myInput.isAbleToCheck() ? Poker.TURN_CHECK : Poker.TURN_FOLD, "0");
	}

	// A player who left or stood up is folded out of the hand. On his turn the fold is a move, and
	// the admin passes the turn (the leaver's own client when he only stood up); otherwise he is
	// only marked folded, and the round's last player is the one before him.
	public void RemovePokerPlayer(string userID)
	{
		Player p;
		if (!InHand(userID, out p) || p.isFolded)
			return;
		Poker game = new_poker_game;
		if (game.activePlayerID == p.id)
		{
			Play(p, Poker.TURN_FOLD, "0");
			EndHandIfOver();
			bool mine = GameData.roomPlayers.Exists(x => x.id == userID) ? userID == GameData.user_id : GameData.isUserAdmin;
			if (GameData.hasGameStarted && mine)
				PassTurn();
			return;
		}
		p.isFolded = true;
		game.foldCount++;
		if (game.endIndex == p.id)
			for (int i = 1; i < game.PlayerNum; i++)
			{
				Player q = game.player[(p.id - i + game.PlayerNum) % game.PlayerNum];
				if (!q.isFolded && !q.isAllin)
				{
					game.endIndex = q.id;
					break;
				}
			}
		game.AllFold();
		EndHandIfOver();
	}

	// Forgets the countdown, the deal and the hand (leaving the room); hard also forgets the hands
	// dealt.
	public void Reset(bool hard)
	{
		StopAllCoroutines();
		counting = resting = passingAdmin = false;
		if (hard)
			handNo = 0;
		new_poker_game = new Poker();
		endedWith = null;
		GameData.hasGameStarted = false;
		AppWarpManager.instance.canSendMove = false;
	}
}
