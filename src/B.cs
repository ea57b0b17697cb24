/*
 * Draws text centred both ways inside a rectangle of the Graphics given at construction, through
 * one StringFormat that the constructor centres and Dispose frees.
 */
using System;
using System.Drawing;

namespace B
{
	/// <summary>
	/// Writes text centred in a rectangle of a Graphics.
	/// </summary>
	public class D : IDisposable
	{
		internal readonly Graphics graphics;
		private readonly StringFormat format = new StringFormat();

		public D(Graphics graphics)
		{
			this.graphics = graphics;
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
		}

		public void A(string text, Color color, Font font, Rectangle bounds)
		{
			// A new brush is made for each call and disposed straight after drawing.
			using (Brush brush = new SolidBrush(color))
			{
				graphics.DrawString(text, font, brush, bounds, format);
			}
		}

		public void Dispose()
		{
			format.Dispose();
		}
	}
}
