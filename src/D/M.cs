using System.Drawing;
using System.Drawing.Imaging;

namespace D
{
	/// <summary>
	/// A card: suit P from 1 to 4 (spades, clubs, diamonds, hearts) and rank O from 1 to the deck's
	/// ace, held by pile C at place a. No card art ships, so its face is drawn: rank and suit symbol.
	/// </summary>
	public class M
	{
		/// <summary>
		/// The parts of the board that B gives a colour.
		/// </summary>
		public enum A
		{
			Name,
			Board,
			Grid,
			Heading,
			Alert
		}

		public static class c
		{
			public static readonly ImageAttributes d = new ImageAttributes();
		}

		internal static readonly string[] suits = new string[] { "\u2660", "\u2663", "\u2666", "\u2665" };
		private static readonly string[] names = new string[] { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
		private static readonly Font rankFont = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold);
		private static readonly Font suitFont = new Font(FontFamily.GenericSansSerif, 12f);
		/// <summary>
		/// Rank of the ace in the deck in play, so rank 1 is named 2 with 13 ranks and 6 with 9.
		/// </summary>
		internal static int top = 13;

		public int P;
		public int O;
		public L C;
		public Point a;
		internal bool down;

		public M(int suit, int rank)
		{
			P = suit;
			O = rank;
		}

		/// <summary>
		/// A new bitmap of the card's face.
		/// </summary>
		public Bitmap q
		{
			get
			{
				Bitmap bitmap = new Bitmap(J.a, J.b);
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					Face(graphics, Point.Empty);
				}
				return bitmap;
			}
		}

		public static Color B(A part)
		{
			switch (part)
			{
			case A.Name:
				return Color.White;
			case A.Board:
				return Color.Ivory;
			case A.Grid:
				return Color.DimGray;
			case A.Heading:
				return Color.DarkGreen;
			default:
				return Color.Crimson;
			}
		}

		/// <summary>
		/// Draws the card at its place, its back when it lies face down.
		/// </summary>
		internal void Draw(Graphics graphics)
		{
			if (down)
			{
				Rectangle bounds = new Rectangle(a.X, a.Y, J.a - 1, J.b - 1);
				graphics.FillRectangle(Brushes.SteelBlue, bounds);
				graphics.DrawRectangle(Pens.White, bounds);
				bounds.Inflate(-3, -3);
				graphics.DrawRectangle(Pens.LightSteelBlue, bounds);
			}
			else
			{
				Face(graphics, a);
			}
		}

		internal void Face(Graphics graphics, Point at)
		{
			Rectangle bounds = new Rectangle(at.X, at.Y, J.a - 1, J.b - 1);
			graphics.FillRectangle(Brushes.White, bounds);
			graphics.DrawRectangle(Pens.Black, bounds);
			Brush ink = P > 2 ? Brushes.Red : Brushes.Black;
			graphics.DrawString(names[names.Length - 1 - top + O], rankFont, ink, at.X + 1, at.Y + 1);
			graphics.DrawString(suits[P - 1], suitFont, ink, at.X + 6, at.Y + 17);
		}
	}
}
