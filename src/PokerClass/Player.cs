/*
 * Player keeps one seat's chips for a Poker game that is passed in at construction and shared with
 * every other seat. PlayerInput applies one turn from a data dictionary. It clears isActive,
 * passes the turn on with PlayerSwitch, moves chips from currentChips into givenChips (this
 * round), c2pot (this hand) and pokerGame.totalPot, and sets turnMsg. Bets and all-ins move
 * pokerGame.endIndex to the seat before the actor. Calls and folds let ChangeGameStage advance the
 * stage once the actor is that end seat. The isAbleTo and ValidMin/MaxAmount methods work out the
 * legal actions from currentBet, the blind and the fold and all-in counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = System.Random;

namespace PokerClass
{
	public class Player : IComparable {	
	
		public string name;
		public int id;
		public long currentChips;
		public Card playingCard1;
		public Card playingCard2;
		public HoldemHand.Hand handCard;
		public bool isFaceUp = false;
		public bool isActive;
		public PlayerState presentStat;
		/// <summary>
		/// givenChips is what this player has put in during the current betting round.
		/// ChangeGameStage resets it to 0, while c2pot keeps growing for the whole hand.
		/// </summary>
		public long givenChips;
		private long amount_to_meet;
		/// <summary>
		/// raise is the round-level total this player last bet to. ChangeGameStage resets it.
		/// </summary>
		private long raise;
		public  bool isFolded;
		public  bool isAllin;
		
		private Poker pokerGame;
		public long c2pot;
		
		public string turnMsg = string.Empty;
		
		public bool isWinner ;
		public bool isCalled = false;
		
		public static string log;	
		
		/// <summary>
		/// recursion_count counts the seats endindexsetter has stepped over. Callers set it to 0
		/// before each search.
		/// </summary>
		private int recursion_count;

		public Player (string name, int id, Poker _pokerGame)
		{
			this.name = name;
			this.id = id;
			isActive = false;
			this.pokerGame = _pokerGame;
		} 		
		/// <summary>
		/// This constructor leaves pokerGame null, so every method that reads the game needs the
		/// three-argument constructor.
		/// </summary>
		public Player(){}
		
		
		
		//Returns true or false depending on whether you can call. 

		public bool isAbleToCall()
		{

			// A call needs chips still owed and a stack larger than that debt. With currentBet 100
			// and givenChips 40, 60 is owed: a stack of 60 gives false, a stack of 61 gives true.
			if(pokerGame.currentBet - givenChips > 0 )
			{
				if(pokerGame.currentBet - givenChips < currentChips)
				{
					return true;				
				}
				return false;				
			}
			return false;
		}
		
		public bool isAbleToCheck()
		{
			if(pokerGame.currentBet - givenChips == 0)
			{
				return true;			
			}
			return false;
		}
		
		public bool isAbleToBet()
		{
			// Betting is open when no bet exists this round, or before the flop when only the
			// blind stands as the bet.
			if(pokerGame.currentBet == 0)
			{
				return true;
			}
			if(pokerGame.gameStage == 0 && pokerGame.currentBet == pokerGame.blind)
			{
				return true;
			}
			return false;
		}
		
		public bool isAbleToRaise()
		{
			// When every non-folded player except one is all-in, raising is refused in both
			// branches.
			if( pokerGame.allInCount == (pokerGame.PlayerNum - pokerGame.foldCount -1))
			{
				if(!isFolded && !isAllin && currentChips > pokerGame.currentBet)
				{
					return false;
				}
				return false;
			}
			// Raising needs a stack above currentBet, and it is offered only when a bet is not, so
			// the two options never appear together.
			if(currentChips > pokerGame.currentBet)
			{
				return !isAbleToBet();
			}
			return false;
		}
		
		public bool isAbleToAllin()
		{
			// This returns false only when all other live players are all-in and this player is
			// still live with a stack above currentBet.
			if(pokerGame.allInCount == (pokerGame.PlayerNum - pokerGame.foldCount -1))
			{
				if(!isAllin && !isFolded && currentChips > pokerGame.currentBet )
				{
					return false;
				}else{
					return true;
				}				
			}
			return true;
		}
		
		public void PlayerInput(Dictionary<string, string> data)
		{
			// A call and a check share this path. A check is simply a call with nothing owed.
			if (data[Poker.KEY_TURN] == Poker.TURN_CALL || data[Poker.KEY_TURN] == Poker.TURN_CHECK) 
			{
				//Call the current bet
				isCalled = true;
				
				isActive = false;
				
				PlayerSwitch(id);
				amount_to_meet = pokerGame.currentBet - givenChips;
				// A short stack pays everything it has and stays below currentBet. For example,
				// with currentBet 200, givenChips 50 and a stack of 100, the player pays 100,
				// givenChips becomes 150 and the stack becomes 0, which marks the player all-in.
				if(amount_to_meet >= currentChips){
					amount_to_meet = currentChips;
					givenChips += currentChips;
				}else{
					givenChips = pokerGame.currentBet;
				}
				currentChips -= amount_to_meet;
				c2pot += amount_to_meet;
				pokerGame.totalPot += amount_to_meet ;
				
				log = log + "\nPlayer_"+id+" called given chips :"+givenChips+" Raise :" + raise;
								
				if (givenChips == 0) {
					turnMsg = "Checked ";
				} else {
					turnMsg = "Called With "+givenChips.ToString()+"$";
				}
				
				if(currentChips == 0){
					isAllin = true;
					pokerGame.allInCount += 1;
					pokerGame.All_AllIn();
        		}
				 
				// If only one player can still act, the hand goes to showdown. Otherwise
				// ChangeGameStage runs, which only acts when this seat is endIndex.
				int count = 0;
				foreach(Player p in pokerGame.player)
				{
					if((!p.isAllin) && (!p.isFolded))
					{
					       count++;
					}
				}	
				if (count == 1)
				{
					isActive = false;
					pokerGame.Showdown();
				}else{
					ChangeGameStage();
				}
				
				
				// This collects each non-folded player's givenChips plus currentChips, sorted from
				// largest to smallest, so [1] is the second-largest total. At least two non-folded
				// players must remain, or the index throws.
				List<long> totalChipsList = new List<long>();
				foreach(Player player in pokerGame.player){
					if(!player.isFolded){
						totalChipsList.Add(player.givenChips + player.currentChips);
					}
				}
				
				totalChipsList.Sort();
				totalChipsList.Reverse();
				
				// A player whose round contribution equals the second-largest total is flagged
				// all-in and counted, even with chips left.
				if(!isAllin && givenChips == totalChipsList[1]){
					isAllin = true;
					pokerGame.allInCount += 1;
				}
			} 
			else if (data[Poker.KEY_TURN] == Poker.TURN_BET || data[Poker.KEY_TURN] == Poker.TURN_RAISE) {
				//Bet or Raise
				if(currentChips <= pokerGame.currentBet){return ;}
				// wasbet is read before currentBet changes, so the message can tell an opening bet
				// from a raise.
				bool wasbet = this.isAbleToBet();
				isActive = false;
				PlayerSwitch(id);
				
				//Read amount
				long amount = long.Parse(data[Poker.KEY_AMMOUNT]);
				// The amount is raised to a minimum. Before the flop the minimum is double
				// currentBet; after that it is currentBet plus the blind. An amount above the
				// stack becomes stack plus givenChips. For example, before the flop with
				// currentBet 20 and an amount of 30, raise becomes 40; after the flop with
				// currentBet 40 and blind 20, an amount of 50 becomes 60.
				if(this.ValidMaxAmount() >= pokerGame.blind)
				{
					if (pokerGame.gameStage == 0)  {
						
						if(amount >= (pokerGame.currentBet)*2)
						{
							if(amount > currentChips){
								raise = currentChips + givenChips;
							}else{
								raise = amount;
							}
						}
						else
						{
							if(amount > currentChips){
								raise = currentChips + givenChips;
							}else{
								raise = ((pokerGame.currentBet)*2) < currentChips ? ((pokerGame.currentBet)*2) : currentChips+givenChips;
							}
						}			
					}else if(amount >= (pokerGame.currentBet+pokerGame.blind))
					{
						if(amount > currentChips){
							raise = currentChips + givenChips;
						}else{
							raise = amount;
						}
					}else
					{
						if(amount > currentChips){
							raise = currentChips + givenChips;
						}else{
							raise = (pokerGame.currentBet+pokerGame.blind) < currentChips ? (pokerGame.currentBet+pokerGame.blind) : currentChips+givenChips;
						}
					}
				}
				else
				{
					// When the allowed maximum is below the blind, the amount is only clamped to
					// the range from currentBet up to ValidMaxAmount.
					raise = amount;
					long maxAmount = this.ValidMaxAmount();
					if(raise > maxAmount){
						raise = maxAmount;
					}
					if(raise < pokerGame.currentBet){
						raise = pokerGame.currentBet;
					}

				}
				
				pokerGame.currentBet = raise;
				
				// The player pays the difference up to the new bet when the stack covers it.
				// Otherwise the whole stack goes in.
				if(raise - givenChips <= currentChips){
					amount_to_meet = pokerGame.currentBet - givenChips;
					givenChips = pokerGame.currentBet;
					currentChips -= amount_to_meet;
					c2pot += amount_to_meet;
					pokerGame.totalPot += amount_to_meet;
				}else{					
					givenChips = currentChips;
					c2pot += currentChips;
					pokerGame.totalPot += currentChips;
					currentChips = 0;
				}
				
				log = log + "\nPlayer_"+id+" raised "+ raise+" given chips : " +givenChips;
				if(wasbet) {
					turnMsg = "Betted "+raise.ToString()+"$";
				} else {
					turnMsg = "Raised "+raise.ToString()+"$";
				}
				
				
				if(currentChips == 0){
					isAllin = true;
					pokerGame.allInCount += 1;
					pokerGame.All_AllIn();
        		}
				
				List<long> totalChipsList = new List<long>();
				foreach(Player player in pokerGame.player){
					if(!player.isFolded){
						totalChipsList.Add(player.givenChips + player.currentChips);
					}
				}
				
				totalChipsList.Sort();
				totalChipsList.Reverse();
				
				if(!isAllin && givenChips == totalChipsList[1]){
					isAllin = true;
					pokerGame.allInCount += 1;

					pokerGame.All_AllIn();
				}
				
				
								
				// After a bet or raise, the last seat to act becomes the nearest live seat before
				// this one.
				recursion_count = 0;
				endindexsetter(id);   
				
			} 
			else if ((data[Poker.KEY_TURN] == Poker.TURN_ALLIN))
			{
				//All in
				isActive = false;
				// The player is marked all-in and counted before any chips move.
				isAllin = true;
				pokerGame.allInCount ++ ;
				PlayerSwitch(id);
				
				// The all-in size is capped at the second-largest total. With totals of 1000, 600
				// and 300, a player holding 1000 with givenChips 0 goes in for 600, pays 600 and
				// keeps 400.
				List<long> totalChipsList = new List<long>();
				foreach (Player player in pokerGame.player) {
					if(!player.isFolded) {
						totalChipsList.Add(player.givenChips + player.currentChips);
					}
				}
				totalChipsList.Sort();
				totalChipsList.Reverse();
				
				//Read amount
				if(currentChips + givenChips > totalChipsList[1]){
					raise = totalChipsList[1];
				}else{
					raise = currentChips+givenChips;
				}
				
				
				// Only an all-in that reaches currentBet becomes the new bet and resets endIndex.
				// A shorter all-in leaves both as they are.
				if(pokerGame.currentBet <= raise) {
					pokerGame.currentBet = raise;
					recursion_count = 0;
					endindexsetter(id);
				}
				
				if(currentChips + givenChips > totalChipsList[1]){
					c2pot += raise - givenChips;
					pokerGame.totalPot += raise - givenChips;
					currentChips -= totalChipsList[1] - givenChips;
					givenChips = raise;
				}else{
					givenChips = raise;
					c2pot += currentChips;
					pokerGame.totalPot += currentChips;
					currentChips = 0;
				}
				
				pokerGame.All_AllIn();
				log = log + "\nPlayer_"+id+" all in "+raise+" given chips : " +givenChips;
				turnMsg = "is ALL-IN";
				
			}
			else if (data[Poker.KEY_TURN] == Poker.TURN_FOLD) {
				//Fold
				this.isFolded = true;
				// After a fold, the stage may advance and AllFold runs. If no live player can
				// still act, All_AllIn runs as well.
				isActive = false;
				pokerGame.foldCount++;
				PlayerSwitch(id);
				log = log + "\nPlayer"+id+ "folded";
				turnMsg = "has Folded";
				
				ChangeGameStage();
				pokerGame.AllFold();
				int count = 0;
				for(int numloop = 0; numloop <pokerGame.PlayerNum;numloop++)
					{
						if(! pokerGame.player[numloop].isFolded && !pokerGame.player[numloop].isAllin)
						{
							count++;
						}
					}
					if(count == 0)
					{
						pokerGame.All_AllIn();
					}
			}
		}
		
		//Moves the game to its next stage when the betting round ends and resets the round's bets.
		public void ChangeGameStage()
		{
			// Nothing happens unless this player is the round's end seat. The stage then advances,
			// and every seat's round bets and call flags are cleared.
			if(pokerGame.endIndex == id)
			{                    
				pokerGame.gameStage ++;
				pokerGame.GameStageChanged();
				pokerGame.currentBet = 0;
				for(int i = 0; i < pokerGame.PlayerNum; i++)
				{
					pokerGame.player[i].raise = 0;
					pokerGame.player[i].givenChips = 0;
					pokerGame.player[i].isCalled  = false;
					
					// From the small blind's seat, endIndex goes to the nearest earlier player still
					// able to act, wrapping past seat 0.
					if(pokerGame.player[i].presentStat == PlayerState.SmallBlind)
						for (int num= 1; num < pokerGame.PlayerNum; num++)
						{                       
							// With 6 players and the small blind at seat 1, num 1 checks seat 0.
							// If seat 0 cannot act, num 2 wraps to seat 6-2+1 = 5.
							if(((i - num) >= 0) && (!pokerGame.player[i - num].isFolded) && (!pokerGame.player[i - num].isAllin))
							{
								pokerGame.endIndex = i - num;
								break;
							}
							else if(((i - num) < 0) && (!pokerGame.player[(pokerGame.PlayerNum - num) + i].isFolded) && (!pokerGame.player[(pokerGame.PlayerNum - num) + i].isAllin))
							{
								pokerGame.endIndex = (pokerGame.PlayerNum - num) + i;
								break;
							}
						}
				}
			}
		}
		
		//Assign Card to the hand 
		public void AssignCard(Card c1, Card c2)
		{
			this.playingCard1 = c1;
			this.playingCard2 = c2;
		}
		
		//Assign Player State
		public void AssignState(PlayerState s)
		{
			presentStat = s;
		}
		
		//Sorting Player's by each amounts
		public int CompareTo(object obj)
		{
			// Players are ordered by c2pot, smallest first. An argument that is not a Player
			// becomes null and throws NullReferenceException when read.
			Player newGuy = obj as Player;
			
			if(c2pot > newGuy.c2pot)
			{
				return 1;
			}else  if(c2pot == newGuy.c2pot)
			{
				return 0;				
			}
			return -1;
		}
		
		/// <summary>
		/// This steps backward from the given seat, wrapping from seat 0 to the last seat, and sets
		/// endIndex to the first seat that is neither folded nor all-in. For example, with 4
		/// players and number 0, seat 3 is checked first.
		/// </summary>
		private void endindexsetter(int number)
		{
			recursion_count++;
			int new_number = number - 1;
			if(new_number < 0)
			{new_number = pokerGame.PlayerNum - 1;}
			if(!pokerGame.player[new_number].isFolded && !pokerGame.player[new_number].isAllin )
			{
				pokerGame.endIndex = new_number;
				return;
			}
			else
			{
				// recursion_count starts at 0 for each search, so past 11 seats that cannot act the
				// search stops and endIndex is left alone.
				if(recursion_count>11){return;}
				endindexsetter(new_number);
			}
		}
		
		private void PlayerSwitch(int PlayerID)
		{
			int nextTurn =0,tmp = 0;
			// For a seat that is not last, the search runs forward, and tmp restarts at seat 0
			// after the end of the table. With 5 players and PlayerID 3, seat 4 is checked, then
			// seats 0 and 1. If no seat qualifies, nextTurn stays 0 and seat 0 is activated.
			if(PlayerID + 1 != pokerGame.PlayerNum)
			{
				for (int switcher=1; switcher < pokerGame.PlayerNum; switcher++)
				{
					if((PlayerID + switcher) >= pokerGame.PlayerNum)
					{
						if((!pokerGame.player[tmp].isFolded)  && (!pokerGame.player[tmp].isAllin))
						{
							nextTurn =tmp;
							break;
						}
						tmp++;
					}
					else
					{
						if((!pokerGame.player[(PlayerID + switcher)].isFolded) &&(!pokerGame.player[(PlayerID + switcher)].isAllin))
						{
							nextTurn = PlayerID + switcher;
							break;
						}
					}
					
				}
				pokerGame.player[nextTurn].isActive = true;
				pokerGame.activePlayerID = nextTurn;
				
			}
			else if(PlayerID + 1 == pokerGame.PlayerNum)
			{
				// The last seat searches from seat 0. Here, if no seat qualifies, no player is
				// activated.
				for(int player_switch = 0 ; player_switch < pokerGame.PlayerNum; player_switch++)
				{
					if((!pokerGame.player[player_switch].isFolded) && (!pokerGame.player[player_switch].isAllin))
					{
						pokerGame.player[player_switch].isActive = true;
						pokerGame.activePlayerID = player_switch;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// The maximum is the player's stack plus givenChips, capped at the second-largest total.
		/// With totals of 1000, 600 and 300, the 1000 player may go to 600 and the 300 player to
		/// 300.
		/// </summary>
		public long ValidMaxAmount()
		{
			List<long> totalChipsList = new List<long>();
			foreach (Player player in pokerGame.player) {
				if(!player.isFolded) {
					totalChipsList.Add(player.givenChips + player.currentChips);
				}
			}
			totalChipsList.Sort();
			totalChipsList.Reverse();
			if( currentChips + givenChips > totalChipsList[1] )
			{
				return totalChipsList[1];
			}
			else
			{
				return currentChips + givenChips;
			}
		}
		
		/// <summary>
		/// A player who cannot cover currentBet plus the blind gets the stack as the minimum. If
		/// the second-largest total is below the blind, that total is the minimum. Otherwise the
		/// minimum is currentBet plus the blind.
		/// </summary>
		public long ValidMinAmount(){
			List<long> totalChipsList = new List<long>();
			foreach (Player player in pokerGame.player) {
				if(!player.isFolded) {
					totalChipsList.Add(player.givenChips + player.currentChips);
				}
			}
			totalChipsList.Sort();
			totalChipsList.Reverse();
			
			if(currentChips < (pokerGame.currentBet + pokerGame.blind)) {
				return currentChips;
			}else if(totalChipsList[1] < pokerGame.blind) {
				return totalChipsList[1];
			}else{
				return pokerGame.currentBet + pokerGame.blind;
			}
		}
	} 
}
