/*
 * Runs a single Texas hold'em hand. InitializeGame deals hole and board cards, assigns positions
 * and posts blinds. GameStageChanged then moves the action to the first live seat and raises
 * OnHandOver for each board reveal. HandEvaluation builds each player's hand, splits contributions
 * into side pots and lets each Pot pay its winners. It then raises OnGameOver with the winner
 * messages. Handlers must be attached to both events before stages advance, because the events are
 * raised directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using  Facet.Combinatorics;

namespace PokerClass
{
	public class Poker{
		
		public delegate void HandOverAction (byte h);
		public delegate void GameOverAction (string msg);
		
		int playerNum;
		Card[] card;
		public Player[] player;
		public PlayerState[] stat;
		public long gameStage;
		public long blind;
		public long currentBet;
		public long totalPot;			//somma di tutte le scommesse e bet fatte in partita fino a quel momento	
		/// <summary>
		/// Deck indices not yet dealt; random dealing removes from it so no card repeats.
		/// </summary>
		private List<int> cardIndex = new List<int>();
		/// <summary>
		/// Dealt card indices: player i holds entries i*2 and i*2+1, and entries playerNum*2 to
		/// playerNum*2+4 are the five board cards.
		/// </summary>
		public List<int> randomCardIndex = new List<int>();
		public int activePlayerID =-1;
		int gamestart_endIndex;
		internal int endIndex =-1;
		public int foldCount = 0;
		public int allInCount = 0;
		/// <summary>
		/// Number of board reveals already raised (0–3); Showdown uses it to reveal only what is
		/// left.
		/// </summary>
		int tableCard;
		string boardCard;
		public bool isDefaultWin = false;
		bool hasHandEvaluated = false;
		Player[] sortedplayers_by_c2pot;
		/// <summary>
		/// Set to 1 after AllFold runs, so its evaluation and reset happen once per instance.
		/// </summary>
		public int allFoldFixer = 0;
		string winningMsg;
		
		//Events
		public event HandOverAction OnHandOver;
		public event GameOverAction OnGameOver;

		public static string KEY_TURN{
			get{
				return "turn";
			}
		}
		
		public static string KEY_AMMOUNT{
			get{
				return "amount";
			}
		}
		
		public static string TURN_CHECK{
			get{
				return "CHECK";
			}
		}
		
		public static string TURN_CALL{
			get{
				return "CALL";
			}
		}
		
		public static string TURN_BET{
			get{
				return "BET";
			}
		}
		
		public static string TURN_RAISE{
			get{
				return "RAISE";
			}
		}
		
		public static string TURN_FOLD{
			get{
				return "FOLD";
			}
		}
		
		public static string TURN_ALLIN{
			get{
				return "ALLIN";
			}
		}
		
		public void InitializeGame(Player[] _player,long blindAmmount){
			InitializeGame(_player,blindAmmount,new int[0]);
		}
		/// <summary>
		/// With more than two players, seat 0 is under the gun, the second-last seat is small blind
		/// and the last is big blind; for 4 players that gives UTG, Other, SB, BB. The small blind
		/// pays blind/2 by integer division, so a blind of 25 posts 12.
		/// </summary>
		public void InitializeGame(Player[] _player,long blindAmmount,int[] cardlist){
			player = _player;
			playerNum = player.Length;
			stat = new PlayerState[playerNum];
			InitializeCard(cardlist);
			blind = blindAmmount;
			currentBet = blind;
			//set Start State
			for(int i=0;i<playerNum;i++){
				 if(playerNum > 2){
				if(i == 0)
				{
					stat[i] = PlayerState.UnderTheGun;
				} else if(i == playerNum - 2)
				{
					stat[i] = PlayerState.SmallBlind;
				} else if(i == playerNum - 1)
				{
					stat[i] = PlayerState.BigBlind;
					endIndex = i;
				}else
				{
					stat[i] = PlayerState.Other;
				}
				 }
				 // Heads-up case: seat 0 is small blind, seat 1 is big blind, and seat 0 acts
				 // first.
				 if(playerNum == 2){
					stat[0] = PlayerState.SmallBlind;
					stat[1] = PlayerState.BigBlind;
					endIndex = 1;
				 }
			}
			for(int i=0;i<playerNum;i++){
				player[i].AssignState(stat[i]);
				// Card lookup must come after InitializeCard, which fills randomCardIndex.
				player[i].AssignCard(card[randomCardIndex[i*2]],card[randomCardIndex[i*2+1]]);
				if(player[i].presentStat == PlayerState.UnderTheGun){
					player[i].isActive = true;
					activePlayerID = i;
					
				}else{
					player[i].isActive = false;
				}
				if(playerNum == 2 && i == 0){
					player[i].isActive = true;
					activePlayerID = i;
					
				}
				if(player[i].presentStat == PlayerState.SmallBlind){
					player[i].currentChips -= blind/2;
					player[i].givenChips = blind/2;
					player[i].c2pot = blind/2;
					totalPot += blind/2;
				}
				if(player[i].presentStat == PlayerState.BigBlind){
					player[i].currentChips -= blind;
					player[i].givenChips = blind;
					player[i].c2pot = blind;
					totalPot += blind;
				}
			}
		}
		
		/// <summary>
		/// Card index is suit*13+rank, so index 14 is suit "d", rank "2".
		/// </summary>
		void InitializeCard(int[] cardlist){
			string[] typeList = new string[]{"c","d","h","s"};
			string[] cardList = new string[]{"a","2","3","4","5","6","7","8","9","10","j","q","k"};
			card = new Card[52];
			if(cardIndex != null)
				cardIndex.Clear();
			if(randomCardIndex != null)
				randomCardIndex.Clear();
			for(int type = 0;type<4;type++){
				for(int cd = 0; cd < 13 ;cd++){
					card[type*13+cd] = new Card(typeList[type],cardList[cd]);
					cardIndex.Add(type*13+cd);
				}
			}
			// A supplied list is used only if it has more than five entries; it then needs at
			// least playerNum*2+5 indices in 0–51.
			if(cardlist.Length > 5){
				for(int i=0;i<playerNum*2+5;i++){
					randomCardIndex.Add(cardlist[i]);
				}
			}else{
				for(int i=0;i<playerNum*2+5;i++){
					int temp = SecureRandomRange(cardIndex.Count);
					randomCardIndex.Add(cardIndex[temp]);
					cardIndex.RemoveAt(temp);
				}
			}
		}

		/// <summary>
		/// Maps a random unsigned 32-bit value into [0, max) by modulo; max of zero or less yields
		/// 0.
		/// </summary>
		static int SecureRandomRange(int max){
			if(max <= 0)
				return 0;
			byte[] bytes = new byte[4];
			using(RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()){
				rng.GetBytes(bytes);
			}
			return (int)(BitConverter.ToUInt32(bytes,0) % (uint)max);
		}

		void TableCards1(){
			tableCard = 1;
			OnHandOver(0);
		}
		
		void TableCards2(){
			tableCard = 2;
			OnHandOver(1);
		}
		
		void TableCards3(){
			tableCard = 3;
			OnHandOver(2);
		}
		#region GameProgress
		/// <summary>
		/// Stages 1–3 pass the action first and then reveal board stage 0, 1 or 2. The reveal is
		/// skipped once every player but one has folded. Stage 4 clears the pot, deactivates
		/// everyone and evaluates.
		/// </summary>
		public void GameStageChanged(){
			if(gameStage == 1){
				ActivateSmallBlind();
				if(foldCount != playerNum-1)
					TableCards1();
			}else if(gameStage == 2){
				ActivateSmallBlind();
				if(foldCount != playerNum-1)
					TableCards2();
			}else if(gameStage == 3){
				ActivateSmallBlind();
				if(foldCount != playerNum-1)
					TableCards3();
			}else if(gameStage == 4){
				gameStage = 0;
				totalPot = 0;
				for(int i=0;i < playerNum;i++){
					player[i].isActive = false;
					activePlayerID = -1;
				}
				HandEvaluation();
			}
		}
		/// <summary>
		/// Leaves exactly one player active: the small blind if still playing, otherwise the next
		/// seat clockwise that has neither folded nor gone all in. For a small blind at seat 2 of
		/// 4, seats 3, 0 and 1 are tried in that order.
		/// </summary>
		void ActivateSmallBlind(){
			for(int i=0;i<playerNum;i++){
				if(player[i].presentStat == PlayerState.SmallBlind && player[i].isFolded == false && player[i].isAllin == false){
					player[i].isActive = true;
					activePlayerID = i;
					for(int j=0;j<playerNum;j++){
						
						if(i != j){
							player[j].isActive = false;
						}
					}
				}
				if(player[i].presentStat == PlayerState.SmallBlind && (player[i].isFolded == true || player[i].isAllin == true)){
					for(int j=1;j<playerNum;j++){
						if(i+j < playerNum){
							if(player[i+j].isFolded == false && player[i+j].isAllin == false){
								player[i+j].isActive = true;
								activePlayerID = i+j;
								for(int k=0;k<playerNum;k++){
						
									if(i+j != k){
										player[k].isActive = false;
									}
								}
								break;
							}
						}else{
							if(player[i+j-playerNum].isFolded == false && player[i+j-playerNum].isAllin == false){
								player[i+j-playerNum].isActive = true;
								activePlayerID = i+j-playerNum;
								for(int k=0;k<playerNum;k++){
						
									if(i+j-playerNum != k){
										player[k].isActive = false;
									}
								}
								break;
							}
						}
					}
				}
			}
		}
		
		#endregion

		/// <summary>
		/// Runs once per instance; later calls from AllFold, Showdown or stage 4 return at once.
		/// </summary>
		public void HandEvaluation(){
			if(hasHandEvaluated)return;
			hasHandEvaluated = true;

			//create boardCard
			boardCard = card[randomCardIndex[playerNum*2]].cardNum.ToString()+string.Empty+card[randomCardIndex[playerNum*2]].cardType.ToString()+" "+card[randomCardIndex[playerNum*2+1]].cardNum.ToString()+string.Empty+card[randomCardIndex[playerNum*2+1]].cardType.ToString()+" "+card[randomCardIndex[playerNum*2+2]].cardNum.ToString()+string.Empty+card[randomCardIndex[playerNum*2+2]].cardType.ToString()
				+" "+card[randomCardIndex[playerNum*2+3]].cardNum.ToString()+string.Empty+card[randomCardIndex[playerNum*2+3]].cardType.ToString()+" "+card[randomCardIndex[playerNum*2+4]].cardNum.ToString()+string.Empty+card[randomCardIndex[playerNum*2+4]].cardType.ToString();
			
			GUIManager.instance.ShowLogMessage(boardCard);
			
			//create hand for player
			
			for(int i=0;i<playerNum;i++){
				player[i].handCard = new HoldemHand.Hand(card[randomCardIndex[i*2]].cardNum.ToString()+string.Empty+card[randomCardIndex[i*2]].cardType.ToString()+" "+card[randomCardIndex[i*2+1]].cardNum.ToString()+string.Empty+card[randomCardIndex[i*2+1]].cardType.ToString(),boardCard);
			}
			
			sortedplayers_by_c2pot = new Player[playerNum];

			for (int i=0; i<playerNum; i++) {
				sortedplayers_by_c2pot[i] = player[i];
			}
			// The split below expects contributions in ascending order. Each pass takes the
			// current player's remaining c2pot and removes that amount from every player still
			// above zero. For contributions 10, 30, 30 this gives a pot of 30 shared by three
			// players and a pot of 40 shared by two; the third pass is empty and dropped. The pass
			// leaves every c2pot at zero.
			Array.Sort(sortedplayers_by_c2pot);
			List<Pot> pots = new List<Pot> ();
			for (int i=0; i<playerNum; i++) {
				Pot temp = new Pot ();
				temp.OnWiningHand += OnGetWiningHandDescription;
				long c2pot = sortedplayers_by_c2pot [i].c2pot;
				for (int j=0; j<playerNum; j++) {
						if (sortedplayers_by_c2pot [j].c2pot > 0) {
								temp.amount += c2pot;
								sortedplayers_by_c2pot [j].c2pot = sortedplayers_by_c2pot [j].c2pot - c2pot;
								temp.contributors.Add (sortedplayers_by_c2pot [j]);
						}
				}
				if (temp.amount > 0) {
					pots.Add(temp);
				}
			}
			// Each pot is awarded separately, so a short all-in player can win only the pots they
			// paid into.
			foreach( Pot p in pots){
				p.Distribute();
			}

			/*
			 * 其他玩家全去棄牌
			 */
			if (foldCount == playerNum - 1) {
					isDefaultWin = true;
			}
			OnGameOver (winningMsg);
		}
		/// <summary>
		/// Evaluates when all but one player have folded. It then clears activity, the pot and the
		/// fold count.
		/// </summary>
		public void AllFold(){
			if(allFoldFixer == 0 && foldCount == playerNum-1){
				HandEvaluation();
				allFoldFixer = 1;
				foreach(Player p in player){
					p.isActive = false;
				}
				totalPot = 0;
				foldCount = 0;
			}
		}
		public void All_AllIn(){
			
			// When every unfolded player is all in, no more betting is possible, so the board is
			// dealt out.
			if(allInCount == playerNum - foldCount){
				Showdown();
			}
			if(allInCount == playerNum - foldCount-1){
				for(int i=0;i<playerNum;i++){
					for(int j=0;j<playerNum;j++){
						if(!player[j].isAllin && !player[j].isFolded && player[i].currentChips > player[j].currentChips ){
						}
					}
				}
			}
		}
		/// <summary>
		/// The checks run in sequence and each reveal raises tableCard, so from 0 all three reveals
		/// fire before evaluation.
		/// </summary>
		public void Showdown(){
			if(tableCard ==0 ){
				TableCards1();
			}
			if(tableCard ==1 ){
				TableCards2();
			}
			if(tableCard ==2 ){
				TableCards3();
			}
			HandEvaluation();
			allInCount = 0;
			foreach(Player p in player){
				p.isActive = false;
			}
			
		}

		/// <summary>
		/// Appends "#" plus the message; the first call adds to a null string, so the result reads
		/// "#m1#m2".
		/// </summary>
		public void OnGetWiningHandDescription(string msg){
			winningMsg += "#" + msg;
		}

		public int PlayerNum{
			get{
				return playerNum;
			}
		}
		
	}
	
	
	/// <summary>
	/// One main or side pot: its amount and the players who paid into it.
	/// </summary>
	class Pot
	{
		public delegate void WiningHandAction (string msg);
		public event WiningHandAction OnWiningHand;
		public long amount;
		public List<Player> contributors;
		public List<Player> winners =new List<Player>();
		public string msg = string.Empty;

		public Pot(long amount, List<Player> contributors)
		{
				this.amount = amount;
				this.contributors = contributors;
		}
		public Pot(long amount)
		{
				this.amount = amount;
		}
		public Pot()
		{
			this.amount = 0;
			this.contributors = new List<Player>();
		}
		/// <summary>
		/// Counts flagged winners among this pot's contributors and serves as the divisor for the
		/// share.
		/// </summary>
		private int Winners()
		{
			int count = 0;
			for(int i = 0 ; i<contributors.Count; i++){
				if(contributors[i].isWinner) count++;
			}
			return count;
		}
		/// <summary>
		/// Folded contributors still fund the pot but cannot win it. The highest hand is found with
		/// &gt;=, and every contender with an equal hand is flagged as a winner. Each winner
		/// receives amount / Winners() by integer division, so 100 split among 3 gives 33 each.
		/// Each winner is then reported as a JSON message.
		/// </summary>
		public void Distribute()
		{
			
			var contenders = new List<Player>();

			foreach (Player p in contributors) {
				if (!p.isFolded)
						contenders.Add (p);
			}
			Player bestPlayer = new Player ();
			foreach (Player p in contenders) {
				bestPlayer = p;
					break;
			}
			foreach (Player p in contenders) {
				if (p.handCard >= bestPlayer.handCard ){
					bestPlayer = p;
				}

			}
			bestPlayer.isWinner = true;
			foreach (Player p in contenders) {
					if(bestPlayer.handCard == p.handCard){
						p.isWinner = true;
					}
			}

			long winAmmount = 0;
			foreach(Player p in contenders){
				if(p.isWinner){
					winAmmount = this.amount / Winners();
					SimpleJSON.JSONClass jsonObj = new SimpleJSON.JSONClass();

					jsonObj.Add ("id", p.name);
					jsonObj.Add ("amount", winAmmount.ToString());
					// A pot with a single contender, such as one won when everyone else folded,
					// reports "null" as its description.
					if(contenders.Count > 1){
						jsonObj.Add("descrip",HoldemHand.Hand.DescriptionFromHandValueInternal(bestPlayer.handCard.HandValue));
					}
					else if(contenders.Count == 1){
						jsonObj.Add("descrip","null");
					}
					jsonObj.Add("bestH",FindBestHandCombination(bestPlayer.handCard));
					
					msg = jsonObj.ToString();
					OnWiningHand(msg);
				}
			}

		}
		/// <summary>
		/// Tries each 5-card subset of the hand's cards (21 for seven cards), treating the first
		/// two as pocket and the last three as board. It returns the first subset whose value
		/// equals the full hand's value, or "null" if none matches.
		/// </summary>
		string FindBestHandCombination(HoldemHand.Hand hand){
			string[] allCard = hand.ToString().Split(' ');
			uint bestHandValue = hand.HandValue;
				var combinations = new Combinations<string>(allCard, 5);
				foreach (IList<string> comb in combinations) {
					string pHand = string.Format("{0} {1}",comb[0],comb[1]);
					string bHand = string.Format("{0} {1} {2}",comb[2],comb[3],comb[4]);
	
					var hh = new HoldemHand.Hand(pHand, bHand);
					if (hh.HandValue == bestHandValue)
						return hh.ToString();
				}
			return "null";
		}		
	}
	
}
