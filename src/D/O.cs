using System;
using System.Collections;

namespace D
{
	/// <summary>
	/// What each seat knows of where the unseen cards are: for every observer, seat and suit, the
	/// ranks that observer thinks that seat may still hold; its own seat's list is its hand. A card
	/// that has left every hand has been played in sight of all, so it leaves every list.
	/// </summary>
	public class O : IDisposable
	{
		private ArrayList[,,] ranks;
		private L[] hands;
		private L trick;
		/// <summary>
		/// How many cards the hands held when Forget last looked.
		/// </summary>
		private int counted;

		/// <summary>
		/// Hands the tracker the trick, which S reads.
		/// </summary>
		public void X(ref L trick)
		{
			this.trick = trick;
		}

		/// <summary>
		/// Fills the lists from the hands: each observer knows its own hand and thinks every other
		/// seat may hold any card that lies in a hand not its own.
		/// </summary>
		public void W(ref L[] hands, ref G[] seats)
		{
			this.hands = hands;
			ranks = new ArrayList[seats.Length, seats.Length, 4];
			for (int observer = 0; observer < seats.Length; observer++)
			{
				for (int seat = 0; seat < seats.Length; seat++)
				{
					for (int suit = 1; suit <= 4; suit++)
					{
						ArrayList list = new ArrayList();
						for (int hand = 0; hand < hands.Length; hand++)
						{
							if ((hand == observer) != (seat == observer))
							{
								continue;
							}
							foreach (M card in hands[hand])
							{
								if (card.P == suit)
								{
									list.Add(card.O);
								}
							}
						}
						list.Sort();
						ranks[observer, seat, suit - 1] = list;
					}
				}
			}
			counted = CardsInHands();
		}

		/// <summary>
		/// The ranks of suit that observer thinks seat may hold.
		/// </summary>
		public ArrayList K(int observer, int seat, int suit)
		{
			Forget();
			return ranks[observer, seat, suit - 1];
		}

		/// <summary>
		/// Notes that seat has shown it holds no card of suit.
		/// </summary>
		public void W(int seat, int suit)
		{
			for (int observer = 0; observer < hands.Length; observer++)
			{
				K(observer, seat, suit).Clear();
			}
		}

		/// <summary>
		/// Chooses for seat, following suit with played cards already in the trick and rank the
		/// highest of them, the rank to play while it wants no trick: the highest rank under rank;
		/// the highest it holds when a later seat can't beat its lowest, or when it plays last to a
		/// trick of clubs or diamonds alone, so no points are in it. False leaves the choice open.
		/// </summary>
		public bool S(int seat, int suit, int played, ref int rank)
		{
			ArrayList own = K(seat, seat, suit);
			if (own.Count == 0)
			{
				return false;
			}
			bool clean = (suit == 2 || suit == 3) && played == hands.Length - 1;
			foreach (M card in trick)
			{
				clean &= card.P == suit;
			}
			int under = 0;
			foreach (int mine in own)
			{
				if (mine < rank)
				{
					under = mine;
				}
			}
			if (under != 0 && !clean)
			{
				rank = under;
				return true;
			}
			if (clean || Top(seat, played, suit) < (int)own[0])
			{
				rank = (int)own[own.Count - 1];
				return true;
			}
			return false;
		}

		/// <summary>
		/// Chooses for seat the rank that surely takes the trick: one above rank and above all that
		/// a later seat may hold of suit, looked for only while Solver.CountHolders finds another seat
		/// that may still hold the suit; the lowest such rank when low is set, else the highest.
		/// False when no rank surely takes it.
		/// </summary>
		public bool S(int seat, int depth, int played, int suit, ref int rank, bool low)
		{
			int beat = rank;
			if (Solitaire.Solver.CountHolders(this, seat, suit, hands.Length, depth) > 0)
			{
				beat = Math.Max(beat, Top(seat, played, suit));
			}
			int pick = 0;
			foreach (int mine in K(seat, seat, suit))
			{
				if (mine > beat && (pick == 0 || !low))
				{
					pick = mine;
				}
			}
			if (pick == 0)
			{
				return false;
			}
			rank = pick;
			return true;
		}

		public void Dispose()
		{
			ranks = null;
			hands = null;
			trick = null;
		}

		/// <summary>
		/// The highest rank of suit that seat thinks a seat playing after it in this trick may hold.
		/// </summary>
		private int Top(int seat, int played, int suit)
		{
			int top = 0;
			for (int later = 1; later < hands.Length - played; later++)
			{
				foreach (int rank in K(seat, (seat + later) % hands.Length, suit))
				{
					top = Math.Max(top, rank);
				}
			}
			return top;
		}

		/// <summary>
		/// Once cards have left the hands, drops every rank that no hand holds any more.
		/// </summary>
		private void Forget()
		{
			int count = CardsInHands();
			if (count == counted)
			{
				return;
			}
			counted = count;
			for (int suit = 1; suit <= 4; suit++)
			{
				for (int observer = 0; observer < hands.Length; observer++)
				{
					for (int seat = 0; seat < hands.Length; seat++)
					{
						ArrayList list = ranks[observer, seat, suit - 1];
						for (int index = list.Count - 1; index >= 0; index--)
						{
							if (!Holds(suit, (int)list[index]))
							{
								list.RemoveAt(index);
							}
						}
					}
				}
			}
		}

		private bool Holds(int suit, int rank)
		{
			foreach (L hand in hands)
			{
				if (hand.O(suit, rank))
				{
					return true;
				}
			}
			return false;
		}

		private int CardsInHands()
		{
			int count = 0;
			foreach (L hand in hands)
			{
				count += hand.Count;
			}
			return count;
		}
	}
}
