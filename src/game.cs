/*
 * Runs Hearts rules and computer play on top of a base card board. Solver holds static helpers for
 * the score history and card choice, BoardState keeps per-round knowledge of recorded cards,
 * set-aside pass piles and the passing rotation, and GameBoard overrides the board hooks that
 * deal, check and play cards. A round starts in ResolveTurn, which calls BoardState.Reset and
 * AdvanceStep; computer seats then set aside passes through SetAsidePass while seat 0 chooses
 * through MoveCard, and BeginPlay opens the first trick. During play every card goes through
 * TrackPlayedCard into RecordCard, so ComputeCandidates can rate held cards against the ranks
 * still out. When seat 0's hand empties, TryDealStock folds the round into the history with
 * AddRound, which DrawBoard and DrawScores render.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace Solitaire
{
	/// <summary>
	/// Holds static helpers plus two fields the board reads and writes each round; BoardState.Reset
	/// makes a new Solver, so pointsSplit starts false and soleScorer starts at −1 in every round.
	/// </summary>
	public class Solver
	{
		/// <summary>
		/// Comparison used by FindExtreme: tells whether value, a boxed int, beats reference.
		/// </summary>
		public delegate bool CardComparison(object value, int reference);
		/// <summary>
		/// Set by ProcessSelection once points have gone to a second seat in the round; while it is
		/// false, soleScorer names the only seat that has taken points so far, or −1 if none has.
		/// </summary>
		public bool pointsSplit;
		public int soleScorer = -1;

		public static bool IsGreaterThan(object value, int reference)
		{
			return (int)value > reference;
		}

		public static bool IsLessThan(object value, int reference)
		{
			return (int)value < reference;
		}

		/// <summary>
		/// Reports whether any of the first count entries is non-null; a count of one or less
		/// returns false without looking, so the caller keeps its default choice.
		/// </summary>
		public static bool HasNonNull(ArrayList values, int count)
		{
			if (count > 1)
			{
				int index = 0;
				while (index < count)
				{
					if (values[index++] != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Appends one round to the per-seat running totals, which stay equal in length. A round
		/// score equal to allPoints is the shoot-the-moon case: that seat keeps its previous total
		/// and every other seat gains allPoints. Example with 26: totals 10/20/30/40 and seat 1
		/// scoring 26 give the row 36/20/56/66. Once 13 rows exist the oldest is dropped before
		/// adding, so at most 13 are kept.
		/// </summary>
		public static void AddRound(int[] roundScores, ref ArrayList[] totals, bool shortDeck)
		{
			int allPoints = shortDeck ? 18 : 26;
			// An empty history means no round is recorded yet, so the first row is the round
			// scores themselves.
			if (totals[0].Count == 0)
			{
				for (int player = 0; player < roundScores.Length; player++)
				{
					if (roundScores[player] == allPoints)
					{
						// Earlier seats already appended their scores, so every history is cleared
						// and rebuilt as 0 for the shooter and allPoints for the rest.
						for (int other = 0; other < roundScores.Length; other++)
						{
							totals[other].Clear();
							if (other == player)
							{
								totals[player].Add(0);
							}
							else
							{
								totals[other].Add(allPoints);
							}
						}
						return;
					}
					totals[player].Add(roundScores[player]);
				}
			}
			else
			{
				if (totals[0].Count == 13)
				{
					foreach (ArrayList history in totals)
					{
						history.RemoveAt(0);
					}
				}
				for (int player = 0; player < roundScores.Length; player++)
				{
					if (roundScores[player] == allPoints)
					{
						for (int other = 0; other < roundScores.Length; other++)
						{
							ArrayList otherHistory = totals[other];
							if (other == player)
							{
								otherHistory.Add(otherHistory[otherHistory.Count - 1]);
							}
							else
							{
								// Seats before the shooter already appended previous plus score in
								// this call, so that entry is removed and the addition redone from
								// the previous total; seats after it have not appended yet.
								if (other < player)
								{
									otherHistory.RemoveAt(otherHistory.Count - 1);
								}
								otherHistory.Add((int)otherHistory[otherHistory.Count - 1] + allPoints);
							}
						}
						return;
					}
					ArrayList playerHistory = totals[player];
					playerHistory.Add((int)playerHistory[playerHistory.Count - 1] + roundScores[player]);
				}
			}
		}

		/// <summary>
		/// Returns an index in [start, count), skipping nulls. It first looks for the extreme that
		/// preferred picks relative to 0 (with IsGreaterThan, the largest positive value). If none
		/// beats 0, the first exact 0 wins; failing that, fallback picks among all non-null values,
		/// and if every entry is null the result is start. Example: [−2, −5, null] with preferred
		/// IsGreaterThan and fallback IsLessThan finds no positive and no 0, then settles on −5 at
		/// index 1. Ties resolve to the first occurrence.
		/// </summary>
		public static int FindExtreme(ArrayList values, int count, CardComparison fallback, CardComparison preferred, int start)
		{
			int best = 0;
			for (int index = start; index < count; index++)
			{
				if (values[index] != null && preferred(values[index], best))
				{
					best = (int)values[index];
				}
			}
			int result;
			if (best == 0)
			{
				// ArrayList.IndexOf compares with Equals, so this finds the first boxed 0 within
				// the range.
				if ((best = values.IndexOf(best, start, count - start)) != -1)
				{
					return best;
				}
				bool first = true;
				for (int index = start; index < count; index++)
				{
					if (values[index] != null)
					{
						if (first)
						{
							best = (int)values[index];
							first = false;
						}
						else if (fallback(values[index], best))
						{
							best = (int)values[index];
						}
					}
				}
				result = first ? start : values.IndexOf(best, start, count - start);
			}
			else
			{
				result = (values.IndexOf(best, start, count - start));
			}
			return result;
		}

		public static int CountHolders(D.O tracker, int observer, int suit, int seatCount, int depth)
		{
			int holders = 0;
			for (int other = 0; other < seatCount; other++)
			{
				if (other != observer && tracker.K(observer, other, suit).Count > 0)
				{
					holders++;
				}
			}
			return holders;
		}
	}

	public partial class GameBoard : D.I
	{
		/// <summary>
		/// Round state, stored in v by Initialize: which cards have been recorded, one pile of
		/// set-aside pass cards per seat in piles, the passing step counter, and the moveTracker
		/// and solver that Reset replaces.
		/// </summary>
		public sealed class BoardState : D.I.r
		{
			public delegate int RandomRoll(int limit);
			
			/// <summary>
			/// Latches true once a card with P of 4 is recorded or accepted by CanDropOn; until
			/// then CanDropOn refuses such a lead unless the hand holds nothing else.
			/// </summary>
			public bool heartsBroken;
			internal D.O moveTracker;
			internal Solver solver;
			/// <summary>
			/// suitCounts[s] counts recorded cards of suit s+1; suitFlags[s][r−1] stays true until
			/// rank r of that suit is recorded. Reset rebuilds both and must run before RecordCard.
			/// </summary>
			public int[] suitCounts = new int[4];
			public bool queenPlayed;
			public ArrayList[] suitFlags = new ArrayList[4];
			public short ranks;
			public D.L[] piles;
			private short stepCount;
			public bool advanced;
			/// <summary>
			/// Total that PickCardsToPass compares suit-1 and suit-4 totals against: 25 when ranks
			/// is 9, otherwise the constructor sets 49.
			/// </summary>
			public int threshold = 25;
			/// <summary>
			/// Set by SetAsidePass after testing seat 0's hand; it sends PickCardsToPass into its
			/// first branch without the suit-1 picks. AdvanceStep clears it, and so does
			/// ProcessSelection when a seat other than 0 takes points.
			/// </summary>
			public bool done;
			/// <summary>
			/// Seat dealt the card with O 1 and P 2; BeginPlay starts the first trick there.
			/// </summary>
			public int firstLeader;
			/// <summary>
			/// Last seat to take a trick holding the suit-1 card of rank o.d; DrawColumns draws
			/// that card over its score stack.
			/// </summary>
			public int queenTaker;
			private int phase = 1;
			public bool pending = true;
			
			public BoardState(int rankCount, int seatCount)
			{
				ranks = (short)rankCount;
				if (ranks != 9)
				{
					threshold = 49;
				}
				piles = new D.L[seatCount];
				for (int index = 0; index < seatCount; index++)
				{
					piles[index] = new D.L();
				}
			}
			/// <summary>
			/// Updates round knowledge for one played card, with card.P read as the 1-based suit
			/// and shifted to index the arrays, so a value outside 1 to 4 indexes out of range.
			/// queenPlayed latches when the suit-1 card of rank ranks − 2 is recorded.
			/// </summary>
			public void RecordCard(D.M card)
			{
				int suit = card.P;
				if (!heartsBroken)
				{
					heartsBroken = suit == 4;
				}
				suit--;
				if (!queenPlayed)
				{
					queenPlayed = suit == 0 && card.O == ranks - 2;
				}
				suitCounts[suit] = suitCounts[suit] + 1;
				suitFlags[suit][card.O - 1] = false;
			}
			/// <summary>
			/// Starts a round: the old tracker is disposed before being replaced, every rank of
			/// every suit is marked unplayed, deck is handed to the new tracker through X, and a
			/// fresh Solver clears pointsSplit and soleScorer.
			/// </summary>
			public void Reset(ref D.L deck)
			{
				if (!(moveTracker is null))
				{
					moveTracker.Dispose();
				}
				heartsBroken = false;
				moveTracker = new D.O();
				queenPlayed = false;
				for (int suit = 0; suit < 4; suit++)
				{
					suitCounts[suit] = 0;
					ArrayList flags = new ArrayList();
					for (int rank = 0; rank < ranks; rank++)
					{
						flags.Add(true);
					}
					suitFlags[suit] = flags;
				}
				moveTracker.X(ref deck);
				solver = new Solver();
			}
			/// <summary>
			/// Scores each card of hand, in hand order, as the number of still-unplayed ranks below
			/// it minus those above it, counting neither recorded cards nor the hand's own. A suit
			/// whose held and recorded cards cover all ranks gives null for each of its cards.
			/// Example: 13 ranks, nothing recorded, holding only rank 5 of a suit gives 4 − 8 = −4.
			/// </summary>
			public ArrayList ComputeCandidates(D.L hand)
			{
				ArrayList result = new ArrayList();
				int position = 0;
				// Each pass consumes count cards from position as one suit group, so cards of one
				// suit must sit together in hand.
				while (position < hand.Count)
				{
					int suit = hand[position].P;
					// suit-- hands the 1-based suit to Q and leaves the 0-based index for the
					// arrays.
					int count = hand.Q(suit--);
					ArrayList flags = suitFlags[suit];
					int seen = count + suitCounts[suit];
					if (seen == ranks)
					{
						while (count-- > 0)
						{
							result.Add(null);
							position++;
						}
					}
					else
					{
						// Cloned so marking the hand's own ranks unavailable leaves suitFlags
						// untouched.
						flags = (ArrayList)flags.Clone();
						ArrayList held = new ArrayList();
						while (count-- > 0)
						{
							int rank = hand[position++].O;
							held.Add(rank);
							flags[rank - 1] = false;
						}
						foreach (object value in held)
						{
							int lower = 0;
							int higher = 0;
							// Flag index k stands for rank k+1, so starting at value counts ranks
							// above the card and stopping before value − 1 counts ranks below it.
							for (int index = (int)value; index < ranks; index++)
							{
								if ((bool)flags[index])
								{
									higher++;
								}
							}
							for (int index = 0; index < (int)value - 1; index++)
							{
								if ((bool)flags[index])
								{
									lower++;
								}
							}
							result.Add(lower - higher);
						}
					}
				}
				return result;
			}
			/// <summary>
			/// Each read moves the rotation one step; with n seats, steps that are multiples of n
			/// are rounds without passing, so four seats go pass, pass, pass, no pass. Reading it
			/// also clears done.
			/// </summary>
			public bool AdvanceStep
			{
				get
				{
					advanced = ++stepCount % piles.Length != 0;
					done = false;
					return advanced;
				}
			}
			/// <summary>
			/// Acts only before the first AdvanceStep, while stepCount is still 0.
			/// </summary>
			public void PlacePiles(D.L trick)
			{
				if (stepCount == 0)
				{
					int index = 0;
					foreach (D.L pile in piles)
					{
						pile.E(trick.B(index++), piles.Length, 0f, 0f);
					}
				}
			}
			public void PaintPiles(PaintEventArgs args)
			{
				foreach (D.L pile in piles)
				{
					pile.A(args);
				}
			}
			/// <summary>
			/// Returns the first seat whose pile is empty; when every pile holds cards it returns 0
			/// and clears advanced, which ends setting aside in ResolveTurn.
			/// </summary>
			public int FirstEmptyPile
			{
				get
				{
					int index = 0;
					foreach (D.L pile in piles)
					{
						if (pile.Count == 0)
						{
							break;
						}
						index++;
					}
					if (index == piles.Length)
					{
						index = 0;
						advanced = false;
					}
					return index;
				}
			}
			/// <summary>
			/// Seat receiving column's pass at the current step: step 1 goes to column + 1, step 2
			/// to column − 1, otherwise two seats away, each wrapping. With four seats, seat 3
			/// passes to 0, 2 and 1 on steps 1, 2 and 3.
			/// </summary>
			public int Receiver(int column)
			{
				int result;
				switch (stepCount % piles.Length)
				{
				case 1:
					result = column + 1 == piles.Length ? 0 : column + 1;
					break;
				case 2:
					result = column - 1 < 0 ? piles.Length - 1 : column - 1;
					break;
				default:
					result = column - 2 < 0 ? column + 2 : column - 2;
					break;
				}
				return result;
			}
			/// <summary>
			/// Reports whether any pile holds cards and leaves index at the first such seat; when
			/// all are empty index ends at the seat count.
			/// </summary>
			public bool FindFirstNonEmpty(out int index)
			{
				index = 0;
				foreach (D.L pile in piles)
				{
					if (pile.Count != 0)
					{
						return true;
					}
					index++;
				}
				return false;
			}
			public void RemoveCard(int suit, int rank, int source, int target)
			{
				if (target != 0)
				{
					for (int column = 0; column < piles.Length; column++)
					{
						moveTracker.K(target, column, suit).Remove(rank);
					}
					AddCard(suit, rank, target, target);
				}
				if (source != 0)
				{
					moveTracker.K(source, source, suit).Remove(rank);
					AddCard(suit, rank, source, target);
				}
			}
			public void ApplyRandomMove(ref D.L cards, RandomRoll roll, int source, int target, int chance)
			{
				for (int position = 0; position < cards.Count; position++)
				{
					D.M card = cards[position];
					int rank = card.O;
					int suit = card.P;
					bool hit = roll(100) <= chance;
					for (int column = 0; column < piles.Length; column++)
					{
						if (column != source)
						{
							if (column != target)
							{
								if (hit)
								{
									moveTracker.K(source, column, suit).Remove(rank);
								}
							}
							else
							{
								if (hit)
								{
									for (int other = 0; other < piles.Length; other++)
									{
										moveTracker.K(source, other, suit).Remove(rank);
									}
								}
								for (int other = 1; other < piles.Length; other++)
								{
									if (moveTracker.K(other, target, suit).IndexOf(rank) == -1)
									{
										AddCard(suit, rank, other, target);
									}
								}
							}
						}
					}
				}
			}
			private void AddCard(int suit, int rank, int row, int column)
			{
				ArrayList list = moveTracker.K(row, column, suit);
				list.Add(rank);
				list.Sort();
			}
			public bool IsNoPassRound
			{
				get
				{
					return stepCount % piles.Length == 0;
				}
			}

			/// <summary>
			/// Returns the current phase and moves on: four seats cycle 1, 3, 2, 0 and three seats
			/// 1, 2, 0. These equal Receiver(0) on steps 1, 2 and 3, the seat receiving seat 0's
			/// pass, with 0 for no pass; ResolveTurn appends that seat's E to W(7). Reading it
			/// clears pending.
			/// </summary>
			public int NextPhase
			{
				get
				{
					int result = phase;
					switch (result)
					{
					case 0:
						phase = 1;
						break;
					case 1:
						if (piles.Length == 3)
						{
							phase++;
						}
						else
						{
							phase = 3;
						}
						break;
					case 2:
						phase = 0;
						break;
					default:
						phase = 2;
						break;
					}
					pending = false;
					return result;
				}
			}
			/// <summary>
			/// False when phase is 0; it then clears pending and consumes that phase, so no pass
			/// message is built and the next round starts at 1.
			/// </summary>
			public bool CanContinue
			{
				get
				{
					bool result;
					if (!(result = (phase != 0)))
					{
						pending = false;
						_ = NextPhase;
					}
					return result;
				}
			}
		}

		private BoardState State
		{
			get
			{
				return (BoardState)v;
			}
		}

		/// <summary>
		/// Places the hands and d at fixed pixel positions; seat 2 is placed only with four seats,
		/// where d's x grows by offset / spacing instead of the full offset. g then advances one
		/// seat, wrapping to 0.
		/// </summary>
		protected override void PlaceCards()
		{
			int spacing = 2;
			int offset = (int)A(spacing, 5);
			int middle = (Height - k.Height >> 1) - global::D.J.b;
			i[0].E(new Point(spacing, Height - global::D.J.b - spacing), 1, (int)A(spacing, o.a / n.Length), 0f);
			i[1].E(new Point(spacing, middle), spacing, spacing, 0f);
			i[n.Length - 1].E(new Point(496 - global::D.J.a - spacing, middle), spacing, -spacing, 0f);
			if (HasFourPlayers)
			{
				i[2].E(new Point(248, spacing), spacing, spacing, 0f);
				spacing += offset / spacing;
			}
			else
			{
				spacing += offset;
			}
			d.E(new Point(spacing, middle + Height - global::D.J.b - spacing >> 1), 1, offset, 0f);
			State.PlacePiles(d);
			if (++g == n.Length)
			{
				g = 0;
			}
			base.PlaceCards();
			A_(Point.Empty);
		}

		/// <summary>
		/// Adds the points in d to p[g]: o.b when d holds the suit-1 card of rank o.d, which also
		/// makes g the queenTaker, plus d.Q(SuitCount). The first scorer becomes soleScorer; a
		/// different later scorer sets pointsSplit and resets soleScorer to −1, after which neither
		/// changes until Reset.
		/// </summary>
		protected override void ProcessSelection()
		{
			int points = 0;
			if (d.O(1, o.d))
			{
				points += o.b;
				State.queenTaker = g;
			}
			points += d.Q(SuitCount);
			if (points != 0)
			{
				p[g] += points;
				// Points taken by any seat other than 0 clear done.
				if (g != 0)
				{
					State.done = false;
				}
				if (!State.solver.pointsSplit)
				{
					if (State.solver.soleScorer == -1)
					{
						State.solver.soleScorer = g;
					}
					else if (State.solver.soleScorer != g)
					{
						State.solver.pointsSplit = true;
						State.solver.soleScorer = -1;
					}
				}
			}
			base.ProcessSelection();
			A_(O_);
		}

		protected override void AdvanceTurn()
		{
			TrackPlayedCard();
			g++;
		}

		/// <summary>
		/// Decides whether seat 0 may play card, setting message w when not. While e is empty, the
		/// lead must be the card with P 2 and O 1, and a follower may not play P 4 or the suit-1
		/// card of rank o.d, except with four seats when the hand's P 4 count equals o.b, or equals
		/// o.c and the card is that one. Later leads of P 4 need heartsBroken or a hand of only that
		/// suit. Otherwise an off-suit card is refused while i[0] holds the lead suit.
		/// </summary>
		protected override bool CanDropOn(D.M card)
		{
			int hearts = i[0].Q(SuitCount);
			bool isHeart = card.P == SuitCount;
			if (e.Count == 0)
			{
				if (d.Count != 0)
				{
					if (HasFourPlayers && (hearts == o.b || (hearts == o.c && card.P == 1 && card.O == o.d)))
					{
						return true;
					}
					if (isHeart)
					{
						w = W(3);
						return false;
					}
					if (card.P == 1 && card.O == o.d)
					{
						w = W(4);
						return false;
					}
				}
				else
				{
					if (card.P == 2 && card.O == 1)
					{
						return true;
					}
					short firstPart = 1;
					short secondPart = (short)(firstPart + 1);
					// The text between W(1) and W(2) is 6 when o.a is not 52 and 2 when it is.
					w = W(firstPart) + (o.a != 52 ? (3 * secondPart).ToString() : secondPart.ToString()) + W(secondPart);
					return false;
				}
			}
			else if (d.Count == 0)
			{
				if (!State.heartsBroken && hearts != i[0].Count && isHeart)
				{
					w = W(5);
					return false;
				}
				// Playing P 4 sets heartsBroken at once, so later leads of that suit are allowed.
				if (isHeart)
				{
					State.heartsBroken = true;
				}
				return true;
			}
			int leadSuit = d[0].P;
			if (card.P != leadSuit && i[0].O(leadSuit, true))
			{
				E(leadSuit);
				return false;
			}
			if (isHeart)
			{
				State.heartsBroken = true;
			}
			return true;
		}

		/// <summary>
		/// Deals one card from the end of m to seat g and rotates g; the seat receiving the card
		/// with O 1 and P 2 becomes firstLeader. With m empty it sets pending, so ResolveTurn
		/// builds the pass message, and defers to the base.
		/// </summary>
		protected override void DealNext()
		{
			int count = m.Count;
			if (count-- == 0)
			{
				State.pending = true;
				base.DealNext();
				return;
			}
			A(false);
			D.M card = m[count];
			if (card.O == 1 && card.P == 2)
			{
				State.firstLeader = g;
			}
			i[g].A(ref m, count, g != 0);
			if (++g == n.Length)
			{
				g = 0;
			}
		}

		/// <summary>
		/// result is true when the seat holds at least two of the ranks o.b, o.c and o.d in suit.
		/// </summary>
		public void TestRunAt(out bool result, int suit, int column)
		{
			bool hasHighest = i[column].O(suit, o.b);
			bool hasSecond = i[column].O(suit, o.c);
			result = (i[column].O(suit, o.d) && (hasHighest || hasSecond) || (hasHighest && hasSecond));
		}

		/// <summary>
		/// Each count starts at 0 and goes by reference to W, whose return becomes the total; the
		/// two flags come from TestRunAt.
		/// </summary>
		public void ComputeMetrics(out int spadeCount, out int heartCount, out int spadeTotal, out int heartTotal, out bool spadesHigh, int column, out bool heartsHigh)
		{
			spadeCount = 0;
			heartCount = 0;
			spadeTotal = i[column].W(1, ref spadeCount);
			heartTotal = i[column].W(SuitCount, ref heartCount);
			TestRunAt(out spadesHigh, 1, column);
			TestRunAt(out heartsHigh, SuitCount, column);
		}

		/// <summary>
		/// Chooses a follower's card for computer seat g; canDump is false only while g is the sole
		/// scorer of the round. Without the lead suit it discards the suit-1 card of rank o.d when
		/// allowed, otherwise the card with the largest ComputeCandidates score, falling back to
		/// hand[0]. With the lead suit, playLow holds when seat 0 is the sole scorer and p[0]
		/// exceeds o.b * 3 / 2, or when g may not dump.
		/// </summary>
		protected override void AutoMove()
		{
			D.L hand = i[g];
			int leadSuit = d[0].P;
			D.M card = null;
			bool firstTrick = e.Count == 0;
			bool canDump = State.solver.pointsSplit || State.solver.soleScorer != g;
			if (hand.Q(leadSuit) == 0)
			{
				if (hand.O(1, o.d) && canDump && !firstTrick)
				{
					card = hand.X(1, o.d);
				}
				else
				{
					int hearts = hand.Q(SuitCount);
					int count = hand.Count;
					if (hearts != count)
					{
						ArrayList candidates = State.ComputeCandidates(hand);
						// On the first trick the last hearts entries are left out, which relies on
						// that suit sitting at the end; 10 cards with 3 of P 4 search indices 0 to
						// 6.
						int limit = (firstTrick ? (count - hearts) : count);
						Solver.CardComparison callback = Solver.IsGreaterThan;
						if (Solver.HasNonNull(candidates, limit))
						{
							card = hand[Solver.FindExtreme(candidates, limit, callback, callback, 0)];
						}
					}
					if (card is null)
					{
						card = hand[0];
					}
					// Mirrors the CanDropOn first-trick rule: the suit-1 card of rank o.d is
					// swapped for hand.X(3) when hand.O(3, false) holds, or for hand[1] when more
					// than one suit-1 card is held.
					if (firstTrick && card.P == 1 && card.O == o.d)
					{
						if (hand.O(3, false))
						{
							card = hand.X(3);
						}
						else if (hand.Q(1) > 1)
						{
							card = hand[1];
						}
					}
				}
			}
			else
			{
				int rank = d.X(leadSuit).O;
				bool playLow = State.solver.soleScorer == 0 && p[0] > o.b * 3 / 2 || !canDump;
				// When the S call returns true it has updated rank, and hand.X(leadSuit, rank) is
				// played; otherwise M_ picks from the lead suit.
				if (playLow && State.moveTracker.S(g, 0, d.Count, leadSuit, ref rank, playLow) || !playLow && State.moveTracker.S(g, leadSuit, d.Count, ref rank))
				{
					card = hand.X(leadSuit, rank);
				}
				else
				{
					card = M_(ref hand, leadSuit, playLow);
					// rank is reused as a hand index: the neighbour above (playLow, the lowest was
					// picked) or below that suit-1 card is played instead.
					if (card.P == 1 && card.O == o.d && hand.Q(1) > 1)
					{
						rank = hand.IndexOf(card);
						if (playLow)
						{
							rank++;
						}
						else
						{
							rank--;
						}
						card = hand[rank];
					}
				}
			}
			// TrackPlayedCard reads the last entry of d, so it runs after C.
			C(card, ref hand);
			TrackPlayedCard();
		}

		/// <summary>
		/// Draws n[player].D for each seat with non-zero p, the score stacks through E, then the
		/// suit-1 card of rank o.d over the queenTaker stack. p[queenTaker] is lowered by o.c for
		/// the drawing and restored at the end; the empty catch lets the restore still run after a
		/// drawing error.
		/// </summary>
		public override void DrawColumns(Graphics graphics)
		{
			int rows = o.b + 1;
			int left = 10;
			if (!HasFourPlayers)
			{
				left = 15;
			}
			p[State.queenTaker] -= o.c;
			// Row gap: the height below D.J.n, less 20, rows card heights and the label height,
			// spread over rows − 1 gaps, plus one card height.
			int step = (Height - global::D.J.n.Bottom - 20 - rows * global::D.J.b - H.P.g.Height) / (rows - 1) + global::D.J.b;
			int spacing = (int)A(left, n.Length);
			try
			{
				Rectangle bounds = new Rectangle(0, 0, global::D.J.a, H.P.g.Height);
				Point[] origins = new Point[n.Length];
				Point[] offsets = new Point[n.Length];
				using (B.D renderer = new B.D(graphics))
				{
					for (int player = 0; player < n.Length; player++)
					{
						bounds.Location = new Point(left + player * spacing, Height - 2 - bounds.Height);
						if (p[player] != 0)
						{
							renderer.A(n[player].D, global::D.M.B(global::D.M.A.Name), H.P.g, bounds);
						}
						origins[player] = new Point(left + player * spacing, Height - 4 - bounds.Height - global::D.J.b);
						offsets[player] = new Point(0, -step);
					}
				}
				E(p, origins, offsets, graphics);
				using (Bitmap bitmap = new D.M(1, o.d).q)
				{
					bounds = new Rectangle(origins[State.queenTaker], new Size(global::D.J.a, global::D.J.b));
					// Raised one step for each unit of the lowered p[queenTaker] beyond one.
					bounds.Offset(0, -step * (p[State.queenTaker] - 1));
					graphics.DrawImage(bitmap, bounds, 0, 0, global::D.J.a, global::D.J.b, GraphicsUnit.Pixel, global::D.M.c.d);
				}
			}
			catch
			{
			}
			p[State.queenTaker] += o.c;
		}

		public GameBoard(D.G[] players, int index, Module module) : base(players, index, module)
		{
		}

		/// <summary>
		/// Paints the table inside D.J.n: a heading per seat in equal columns after a 25-pixel
		/// margin, lines between columns, a rule under the headings, then DrawScores.
		/// </summary>
		public override void DrawBoard(Graphics graphics)
		{
			base.DrawBoard(null);
			using (SolidBrush brush = new SolidBrush(global::D.M.B(global::D.M.A.Board)))
			{
				graphics.FillRectangle(brush, global::D.J.n);
			}
			int x = 25;
			int top = global::D.J.n.Y + 2;
			int bottom = global::D.J.n.Bottom - 40;
			Rectangle cell = global::D.J.n;
			int columnWidth = (cell.Width - x) / n.Length;
			cell.Size = new Size(columnWidth, global::D.R.i.Height + 2);
			using (B.D renderer = new B.D(graphics))
			using (Pen pen = new Pen(global::D.M.B(global::D.M.A.Grid)))
			{
				for (int player = 0; player < n.Length; player++)
				{
					if (player != 0)
					{
						graphics.DrawLine(pen, x, top, x, bottom);
					}
					cell.Location = new Point(x, top);
					renderer.A(n[player].E, global::D.M.B(global::D.M.A.Heading), global::D.R.i, cell);
					x += columnWidth;
				}
				top += cell.Height + 2;
				graphics.DrawLine(pen, 8, top, 480, top);
				cell.Height = global::D.R.i.Height;
				DrawScores(ref top, columnWidth, renderer, ref cell);
			}
		}

		/// <summary>
		/// Writes at most the last 15 rows of l. In the last row the lowest totals use Heading; any
		/// other total of 100 or more uses Alert, ends the game and notes whether seat 0 is among
		/// them, and lastRow becomes whether seat 0's value in that row differs from lowest. H.J.R
		/// then draws at (10, 338) when seat 0 lost or lastRow is false, else at (10, −50).
		/// </summary>
		private void DrawScores(ref int top, int columnWidth, B.D renderer, ref Rectangle cell)
		{
			int x = 0;
			bool gameOver = false;
			int humanLost = 0;
			int lowest = 0;
			bool lastRow = false;
			int visibleRows = 15;
			int row = 0;
			if (l[0].Count > visibleRows)
			{
				row = l[0].Count - visibleRows;
			}
			while (row < l[0].Count)
			{
				x = 25;
				lastRow = (row == l[0].Count - 1);
				if (lastRow)
				{
					lowest = (int)l[0][row];
					for (int player = 0; player < n.Length; player++)
					{
						int score = (int)l[player][row];
						if (lowest > score)
						{
							lowest = score;
						}
					}
				}
				for (int player = 0; player < n.Length; player++)
				{
					cell.Location = new Point(x, top);
					int score = (int)l[player][row];
					Color color = global::D.M.B(global::D.M.A.Grid);
					if (lastRow && score == lowest)
					{
						color = global::D.M.B(global::D.M.A.Heading);
					}
					else if (score >= 100)
					{
						color = global::D.M.B(global::D.M.A.Alert);
						gameOver = true;
						if (player == 0)
						{
							humanLost = 1;
						}
						lastRow = ((int)l[0][row] != lowest);
					}
					renderer.A(score.ToString(), color, global::D.R.i, cell);
					x += columnWidth;
				}
				top += cell.Height;
				row++;
			}
			if (gameOver)
			{
				cell.Size = new Size(446, global::D.R.i.Height + 2);
				cell.Location = ((humanLost != 0 || !lastRow) ? new Point(10, 338) : new Point(10, -50));
				H.J.R(renderer, humanLost, cell);
			}
		}

		/// <summary>
		/// Acts only once seat 0's hand is empty: l absorbs the round through AddRound,
		/// shortDeck being true whenever o.a is not 52, before deferring to the base; otherwise
		/// returns false.
		/// </summary>
		protected override bool TryDealStock()
		{
			if (i[0].Count == 0)
			{
				Solver.AddRound(p, ref l, o.a != 52);
				A_(Point.Empty);
				return base.TryDealStock();
			}
			return false;
		}

		/// <summary>
		/// BoardState gets o.b as its rank count and one pile per entry of n.
		/// </summary>
		protected override void Initialize()
		{
			v = new BoardState(o.b, n.Length);
			base.Initialize();
			m.E(new Point(2, 2), o.b, 2f, 1f);
		}

		protected override void OnPaint(PaintEventArgs args)
		{
			base.OnPaint(args);
			u(args);
			State.PaintPiles(args);
		}

		/// <summary>
		/// Once parented: with three seats and o.a of 52 one entry, m.P(3), leaves m; j gets two
		/// side positions and, with four seats, a top position inserted at index 1.
		/// </summary>
		protected override void OnParentChanged(EventArgs args)
		{
			base.OnParentChanged(args);
			if (Parent != null)
			{
				if (!HasFourPlayers && o.a == 52)
				{
					m.Remove(m.P(3));
				}
				k.Location = new Point(0, Height - global::D.J.b - 2 - k.Height);
				v.a = new Point(463, 336);
				j.Add(new Point(2, (Height - k.Height >> 1) + 2));
				j.Add(new Point(496 - global::D.J.a - 2, ((Point)j[0]).Y));
				if (HasFourPlayers)
				{
					j.Insert(1, new Point(248, 4 + global::D.J.b));
				}
				global::D.J.n = new Rectangle(6, 6, 484, 358);
			}
		}

		/// <summary>
		/// While some pile holds cards, computer seats still lacking a pile set theirs aside first;
		/// once all hold cards, PassCards handles the first non-empty pile toward Receiver per
		/// call, and after the last seat BeginPlay starts. With every pile empty a new round
		/// begins: Reset, then AdvanceStep either lets seat 0 choose through MoveCard or goes
		/// straight to BeginPlay.
		/// </summary>
		protected override void ResolveTurn()
		{
			int column;
			if (State.FindFirstNonEmpty(out column))
			{
				// Read before advanced is tested because reading it can clear advanced.
				int empty = State.FirstEmptyPile;
				if (State.advanced && empty != 0)
				{
					SetAsidePass(empty);
				}
				else
				{
					PassCards(column, State.Receiver(column));
					if (column == i.Length - 1)
					{
						BeginPlay();
						return;
					}
				}
				global::D.F.Y.B();
			}
			else
			{
				State.Reset(ref d);
				if (State.AdvanceStep)
				{
					i[0].S(new H.R(MoveCard));
					t = global::D.F.Q.AwaitingPass;
				}
				else
				{
					BeginPlay();
				}
			}
			if (State.pending && State.CanContinue)
			{
				w = W(7) + n[State.NextPhase].E;
			}
		}

		/// <summary>
		/// Handles seat 0 choosing a pass card. The card with P 2 and O 1 is refused with W(6). The
		/// first two picks are set aside and the state returns to AwaitingPass; the third is set
		/// aside between i[0].K() and i[0].A(), and the state becomes Playing.
		/// </summary>
		protected void MoveCard(D.M card, D.P source)
		{
			t = global::D.F.Q.Busy;
			if (card.P == 2 && card.O == 1)
			{
				w = W(6);
				t = global::D.F.Q.AwaitingPass;
				return;
			}
			if (State.piles[0].Count < 2)
			{
				D.L hand = card.C;
				card.a -= hand.b;
				SetAside(card, 0);
				t = global::D.F.Q.AwaitingPass;
				return;
			}
			i[0].K();
			SetAside(card, 0);
			i[0].A();
			t = global::D.F.Q.Playing;
			global::D.F.Y.B();
		}

		/// <summary>
		/// Moves card from seat column's hand into that seat's pile by its index in the hand.
		/// </summary>
		private void SetAside(D.M card, int column)
		{
			State.piles[column].A(ref i[column], i[column].IndexOf(card), false);
		}

		/// <summary>
		/// False once any seat's latest total is 100 or more; true while no rows exist.
		/// </summary>
		protected override bool IsWon
		{
			get
			{
				int last = l[0].Count;
				if (last-- > 0)
				{
					foreach (ArrayList history in l)
					{
						if ((int)history[last] >= 100)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		protected override void LayoutButtons()
		{
			i[0].E(new Point(248, Height - global::D.J.b - 2), 1, 0f, 0f);
			int middle = (Height - k.Height >> 1) - global::D.J.b;
			i[1].E(new Point(2, middle), 1, 0f, 0f);
			i[n.Length - 1].E(new Point(496 - global::D.J.a - 2, middle), 1, 0f, 0f);
			if (HasFourPlayers)
			{
				i[2].E(new Point(248, 2), 1, 0f, 0f);
			}
			base.LayoutButtons();
		}

		/// <summary>
		/// In a round without passing moveTracker.W(ref i, ref n) runs first. Play begins at
		/// firstLeader; when that is a computer seat, its i[g].P(2) goes to C and g moves on, so
		/// base.ResolveTurn continues from the next seat.
		/// </summary>
		private void BeginPlay()
		{
			if (State.IsNoPassRound)
			{
				State.moveTracker.W(ref i, ref n);
			}
			g = State.firstLeader;
			if (g != 0)
			{
				C(i[g].P(2), ref i[g]);
				if (++g == n.Length)
				{
					g = 0;
				}
			}
			base.ResolveTurn();
			if (g != 0)
			{
				global::D.F.Y.B();
			}
		}

		/// <summary>
		/// Nulled after disposal so Reset, which checks for null, does not dispose it twice.
		/// </summary>
		protected override void DisposeBoard()
		{
			base.DisposeBoard();
			if (!(State.moveTracker is null))
			{
				State.moveTracker.Dispose();
				State.moveTracker = null;
			}
		}

		/// <summary>
		/// Only while queenPlayed is false and points are split does it try M_ for the suit-1
		/// card of rank o.d; success is recorded by TrackPlayedCard.
		/// </summary>
		protected override void TryAutoComplete()
		{
			if (!State.queenPlayed && State.solver.pointsSplit && M_(1, o.d, false, ref State.moveTracker))
			{
				TrackPlayedCard();
			}
		}

		/// <summary>
		/// Chooses the lead for computer seat g. P 4 cards, assumed last, are left out unless
		/// heartsBroken or the hand holds nothing else. It takes the lowest ComputeCandidates score,
		/// except that while g is the sole scorer a positive score is preferred, highest first.
		/// With points split, queenPlayed false and the top suit-1 card at least o.d, the search
		/// starts after the suit-1 cards when a later card has a score.
		/// </summary>
		protected override void SelectColumn(bool selected)
		{
			D.L hand = i[g];
			int limit = hand.Count;
			int hearts = hand.Q(SuitCount);
			if (limit != hearts && !State.heartsBroken)
			{
				limit -= hearts;
			}
			int choice = 0;
			ArrayList candidates = State.ComputeCandidates(hand);
			if (Solver.HasNonNull(candidates, limit))
			{
				int start = 0;
				D.M topSpade = hand.X(1);
				if (!State.queenPlayed && State.solver.pointsSplit && !(topSpade is null) && topSpade.O >= o.d)
				{
					// Assumes the suit-1 cards come first in hand.
					start = hand.Q(1);
					bool found = false;
					for (int index = start; index < limit; index++)
					{
						if (candidates[index] != null)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						start = 0;
					}
				}
				Solver.CardComparison callback = Solver.IsLessThan;
				choice = Solver.FindExtreme(candidates, limit, callback, (!State.solver.pointsSplit && State.solver.soleScorer == g) ? Solver.IsGreaterThan : callback, start);
			}
			C(hand[choice], ref hand);
			TrackPlayedCard();
		}

		/// <summary>
		/// Joins two byte arrays: the middle half of first, starting a quarter in, then the first
		/// half of second. Example: 8 and 6 bytes give first[2..5] followed by second[0..2].
		/// </summary>
		protected override object Combine(object first, object second)
		{
			MemoryStream memoryStream = new MemoryStream();
			int length = ((byte[])first).Length >> 1;
			memoryStream.Write((byte[])first, length >> 1, length);
			length = ((byte[])second).Length >> 1;
			memoryStream.Write((byte[])second, 0, length);
			return memoryStream.ToArray();
		}

		/// <summary>
		/// Adds indices of all but the last card of a suit group beginning at start, highest first;
		/// count 4 and start 5 add 7, 6, 5, and a group of one adds nothing.
		/// </summary>
		private void AddLowIndices(ref ArrayList picks, int count, int start)
		{
			if (count > 1)
			{
				for (int offset = count - 2; offset >= 0; offset--)
				{
					picks.Add(start + offset);
				}
			}
		}

		/// <summary>
		/// Chooses three hand indices for seat column to pass. When done is set, or the seat has
		/// runs in suits 1 and 4 with both totals above threshold, it may take up to three top
		/// suit-1 cards (unless done), then all but the last card of suits 2 and 3, filling from
		/// the end of the hand past the P 2/O 1 card and trimming to three. Otherwise it may take
		/// the suit-1 card of rank o.d, then repeatedly picks by highest suit average.
		/// </summary>
		private ArrayList PickCardsToPass(int column)
		{
			ArrayList picks = new ArrayList();
			D.L hand = i[column];
			int clubCount = 0;
			int diamondCount = 0;
			int clubTotal = hand.W(2, ref clubCount);
			int diamondTotal = hand.W(3, ref diamondCount);
			g = i.Length - 1;
			int spadeCount;
			int heartCount;
			int spadeTotal;
			int heartTotal;
			bool spadesHigh;
			bool heartsHigh;
			ComputeMetrics(out spadeCount, out heartCount, out spadeTotal, out heartTotal, out spadesHigh, column, out heartsHigh);
			if (State.done || (spadesHigh && heartsHigh && spadeTotal > State.threshold && heartTotal > State.threshold))
			{
				if (!State.done)
				{
					// spadeCount − 1, − 2 and − 3 are the last positions of the suit-1 group,
					// which sits first in hand.
					if (spadeCount > 3 && hand.O(1, o.c))
					{
						picks.Add(spadeCount - 1);
					}
					if (spadeCount > 4)
					{
						picks.Add(spadeCount - 2);
					}
					if (spadeCount > 5)
					{
						picks.Add(spadeCount - 3);
					}
				}
				AddLowIndices(ref picks, clubCount, spadeCount);
				AddLowIndices(ref picks, diamondCount, spadeCount + clubCount);
				int index = hand.Count;
				while (picks.Count < MaxSelection)
				{
					if (!picks.Contains(index -= 1) && (hand[index].O != 1 || hand[index].P != 2))
					{
						picks.Add(index);
					}
				}
				if (picks.Count > MaxSelection)
				{
					picks.RemoveRange(MaxSelection, picks.Count - MaxSelection);
				}
			}
			else
			{
				if (spadesHigh && hand.O(1, o.d))
				{
					// The card leaves spadeTotal and spadeCount so PickHighestAverage does not
					// count it.
					picks.Add(hand.IndexOf(hand.X(1, o.d)));
					spadeTotal -= o.d;
					spadeCount--;
				}
				int[] counts = new int[]
				{
					spadeCount,
					clubCount,
					diamondCount,
					heartCount
				};
				int[] totals = new int[]
				{
					spadeTotal,
					clubTotal,
					diamondTotal,
					heartTotal
				};
				while (picks.Count < MaxSelection)
				{
					PickHighestAverage(ref picks, column, ref counts, ref totals);
				}
			}
			// Ascending order lets SetAsidePass remove from the end first.
			picks.Sort();
			return picks;
		}

		/// <summary>
		/// Records the last card in d. A P 4 card opening the trick before heartsBroken is set, which
		/// SelectColumn allows only when the hand holds nothing else, calls moveTracker.W(g, s) for
		/// suits 1 to 3; a card off the lead suit shows g void in that suit, so it calls
		/// moveTracker.W(g, d[0].P). RecordCard runs after these checks.
		/// </summary>
		private void TrackPlayedCard()
		{
			D.M card = d[d.Count - 1];
			if (d.Count == 1 && !State.heartsBroken && card.P == SuitCount)
			{
				int suit = 1;
				while (suit < SuitCount)
				{
					State.moveTracker.W(g, suit++);
				}
			}
			else if (d.Count > 1 && d[0].P != card.P)
			{
				State.moveTracker.W(g, d[0].P);
			}
			State.RecordCard(card);
		}

		/// <summary>
		/// Adds one pick from the suit with the highest integer average total / count, ties and an
		/// all-zero row going to the lowest suit. The index of hand.X(best + 1) steps down past indices
		/// already picked, and that card's rank leaves the suit's count and total so the next call
		/// re-averages. Example: totals 30 and 8 over counts 3 and 2 average 10 and 4, so suit 1 is
		/// chosen.
		/// </summary>
		private void PickHighestAverage(ref ArrayList picks, int column, ref int[] counts, ref int[] totals)
		{
			ArrayList averages = new ArrayList();
			for (int suit = 0; suit < SuitCount; suit++)
			{
				if (counts[suit] == 0)
				{
					averages.Add(0);
				}
				else
				{
					averages.Add(totals[suit] / counts[suit]);
				}
			}
			int best = 0;
			foreach (object average in averages)
			{
				if ((int)average > best)
				{
					best = (int)average;
				}
			}
			best = averages.IndexOf(best);
			int index = i[column].IndexOf(i[column].X(best + 1));
			while (picks.Contains(index))
			{
				index--;
			}
			picks.Add(index);
			counts[best]--;
			totals[best] -= i[column][index].O;
		}

		/// <summary>
		/// When column passes to seat 0 and B(100) is at most n[column].A, seat 0's hand is tested:
		/// done is set if it has a suit-4 run with more than i.Length − 1 such cards and a total
		/// above required, plus a suit-1 run or runs in both suits 2 and 3; required halves when
		/// o.a is 36. Picks are removed from the highest index down, so earlier indices stay valid.
		/// </summary>
		private void SetAsidePass(int column)
		{
			if (State.Receiver(column) == 0 && B(100) <= n[column].A)
			{
				int limit = i.Length - 1;
				int spadeCount;
				int heartCount;
				int spadeTotal;
				int heartTotal;
				bool spadesHigh;
				bool heartsHigh;
				ComputeMetrics(out spadeCount, out heartCount, out spadeTotal, out heartTotal, out spadesHigh, 0, out heartsHigh);
				bool clubsHigh;
				TestRunAt(out clubsHigh, 2, 0);
				bool diamondsHigh;
				TestRunAt(out diamondsHigh, 3, 0);
				int required = o.c + o.d + o.e - 2;
				if (o.a == 36)
				{
					required >>= 1;
				}
				State.done = ((spadesHigh || (clubsHigh && diamondsHigh)) && heartsHigh && heartCount > limit && heartTotal > required);
			}
			ArrayList picks = PickCardsToPass(column);
			int index = picks.Count;
			while (index-- > 0)
			{
				SetAside(i[column][(int)picks[index]], column);
			}
			i[column].A();
		}

		protected override int SuitCount
		{
			get
			{
				return 4;
			}
		}

		private bool HasFourPlayers
		{
			get
			{
				return n.Length == SuitCount;
			}
		}

		protected override int MaxSelection
		{
			get
			{
				return 3;
			}
		}

		private bool HoldsHighSpades
		{
			get
			{
				return (i[g].O(1, o.b) || e.O(1, o.b)) && (i[g].O(1, o.c) || e.O(1, o.c));
			}
		}

		protected override ArrayList ColumnTemplates
		{
			get
			{
				return new ArrayList
				{
					new ArrayList
					{
						36,
						52
					},
					new ArrayList
					{
						52
					}
				};
			}
		}
	}
}
