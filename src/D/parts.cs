using System.Drawing;

namespace D
{
	/// <summary>
	/// A seat: E names it in the heading and the pass message, D under its point stack, and A (0 to
	/// 100) is how often a computer seat looks closer at what it passes and is passed.
	/// </summary>
	public class G
	{
		public string E;
		public string D;
		public int A;

		public G(string name, string label, int care)
		{
			E = name;
			D = label;
			A = care;
		}
	}

	/// <summary>
	/// Card width a and height b, and the score sheet's rectangle n.
	/// </summary>
	public static class J
	{
		public static readonly int a = 31;
		public static readonly int b = 42;
		public static Rectangle n;
	}

	/// <summary>
	/// The score sheet's font.
	/// </summary>
	public static class R
	{
		public static readonly Font i = new Font(FontFamily.GenericSansSerif, 9f);
	}

	/// <summary>
	/// The deck in play: a cards, b ranks to a suit, so b is the ace, c the king, d the queen, e the jack.
	/// </summary>
	public class Deck
	{
		public int a;
		public int b;
		public int c;
		public int d;
		public int e;

		public Deck(int size)
		{
			a = size;
			b = size / 4;
			c = b - 1;
			d = b - 2;
			e = b - 3;
		}
	}
}
