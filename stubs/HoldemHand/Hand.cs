// Stand-in for the HoldemHand library: a Texas Hold'em hand evaluator. Hand(pocket, board) reads
// cards written rank then suit ("as", "10h", "th"), HandValue is larger for a better hand, and
// ToString gives the cards back, each after a space.
using System;
using System.Collections.Generic;
using System.Numerics;

namespace HoldemHand
{
	public class Hand
	{
		// HandValue layout: hand type (0 high card .. 8 straight flush) in bits 20 and up, then up
		// to five ranks (2..14, 0 when missing) four bits each, most important first. A hand of
		// fewer than five cards leaves its last rank slots at 0, so it never equals a five-card one.
		const string RankChars = "23456789tjqka";
		static readonly string[] RankNames = { "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Jack", "Queen", "King", "Ace" };

		private List<string> cards = new List<string>();
		private List<int> ranks = new List<int>();
		private List<char> suits = new List<char>();
		private uint handValue;

		public Hand(string pocket, string board)
		{
			Parse(pocket);
			Parse(board);
			// Best hand out of every choice of five cards (or of all of them when fewer).
			int n = cards.Count;
			int take = Math.Min(5, n);
			for (int mask = 0; mask < 1 << n; mask++)
			{
				if (BitOperations.PopCount((uint)mask) != take)
					continue;
				List<int> r = new List<int>();
				List<char> s = new List<char>();
				for (int i = 0; i < n; i++)
				{
					if ((mask & (1 << i)) != 0)
					{
						r.Add(ranks[i]);
						s.Add(suits[i]);
					}
				}
				handValue = Math.Max(handValue, Evaluate(r, s));
			}
		}

		public uint HandValue
		{
			get { return handValue; }
		}

		void Parse(string text)
		{
			foreach (string token in text.Split(' '))
			{
				if (token == string.Empty)
					continue;
				string card = token.ToLower();
				char suit = card[card.Length - 1];
				string rank = card.Substring(0, card.Length - 1);
				int r = rank == "10" ? 10 : (rank.Length == 1 ? RankChars.IndexOf(rank[0]) + 2 : 1);
				if (r < 2 || "cdhs".IndexOf(suit) < 0)
					throw new ArgumentException("Not a card: " + token);
				cards.Add(card);
				ranks.Add(r);
				suits.Add(suit);
			}
		}

		static uint Evaluate(List<int> r, List<char> s)
		{
			int[] count = new int[15];
			foreach (int x in r)
				count[x]++;
			// Distinct ranks, the most frequent first, higher rank first among equals.
			List<int> order = new List<int>();
			for (int x = 14; x >= 2; x--)
				if (count[x] > 0)
					order.Add(x);
			order.Sort((a, b) => count[a] != count[b] ? count[b] - count[a] : b - a);

			bool flush = r.Count == 5 && s.TrueForAll(c => c == s[0]);
			int top = 0;
			if (r.Count == 5 && order.Count == 5)
			{
				if (order[0] - order[4] == 4)
					top = order[0];
				else if (order[0] == 14 && order[1] == 5)
					top = 5; // the wheel, A-2-3-4-5
			}

			int type;
			if (top > 0 && flush) type = 8;
			else if (count[order[0]] == 4) type = 7;
			else if (count[order[0]] == 3 && order.Count > 1 && count[order[1]] == 2) type = 6;
			else if (flush) type = 5;
			else if (top > 0) type = 4;
			else if (count[order[0]] == 3) type = 3;
			else if (count[order[0]] == 2 && order.Count > 1 && count[order[1]] == 2) type = 2;
			else if (count[order[0]] == 2) type = 1;
			else type = 0;

			if (top > 0)
				order = new List<int> { top };
			uint value = (uint)type << 20;
			for (int i = 0; i < order.Count; i++)
				value |= (uint)order[i] << (16 - 4 * i);
			return value;
		}

		static string Rank(uint handValue, int slot)
		{
			return RankNames[((handValue >> (16 - 4 * slot)) & 15) - 2];
		}

		static string Plural(uint handValue, int slot)
		{
			string name = Rank(handValue, slot);
			return name == "Six" ? "Sixes" : name + "s";
		}

		public static string DescriptionFromHandValueInternal(uint handValue)
		{
			switch (handValue >> 20)
			{
				case 8: return Rank(handValue, 0) == "Ace" ? "Royal flush" : "Straight flush (" + Rank(handValue, 0) + " high)";
				case 7: return "Four of a kind, " + Plural(handValue, 0);
				case 6: return "Full house, " + Plural(handValue, 0) + " full of " + Plural(handValue, 1);
				case 5: return "Flush (" + Rank(handValue, 0) + " high)";
				case 4: return "Straight (" + Rank(handValue, 0) + " high)";
				case 3: return "Three of a kind, " + Plural(handValue, 0);
				case 2: return "Two pair, " + Plural(handValue, 0) + " and " + Plural(handValue, 1);
				case 1: return "Pair of " + Plural(handValue, 0);
				default: return "High card (" + Rank(handValue, 0) + ")";
			}
		}

		// Hands compare by HandValue; a null hand equals only null and is below any hand.
		public static bool operator ==(Hand a, Hand b)
		{
			if (a is null || b is null)
				return a is null && b is null;
			return a.handValue == b.handValue;
		}

		public static bool operator !=(Hand a, Hand b)
		{
			return !(a == b);
		}

		public static bool operator >=(Hand a, Hand b)
		{
			if (b is null)
				return true;
			return !(a is null) && a.handValue >= b.handValue;
		}

		public static bool operator <=(Hand a, Hand b)
		{
			return b >= a;
		}

		public override bool Equals(object obj)
		{
			return obj is Hand h && h.handValue == handValue;
		}

		public override int GetHashCode()
		{
			return handValue.GetHashCode();
		}

		public override string ToString()
		{
			return " " + string.Join(" ", cards);
		}
	}
}
