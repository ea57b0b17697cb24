using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace D
{
	/// <summary>
	/// What a click hands on as its source: the pile the clicked card lies in.
	/// </summary>
	public interface P
	{
	}

	/// <summary>
	/// A pile of cards (M) laid out from an origin: every perStep cards the place moves by the step b.
	/// </summary>
	public class L : ArrayList, P
	{
		private Point origin;
		private int perStep = 1;
		private H.R click;
		/// <summary>
		/// The step between two places of the pile.
		/// </summary>
		public Size b;

		public new M this[int index]
		{
			get
			{
				return (M)base[index];
			}
		}

		/// <summary>
		/// Sets the layout and moves every card to its place.
		/// </summary>
		public void E(Point origin, int perStep, float dx, float dy)
		{
			this.origin = origin;
			this.perStep = perStep;
			b = new Size((int)dx, (int)dy);
			Place();
		}

		/// <summary>
		/// The place of slot index.
		/// </summary>
		public Point B(int index)
		{
			int steps = index / perStep;
			return new Point(origin.X + b.Width * steps, origin.Y + b.Height * steps);
		}

		/// <summary>
		/// Sorts by suit, then rank, both ascending, and lays the pile out again.
		/// </summary>
		public void A()
		{
			Sort(new Order());
			Place();
		}

		/// <summary>
		/// Takes source[index] onto this pile, face down when down is set.
		/// </summary>
		public void A(ref L source, int index, bool down)
		{
			M card = source[index];
			source.RemoveAt(index);
			card.C = this;
			card.down = down;
			Add(card);
			card.a = B(Count - 1);
		}

		/// <summary>
		/// Takes every card of source, in order, face down when down is set.
		/// </summary>
		internal void TakeAll(ref L source, bool down)
		{
			while (source.Count > 0)
			{
				A(ref source, 0, down);
			}
		}

		public void A(PaintEventArgs args)
		{
			foreach (M card in this)
			{
				card.Draw(args.Graphics);
			}
		}

		/// <summary>
		/// Sets what a click on one of the pile's cards calls; K clears it.
		/// </summary>
		public void S(H.R handler)
		{
			click = handler;
		}

		public void K()
		{
			click = null;
		}

		/// <summary>
		/// Hands a click on card to the handler set by S; false when none is set.
		/// </summary>
		internal bool Pick(M card)
		{
			if (click is null)
			{
				return false;
			}
			click(card, this);
			return true;
		}

		/// <summary>
		/// How many cards of suit the pile holds.
		/// </summary>
		public int Q(int suit)
		{
			int count = 0;
			W(suit, ref count);
			return count;
		}

		/// <summary>
		/// The ranks of suit added up; count becomes how many there are.
		/// </summary>
		public int W(int suit, ref int count)
		{
			int total = 0;
			count = 0;
			foreach (M card in this)
			{
				if (card.P == suit)
				{
					total += card.O;
					count++;
				}
			}
			return total;
		}

		public bool O(int suit, int rank)
		{
			return !(X(suit, rank) is null);
		}

		/// <summary>
		/// Whether the pile holds any card of suit; the flag does not change the answer.
		/// </summary>
		public bool O(int suit, bool any)
		{
			return Q(suit) > 0;
		}

		/// <summary>
		/// The lowest card of suit, or null.
		/// </summary>
		public M P(int suit)
		{
			M lowest = null;
			foreach (M card in this)
			{
				if (card.P == suit && (lowest is null || card.O < lowest.O))
				{
					lowest = card;
				}
			}
			return lowest;
		}

		/// <summary>
		/// The highest card of suit, or null.
		/// </summary>
		public M X(int suit)
		{
			M highest = null;
			foreach (M card in this)
			{
				if (card.P == suit && (highest is null || card.O > highest.O))
				{
					highest = card;
				}
			}
			return highest;
		}

		public M X(int suit, int rank)
		{
			foreach (M card in this)
			{
				if (card.P == suit && card.O == rank)
				{
					return card;
				}
			}
			return null;
		}

		internal void Place()
		{
			for (int index = 0; index < Count; index++)
			{
				this[index].a = B(index);
			}
		}

		private class Order : IComparer
		{
			public int Compare(object first, object second)
			{
				M one = (M)first;
				M other = (M)second;
				return one.P != other.P ? one.P - other.P : one.O - other.O;
			}
		}
	}
}
