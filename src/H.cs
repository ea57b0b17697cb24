using System.Drawing;

namespace H
{
	/// <summary>
	/// What a click on a card of a pile calls, with that pile as source.
	/// </summary>
	public delegate void R(D.M card, D.P source);

	/// <summary>
	/// The font of the names under the point stacks.
	/// </summary>
	public static class P
	{
		public static readonly Font g = new Font(FontFamily.GenericSansSerif, 7f);
	}

	public static class J
	{
		/// <summary>
		/// Writes the result line for seat 0 into bounds: a band in the alert colour when it lost, in
		/// the heading colour when it won, under the line's text, which is hidden like every message.
		/// </summary>
		public static void R(B.D renderer, int lost, Rectangle bounds)
		{
			using (Brush brush = new SolidBrush(D.M.B(lost != 0 ? D.M.A.Alert : D.M.A.Heading)))
			{
				renderer.graphics.FillRectangle(brush, bounds);
			}
			renderer.A(D.I.W(9 + lost), D.M.B(D.M.A.Board), D.R.i, bounds);
		}
	}
}
