/*
 * Card pairs a suit string with a rank string. GetIndex maps a card code to a place in a 52-slot
 * order: the suits c, d, h and s take 13 slots each, and ranks run from ace to king within a suit.
 */
using System;

namespace PokerClass
{
	public class Card{
		public string cardType;
		public string cardNum;
		
		public Card(string _cardType, string _cardNum){
			cardType = _cardType;
			cardNum = _cardNum;
		}
		
		public string GetName(){
			return cardType+cardNum;
		}
		
		public static int GetIndex(string name){
			string cardType = string.Empty;
			string cardNum = string.Empty;
			if(name.Length==2){
				cardType = name[1].ToString().ToLower();
				cardNum = name[0].ToString().ToLower();
			}else{
				// Three-character codes ("10h") take the first two characters as the rank.
				cardType = name[2].ToString().ToLower();
				cardNum = name[0].ToString().ToLower()+name[1].ToString().ToLower();
			}
			
			string[] types = new string[]{"c","d","h","s"};
			string[] cardNumc = new string[]{"a","2","3","4","5","6","7","8","9","10","j","q","k"};
			
			// For example, "kd" gives 1*13+12 = 25 and "10s" gives 3*13+9 = 48. An unknown suit or
			// rank makes IndexOf return -1, so the result falls outside 0 to 51.
			return Array.IndexOf(types,cardType)*13 + Array.IndexOf(cardNumc,cardNum);
		}
	}
}
