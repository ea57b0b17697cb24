using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace D
{
	/// <summary>
	/// The card board, 496 pixels wide: the hands i of the seats n, the trick d, the cards e played
	/// this round, the deck m, and the message line k that shows w. Each step of a round is asked for
	/// by F.Y.B(); seat 0 plays by clicking its cards. A game fills in the rules and the computer's
	/// play through the virtual members.
	/// </summary>
	public abstract class I : Control
	{
		/// <summary>
		/// What a game keeps in v; a is where seat 0 puts its tricks.
		/// </summary>
		public class r
		{
			public Point a;
		}

		internal enum Stage
		{
			Start,
			Deal,
			Pass,
			Tricks,
			Over
		}

		protected internal L[] i;
		protected internal G[] n;
		protected internal L d = new L();
		protected internal L e = new L();
		protected internal L m = new L();
		protected internal Label k = new Label();
		/// <summary>
		/// Where seats 1 and on put their tricks, as Points.
		/// </summary>
		protected internal ArrayList j = new ArrayList();
		/// <summary>
		/// Each seat's running totals, a row a round; p holds this round's points.
		/// </summary>
		protected internal ArrayList[] l;
		protected internal int[] p;
		/// <summary>
		/// The seat to act.
		/// </summary>
		protected internal int g;
		protected internal F.Q t = F.Q.Busy;
		protected internal string w = string.Empty;
		protected internal Deck o;
		protected internal r v;
		internal Stage stage;
		private bool sheet;
		/// <summary>
		/// Where e lies; Point.Empty while it is put away.
		/// </summary>
		private Point pile;
		private readonly Random random = new Random();

		protected I(G[] players, int index, Module module)
		{
			n = players;
			i = new L[players.Length];
			l = new ArrayList[players.Length];
			for (int seat = 0; seat < players.Length; seat++)
			{
				i[seat] = new L();
				l[seat] = new ArrayList();
			}
			p = new int[players.Length];
			o = new Deck((int)Decks[index]);
			Size = new Size(496, 480);
			BackColor = Color.DarkGreen;
			DoubleBuffered = true;
			k.AutoSize = false;
			k.Size = new Size(496, 16);
			k.ForeColor = Color.White;
			k.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(k);
			Initialize();
			LayoutButtons();
		}

		/// <summary>
		/// The deck sizes that ColumnTemplates offers for this many seats.
		/// </summary>
		internal ArrayList Decks
		{
			get
			{
				return (ArrayList)ColumnTemplates[n.Length - 3];
			}
		}

		/// <summary>
		/// The game's message texts are hidden and not shipped: each one is the empty string.
		/// </summary>
		protected internal static string W(int index)
		{
			return string.Empty;
		}

		/// <summary>
		/// The spacing that fits count cards between margins on both sides.
		/// </summary>
		protected float A(int margin, int count)
		{
			return (float)(Width - 2 * margin - J.a) / (count - 1);
		}

		/// <summary>
		/// Shows or hides the score sheet.
		/// </summary>
		protected void A(bool show)
		{
			sheet = show;
			k.Visible = !show;
			Invalidate();
		}

		/// <summary>
		/// Lays the cards played this round at point, or puts them away with Point.Empty.
		/// </summary>
		protected void A_(Point point)
		{
			pile = point;
			e.E(point, 1, 0f, 0f);
			Invalidate();
		}

		/// <summary>
		/// Where seat g puts its tricks.
		/// </summary>
		protected Point O_
		{
			get
			{
				return g == 0 ? v.a : (Point)j[g - 1];
			}
		}

		/// <summary>
		/// A random number from 1 to limit.
		/// </summary>
		protected int B(int limit)
		{
			return random.Next(limit) + 1;
		}

		/// <summary>
		/// Plays card from hand into the trick.
		/// </summary>
		protected void C(M card, ref L hand)
		{
			d.A(ref hand, hand.IndexOf(card), false);
			Invalidate();
		}

		/// <summary>
		/// Refuses a card off the led suit; the message ends with that suit.
		/// </summary>
		protected void E(int suit)
		{
			w = W(8) + M.suits[suit - 1];
		}

		/// <summary>
		/// Draws counts[seat] hearts for each seat, from origins[seat] on, offsets[seat] apart.
		/// </summary>
		protected void E(int[] counts, Point[] origins, Point[] offsets, Graphics graphics)
		{
			for (int seat = 0; seat < counts.Length; seat++)
			{
				for (int index = 0; index < counts[seat]; index++)
				{
					Point at = new Point(origins[seat].X + offsets[seat].X * index, origins[seat].Y + offsets[seat].Y * index);
					new M(4, index % o.b + 1).Face(graphics, at);
				}
			}
		}

		/// <summary>
		/// Plays the card of suit and rank for seat g when it can go now without taking the trick:
		/// into an open trick, under the winning card of the led suit or, as the tracker knows seat
		/// g's hand, holding none of that suit. True when played; the flag does not change that.
		/// </summary>
		protected bool M_(int suit, int rank, bool lead, ref O tracker)
		{
			M card = i[g].X(suit, rank);
			if (card is null || d.Count == 0)
			{
				return false;
			}
			int led = d[0].P;
			if (led == suit ? rank > d.X(led).O : tracker.K(g, g, led).Count > 0)
			{
				return false;
			}
			C(card, ref i[g]);
			return true;
		}

		/// <summary>
		/// The card of suit from hand that a follower falls back on: the lowest when low is set, else
		/// the highest.
		/// </summary>
		protected M M_(ref L hand, int suit, bool low)
		{
			return low ? hand.P(suit) : hand.X(suit);
		}

		/// <summary>
		/// Draws the deck, the hands, the cards played this round where A_ put them, and the trick.
		/// </summary>
		protected void u(PaintEventArgs args)
		{
			m.A(args);
			foreach (L hand in i)
			{
				hand.A(args);
			}
			if (pile != Point.Empty)
			{
				e.A(args);
			}
			d.A(args);
		}

		/// <summary>
		/// Builds the deck: every rank of every suit, face down.
		/// </summary>
		protected virtual void Initialize()
		{
			M.top = o.b;
			for (int suit = 1; suit <= 4; suit++)
			{
				for (int rank = 1; rank <= o.b; rank++)
				{
					M card = new M(suit, rank);
					card.C = m;
					card.down = true;
					m.Add(card);
				}
			}
		}

		/// <summary>
		/// Starts a round: no points yet, and every card gathered face down into m and shuffled.
		/// </summary>
		protected virtual void PlaceCards()
		{
			Array.Clear(p, 0, p.Length);
			for (int seat = 0; seat < i.Length; seat++)
			{
				m.TakeAll(ref i[seat], true);
			}
			m.TakeAll(ref d, true);
			m.TakeAll(ref e, true);
			for (int index = m.Count - 1; index > 0; index--)
			{
				int other = B(index + 1) - 1;
				object card = ((ArrayList)m)[index];
				((ArrayList)m)[index] = ((ArrayList)m)[other];
				((ArrayList)m)[other] = card;
			}
			m.Place();
			stage = Stage.Deal;
		}

		/// <summary>
		/// The deck is dealt: sorts every hand and resolves the turn.
		/// </summary>
		protected virtual void DealNext()
		{
			foreach (L hand in i)
			{
				hand.A();
			}
			stage = Stage.Pass;
			ResolveTurn();
		}

		/// <summary>
		/// Starts trick play at seat g.
		/// </summary>
		protected virtual void ResolveTurn()
		{
			stage = Stage.Tricks;
			w = string.Empty;
			t = g == 0 ? F.Q.Playing : F.Q.Busy;
		}

		/// <summary>
		/// The taken trick joins the cards played this round, face down.
		/// </summary>
		protected virtual void ProcessSelection()
		{
			e.TakeAll(ref d, true);
		}

		/// <summary>
		/// Ends the round: the score sheet shows until a click.
		/// </summary>
		protected virtual bool TryDealStock()
		{
			stage = Stage.Over;
			A(true);
			return true;
		}

		protected virtual void LayoutButtons()
		{
		}

		protected virtual void DisposeBoard()
		{
		}

		public virtual void DrawBoard(Graphics graphics)
		{
		}

		protected abstract bool IsWon { get; }
		protected abstract void TryAutoComplete();
		protected abstract void SelectColumn(bool selected);
		protected abstract void AutoMove();
		protected abstract void AdvanceTurn();
		protected abstract bool CanDropOn(M card);
		public abstract void DrawColumns(Graphics graphics);
		protected abstract int SuitCount { get; }
		protected abstract int MaxSelection { get; }
		protected abstract ArrayList ColumnTemplates { get; }
		/// <summary>
		/// Part of the hidden-string machinery; nothing here calls it.
		/// </summary>
		protected abstract object Combine(object first, object second);

		/// <summary>
		/// Takes the round's next step, as F.Y.B() asked.
		/// </summary>
		internal void Step()
		{
			switch (stage)
			{
			case Stage.Start:
				PlaceCards();
				F.Y.B();
				break;
			case Stage.Deal:
				DealNext();
				if (stage == Stage.Deal)
				{
					F.Y.B();
				}
				break;
			case Stage.Pass:
				ResolveTurn();
				break;
			case Stage.Tricks:
				Play();
				break;
			}
			Report();
		}

		/// <summary>
		/// A click at point. On the sheet it starts the next round while IsWon holds. On a card of
		/// seat 0 it goes to the handler set by S, or else plays that card when seat 0 is to play and
		/// CanDropOn lets it; a refusal's message shows in k.
		/// </summary>
		internal void Pick(Point point)
		{
			if (stage == Stage.Over)
			{
				if (IsWon)
				{
					stage = Stage.Start;
					F.Y.B();
				}
				return;
			}
			M card = null;
			foreach (M held in i[0])
			{
				if (new Rectangle(held.a, new Size(J.a, J.b)).Contains(point))
				{
					card = held;
				}
			}
			if (card is null)
			{
				return;
			}
			// A handler set by S takes the click; else in trick play t tells whether seat 0 is to play.
			if (!i[0].Pick(card) && stage == Stage.Tricks && t == F.Q.Playing && CanDropOn(card))
			{
				w = string.Empty;
				C(card, ref i[0]);
				AdvanceTurn();
				Next();
			}
			Report();
		}

		protected override void OnMouseDown(MouseEventArgs args)
		{
			base.OnMouseDown(args);
			Pick(args.Location);
		}

		protected override void OnPaint(PaintEventArgs args)
		{
			base.OnPaint(args);
			if (sheet)
			{
				DrawBoard(args.Graphics);
				DrawColumns(args.Graphics);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeBoard();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A full trick goes to the seat of its highest card of the led suit, which leads next; else
		/// computer seat g plays: TryAutoComplete, or failing that SelectColumn to lead or AutoMove
		/// to follow.
		/// </summary>
		private void Play()
		{
			if (d.Count == n.Length)
			{
				int best = 0;
				for (int index = 1; index < n.Length; index++)
				{
					if (d[index].P == d[0].P && d[index].O > d[best].O)
					{
						best = index;
					}
				}
				// After a full trick g is back at the seat that led it.
				g = (g + best) % n.Length;
				ProcessSelection();
				if (TryDealStock())
				{
					return;
				}
			}
			else
			{
				int count = d.Count;
				TryAutoComplete();
				if (d.Count == count)
				{
					if (count == 0)
					{
						SelectColumn(true);
					}
					else
					{
						AutoMove();
					}
				}
				if (++g == n.Length)
				{
					g = 0;
				}
			}
			Next();
		}

		/// <summary>
		/// Waits for seat 0's click when it is to play, else asks for the next step.
		/// </summary>
		private void Next()
		{
			if (g == 0 && d.Count < n.Length)
			{
				t = F.Q.Playing;
			}
			else
			{
				t = F.Q.Busy;
				F.Y.B();
			}
		}

		private void Report()
		{
			k.Text = w;
			Invalidate();
		}
	}
}
