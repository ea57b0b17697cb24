using System.Collections;
using System.Drawing;
using D;
using Solitaire;
using Xunit;

/// <summary>
/// Drives the window that Main opens: takes the steps its timer would and clicks seat 0's cards as
/// the mouse would.
/// </summary>
class Table
{
	public readonly F form;
	public readonly I board;

	public Table(int seats = 4, int cards = 52)
	{
		form = F.Open(seats, cards);
		board = form.board;
		Run();
	}

	public GameBoard.BoardState State
	{
		get { return (GameBoard.BoardState)board.v; }
	}

	/// <summary>
	/// Takes the step the board asked for; false when it waits for a click.
	/// </summary>
	public bool Step()
	{
		if (!form.timer.Enabled)
		{
			return false;
		}
		form.timer.Stop();
		board.Step();
		return true;
	}

	public void Run()
	{
		while (Step())
		{
		}
	}

	public void Click(D.M card)
	{
		board.Pick(new Point(card.a.X + 1, card.a.Y + 1));
	}

	/// <summary>
	/// Seat 0 picks or plays the first of its cards that the board takes.
	/// </summary>
	public void Act()
	{
		int count = board.i[0].Count;
		foreach (D.M card in new ArrayList(board.i[0]))
		{
			Click(card);
			if (board.i[0].Count != count)
			{
				return;
			}
		}
		Assert.Fail("seat 0 has no card the board takes");
	}

	/// <summary>
	/// Moves the card of suit and rank from whichever hand or pile holds it into pile, face up.
	/// </summary>
	public D.M Put(D.L pile, int suit, int rank)
	{
		ArrayList piles = new ArrayList(board.i);
		piles.Add(board.d);
		piles.Add(board.e);
		foreach (D.L from in piles)
		{
			D.M card = from.X(suit, rank);
			if (!(card is null))
			{
				D.L source = from;
				pile.A(ref source, source.IndexOf(card), false);
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// Lays a trick position: seat's hand becomes the given cards (suit, rank pairs; its others go
	/// to the next seat), the trick the cards led, e holds one card once the first trick is over,
	/// seat g = seat is to play, and the round's tracker is filled from the hands.
	/// </summary>
	public void Position(int seat, int[] hand, int[] trick, bool firstTrick)
	{
		D.L mine = board.i[seat];
		D.L next = board.i[(seat + 1) % board.n.Length];
		while (mine.Count > 0)
		{
			next.A(ref mine, 0, true);
		}
		for (int index = 0; index < hand.Length; index += 2)
		{
			Put(mine, hand[index], hand[index + 1]);
		}
		mine.A();
		for (int index = 0; index < trick.Length; index += 2)
		{
			Put(board.d, trick[index], trick[index + 1]);
		}
		if (!firstTrick)
		{
			board.e.A(ref next, 0, true);
		}
		board.i[0].K();
		D.L played = board.d;
		D.L[] hands = board.i;
		G[] seats = board.n;
		State.Reset(ref played);
		State.moveTracker.W(ref hands, ref seats);
		board.g = seat;
		board.stage = I.Stage.Tricks;
		board.t = F.Q.Playing;
	}
}
