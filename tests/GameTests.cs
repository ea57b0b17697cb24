/*
 * xUnit tests that drive the board through a Table and then read its fields directly. They cover
 * the deal for each seat count and deck size, the pass directions with a round without passing,
 * and trick taking with its points. They also cover how a round folds into the score sheet,
 * whether computer seats play legally over whole games, and which of seat 0's clicks are refused.
 * Further tests check how computer followers choose with what the tracker knows, and the pile and
 * score-row helpers. Refused, Follow, Dump and Tracked set up one seat's position and report the
 * card played or the message left.
 */
using System.Collections;
using System.Drawing;
using System.Reflection;
using D;
using Solitaire;
using Xunit;

public class GameTests
{
	[Theory]
	[InlineData(4, 52, 13)]
	[InlineData(3, 52, 17)]
	[InlineData(3, 36, 12)]
	public void Start_DealsEveryHandSeatZeroFaceUp(int seats, int cards, int each)
	{
		Table table = new Table(seats, cards);
		I board = table.board;
		// After the deal the deck is empty: 52 cards give 13 to each of 4 seats, 17 to each of 3
		// with one card left out, and 36 over 3 seats give 12.
		Assert.Empty(board.m);
		for (int seat = 0; seat < seats; seat++)
		{
			Assert.Equal(each, board.i[seat].Count);
			foreach (D.M card in board.i[seat])
			{
				// Only seat 0's cards lie face up.
				Assert.Equal(seat != 0, card.down);
			}
		}
		// Three seats with 52 cards play without the lowest diamond.
		Assert.Equal(seats == 3 && cards == 52, table.Put(new D.L(), 3, 1) is null);
		Assert.Equal(F.Q.AwaitingPass, board.t);
		Assert.Equal("West", board.w);
	}

	[Fact]
	public void Start_RefusesAGameTheBoardDoesNotOffer()
	{
		// The arguments parse, so the expected 1 must come from Open returning null because the
		// board offers no 36-card deck for four seats.
		Assert.Equal(1, F.Main(new string[] { "4", "36" }));
	}

	[Fact]
	public void Pass_GoesLeftRightAcrossThenNoneAndKeepsHandsSorted()
	{
		Table table = new Table();
		I board = table.board;
		// Pass targets by round: seat s passes to (s+1)%4, then (s+3)%4, then (s+2)%4; for
		// example, seat 1 passes to seat 0 in round 1.
		int[] offsets = new int[] { 1, 3, 2 };
		for (int round = 0; round < 4; round++)
		{
			// The fourth round has no pass, so the board is already in trick play.
			if (round == 3)
			{
				Assert.Equal(I.Stage.Tricks, board.stage);
				break;
			}
			D.M two = board.i[0].X(2, 1);
			if (!(two is null))
			{
				// Clicking the two of clubs while choosing a pass is expected to leave it in seat
				// 0's hand.
				table.Click(two);
				Assert.True(board.i[0].Contains(two));
			}
			while (board.t == F.Q.AwaitingPass)
			{
				table.Act();
			}
			ArrayList[] piles = new ArrayList[4];
			while (board.stage == I.Stage.Pass)
			{
				for (int seat = 0; seat < 4; seat++)
				{
					// Each pile is copied the first time it holds three cards, before PassCards
					// empties it into the target hand.
					piles[seat] = piles[seat] ?? (table.State.piles[seat].Count == 3 ? new ArrayList(table.State.piles[seat]) : null);
				}
				table.Step();
			}
			for (int seat = 0; seat < 4; seat++)
			{
				int target = (seat + offsets[round]) % 4;
				foreach (D.M card in piles[seat])
				{
					// Only the two of clubs may already lie in the trick, led by its new holder.
					Assert.True(card.C == board.i[target] || card.C == board.d && table.State.firstLeader == target);
				}
				D.L hand = board.i[seat];
				for (int index = 1; index < hand.Count; index++)
				{
					// Suit*100+rank must rise strictly along the hand; for example, 2/13 gives 213
					// and 3/1 gives 301, so suit decides first and rank second.
					Assert.True(hand[index - 1].P * 100 + hand[index - 1].O < hand[index].P * 100 + hand[index].O);
				}
			}
			table.Run();
			while (board.stage != I.Stage.Over)
			{
				table.Act();
				table.Run();
			}
			// A click on the score sheet is expected to start the next round.
			board.Pick(Point.Empty);
			table.Run();
		}
	}

	[Fact]
	public void Pass_TheSeatPassedTheTwoOfClubsLeadsIt()
	{
		Table table = new Table();
		I board = table.board;
		while (board.t == F.Q.AwaitingPass)
		{
			table.Act();
		}
		// Stepping stops once seat 3's pile has cards set aside.
		while (table.State.piles[3].Count == 0)
		{
			table.Step();
		}
		// West's pile, going left to North, gets the two of clubs for one of its cards.
		D.L pile = table.State.piles[1];
		// The two of clubs moves from whichever hand holds it onto West's pile, and the pile's
		// first card goes back face down to that hand, so counts stay equal.
		foreach (D.L hand in board.i)
		{
			D.L from = hand;
			if (from.O(2, 1))
			{
				pile.A(ref from, from.IndexOf(from.X(2, 1)), false);
				from.A(ref pile, 0, true);
			}
		}
		table.Run();
		Assert.True(board.d[0].P == 2 && board.d[0].O == 1);
		// West passes left to North, seat 2, which must become firstLeader and lead the two.
		Assert.Equal(2, table.State.firstLeader);
	}

	[Fact]
	public void Play_EachTrickGoesToItsHighestCardOfTheLedSuitWithItsPoints()
	{
		Table table = new Table();
		I board = table.board;
		// Owner is refreshed while cards are still in hands, so a card in the trick still maps to
		// the seat that played it.
		Hashtable owner = new Hashtable();
		int tricks = 0;
		while (board.stage != I.Stage.Over)
		{
			for (int seat = 0; seat < 4; seat++)
			{
				foreach (D.M card in board.i[seat])
				{
					owner[card] = seat;
				}
			}
			// An empty e means this is the round's first trick, so its first card must be the two
			// of clubs.
			if (board.d.Count == 1 && board.e.Count == 0)
			{
				Assert.True(board.d[0].P == 2 && board.d[0].O == 1);
			}
			if (board.d.Count < 4)
			{
				if (!table.Step())
				{
					table.Act();
				}
				continue;
			}
			// Points: each heart scores 1 and the queen of spades (suit 1, rank 11) scores 13; for
			// example, two hearts and the queen add 15 to the taker.
			D.M best = board.d[0];
			int points = 0;
			foreach (D.M card in board.d)
			{
				best = card.P == best.P && card.O > best.O ? card : best;
				points += card.P == 4 ? 1 : card.P == 1 && card.O == 11 ? 13 : 0;
			}
			int taker = (int)owner[best];
			int before = board.p[taker];
			table.Step();
			// After a full trick, g must be the taker, whose round total grows by exactly the
			// trick's points.
			Assert.Equal(taker, board.g);
			Assert.Equal(before + points, board.p[taker]);
			tricks++;
		}
		Assert.Equal(13, tricks);
	}

	[Fact]
	public void Score_RoundFoldsIntoTheSheetAndAClickDealsTheNext()
	{
		Table table = new Table();
		I board = table.board;
		while (board.stage != I.Stage.Over)
		{
			table.Act();
			table.Run();
		}
		// A seat holding all 26 points shot the moon: its row gets 0 and every other seat's row
		// gets 26; otherwise each row equals that round's points.
		int shooter = System.Array.IndexOf(board.p, 26);
		int sum = 0;
		for (int seat = 0; seat < 4; seat++)
		{
			sum += board.p[seat];
			Assert.Single(board.l[seat]);
			Assert.Equal(shooter < 0 ? board.p[seat] : seat == shooter ? 0 : 26, (int)board.l[seat][0]);
		}
		Assert.Equal(26, sum);
		board.Pick(Point.Empty);
		table.Run();
		// The click clears p and deals 13 fresh cards to seat 0.
		Assert.Equal(new int[4], board.p);
		Assert.Equal(13, board.i[0].Count);
		Assert.Equal(F.Q.AwaitingPass, board.t);
	}

	[Theory]
	[InlineData(4, 52)]
	[InlineData(3, 52)]
	[InlineData(3, 36)]
	public void WholeGame_ComputerSeatsPlayLegallyAndNoRoundFollowsATotalOf100(int seats, int cards)
	{
		Table table = new Table(seats, cards);
		I board = table.board;
		// The queen's rank is the deck's d, b - 2: 11 with 13 ranks and 7 with the 9 ranks of 36
		// cards.
		int queen = board.o.d;
		while (true)
		{
			if (board.stage == I.Stage.Over)
			{
				// When any latest total reaches 100, the click must leave the board at Over with
				// the timer stopped; otherwise the game goes on.
				bool over = false;
				foreach (ArrayList history in board.l)
				{
					over |= (int)history[history.Count - 1] >= 100;
				}
				board.Pick(Point.Empty);
				if (over)
				{
					Assert.Equal(I.Stage.Over, board.stage);
					Assert.False(table.form.timer.Enabled);
					return;
				}
				continue;
			}
			// A stopped timer means seat 0 is to move, so Act plays for it.
			if (!table.form.timer.Enabled)
			{
				table.Act();
				continue;
			}
			// State before the step: the mover's hand, the trick size, whether hearts are broken,
			// and whether this is the first trick.
			ArrayList hand = new ArrayList(board.i[board.g]);
			int count = board.d.Count;
			bool broken = table.State.heartsBroken;
			bool first = board.e.Count == 0;
			bool tricks = board.stage == I.Stage.Tricks;
			table.Step();
			// Only a step in trick play that adds exactly one card to the trick is checked.
			if (!tricks || board.d.Count != count + 1)
			{
				continue;
			}
			D.M card = board.d[count];
			int led = board.d[0].P;
			bool follows = false;
			bool harmless = false;
			bool others = false;
			foreach (D.M held in hand)
			{
				// Follows, harmless and others record whether the hand held the led suit, any card
				// worth no points, and any card that is not a heart.
				follows |= held.P == led;
				harmless |= held.P != 4 && !(held.P == 1 && held.O == queen);
				others |= held.P != 4;
			}
			Assert.True(card.P == led || !follows, "follows suit");
			Assert.True(count > 0 || card.P != 4 || broken || !others, "leads hearts only once broken");
			Assert.True(!first || count == 0 || card.P != 4 && !(card.P == 1 && card.O == queen) || !harmless, "no points on the first trick");
		}
	}

	[Fact]
	public void CanDropOn_RefusesWhatTheRulesForbid()
	{
		// first lead: only the two of clubs
		Assert.Equal("2", Refused(new int[] { 2, 1, 2, 2 }, new int[0], true, false, 2, 2));
		Assert.Null(Refused(new int[] { 2, 1, 2, 2 }, new int[0], true, false, 2, 1));
		// first trick, void in clubs: no heart and no queen of spades
		Assert.Equal("", Refused(new int[] { 1, 11, 3, 2, 4, 1 }, new int[] { 2, 4 }, true, false, 4, 1));
		Assert.Equal("", Refused(new int[] { 1, 11, 3, 2, 4, 1 }, new int[] { 2, 4 }, true, false, 1, 11));
		Assert.Null(Refused(new int[] { 1, 11, 3, 2, 4, 1 }, new int[] { 2, 4 }, true, false, 3, 2));
		// later leads: hearts once broken or when nothing else is held
		Assert.Equal("", Refused(new int[] { 3, 2, 4, 1 }, new int[0], false, false, 4, 1));
		Assert.Null(Refused(new int[] { 3, 2, 4, 1 }, new int[0], false, true, 4, 1));
		Assert.Null(Refused(new int[] { 4, 2, 4, 1 }, new int[0], false, false, 4, 1));
		// following: the led suit while it is held, the message naming it
		Assert.Equal("\u2663", Refused(new int[] { 2, 6, 3, 2 }, new int[] { 2, 4 }, false, false, 3, 2));
		Assert.Null(Refused(new int[] { 2, 6, 3, 2 }, new int[] { 2, 4 }, false, false, 2, 6));
	}

	/// <summary>
	/// Seat 0 clicks the card of suit and rank in the given position: null when it is played, else
	/// the message left in w.
	/// </summary>
	private static string Refused(int[] hand, int[] trick, bool firstTrick, bool broken, int suit, int rank)
	{
		Table table = new Table();
		table.Position(0, hand, trick, firstTrick);
		table.State.heartsBroken = broken;
		// Setting w to null first lets a refusal that writes no message show as "no message".
		table.board.w = null;
		D.M card = table.board.i[0].X(suit, rank);
		table.Click(card);
		// A card that reached the trick d counts as played.
		return card.C == table.board.d ? null : table.board.w ?? "no message";
	}

	[Fact]
	public void AutoMove_FollowerChoiceChangesWithTheTrackersKnowledge()
	{
		// Rank 9 is the ten, 10 the jack and 11 the queen; the queen is expected only once seats 2
		// and 3 are marked void in spades.
		Assert.Equal(10, Follow(false));
		Assert.Equal(11, Follow(true));
	}

	/// <summary>
	/// Seat 1 follows the ten of spades holding the jack and queen; with later seats known void in
	/// spades it can't be beaten, so it sheds the queen, else it plays the jack below the queen.
	/// </summary>
	private static int Follow(bool laterSeatsVoid)
	{
		Table table = Tracked(new int[] { 1, 10, 1, 11, 2, 5 }, new int[] { 1, 9 });
		if (laterSeatsVoid)
		{
			// This clears seats 2 and 3's spade lists for every observer.
			table.State.moveTracker.W(2, 1);
			table.State.moveTracker.W(3, 1);
		}
		table.Step();
		return table.board.d[1].O;
	}

	/// <summary>
	/// Seat 1, the round's only scorer, can't surely take the ace of spades, so it plays low: the
	/// king above its lowest spade, the queen.
	/// </summary>
	[Fact]
	public void AutoMove_OnlyScorerPlaysTheSpadeAboveItsLowestQueen()
	{
		Table table = Tracked(new int[] { 1, 11, 1, 12, 2, 5 }, new int[] { 1, 13 });
		table.State.solver.soleScorer = 1;
		table.Step();
		Assert.Equal(new int[] { 1, 12 }, new int[] { table.board.d[1].P, table.board.d[1].O });
	}

	[Fact]
	public void Combine_JoinsOnlyTheBytesItWrites()
	{
		// Combine is not public, so it is reached by reflection.
		MethodInfo combine = typeof(GameBoard).GetMethod("Combine", BindingFlags.NonPublic | BindingFlags.Instance);
		object joined = combine.Invoke(new Table().board, new object[] { new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 }, new byte[] { 8, 9, 10, 11, 12, 13 } });
		Assert.Equal(new byte[] { 2, 3, 4, 5, 8, 9, 10 }, joined);
	}

	[Fact]
	public void TryAutoComplete_DumpsTheQueenOnlyWhereItCannotTakeTheTrick()
	{
		// The cases: void in the led clubs, the queen is dumped; under a led king (rank 12) it is
		// safe; over a led jack (rank 10) it would take the trick, so the two goes; holding a
		// club, seat 1 must follow.
		Assert.Equal(new int[] { 1, 11 }, Dump(new int[] { 1, 11, 3, 2 }, new int[] { 2, 4 }));
		Assert.Equal(new int[] { 1, 11 }, Dump(new int[] { 1, 2, 1, 11 }, new int[] { 1, 12 }));
		Assert.Equal(new int[] { 1, 2 }, Dump(new int[] { 1, 2, 1, 11 }, new int[] { 1, 10 }));
		Assert.Equal(new int[] { 2, 6 }, Dump(new int[] { 1, 11, 2, 6 }, new int[] { 2, 4 }));
	}

	/// <summary>
	/// The card seat 1 plays after trick once points are split between seats; a card off the led
	/// suit shows the others that seat 1 holds none of it.
	/// </summary>
	private static int[] Dump(int[] hand, int[] trick)
	{
		Table table = Tracked(hand, trick);
		table.State.solver.pointsSplit = true;
		table.Step();
		D.M card = table.board.d[1];
		// Playing off the led suit must empty seat 2's view of seat 1 in that suit.
		Assert.Equal(card.P != trick[0], table.State.moveTracker.K(2, 1, trick[0]).Count == 0);
		return new int[] { card.P, card.O };
	}

	/// <summary>
	/// Seat 1 to follow trick with hand after the first trick, its tracker filled from the hands.
	/// </summary>
	private static Table Tracked(int[] hand, int[] trick)
	{
		Table table = new Table();
		table.Position(1, hand, trick, false);
		// This asks for the board's next step, as the board itself does after each move.
		table.form.B();
		return table;
	}

	[Fact]
	public void Pile_SortsBySuitThenRankAndLooksCardsUp()
	{
		D.L pile = new D.L();
		foreach (int[] card in new int[][] { new int[] { 4, 3 }, new int[] { 1, 11 }, new int[] { 4, 1 }, new int[] { 2, 5 }, new int[] { 1, 2 } })
		{
			pile.Add(new D.M(card[0], card[1]));
		}
		pile.A();
		string order = "";
		foreach (D.M card in pile)
		{
			order += card.P + "/" + card.O + " ";
		}
		Assert.Equal("1/2 1/11 2/5 4/1 4/3 ", order);
		int count = 0;
		// The heart ranks add up to 3 + 1 = 4 over 2 cards.
		Assert.Equal(4, pile.W(4, ref count));
		Assert.Equal(2, count);
		Assert.Equal(0, pile.Q(3));
		Assert.Equal(1, pile.P(4).O);
		Assert.Equal(3, pile.X(4).O);
		Assert.Null(pile.X(3));
		Assert.Same(pile[1], pile.X(1, 11));
		Assert.Null(pile.X(1, 12));
		// O with a flag ignores the flag and checks only for the suit; O with a rank looks for
		// that exact card.
		Assert.True(pile.O(2, true));
		Assert.False(pile.O(3, true));
		Assert.False(pile.O(1, 12));
	}

	[Fact]
	public void BuildLayout_ShootingTheMoonAndKeepingThirteenRows()
	{
		ArrayList[] totals = new ArrayList[] { new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList() };
		Solver.AddRound(new int[] { 0, 0, 26, 0 }, ref totals, false);
		Assert.Equal(new object[] { 26, 26, 0, 26 }, Row(totals, 0));
		Solver.AddRound(new int[] { 18, 0, 0, 0 }, ref totals, true);
		Assert.Equal(new object[] { 26, 44, 18, 44 }, Row(totals, 1));
		for (int round = 0; round < 12; round++)
		{
			Solver.AddRound(new int[] { 1, 2, 3, 4 }, ref totals, false);
		}
		// After fourteen rounds only 13 rows remain, and row 0 now holds what was row 1, so the
		// oldest row is dropped.
		Assert.Equal(13, totals[0].Count);
		Assert.Equal(new object[] { 26, 44, 18, 44 }, Row(totals, 0));
	}

	private static object[] Row(ArrayList[] totals, int row)
	{
		object[] result = new object[totals.Length];
		for (int seat = 0; seat < totals.Length; seat++)
		{
			result[seat] = totals[seat][row];
		}
		return result;
	}
}
