using System;
using System.Reflection;
using System.Windows.Forms;
using Solitaire;

namespace D
{
	/// <summary>
	/// The main window: it holds the board and takes its steps on a timer. Main starts the program.
	/// </summary>
	public class F : Form
	{
		public enum Q
		{
			AwaitingPass,
			Busy,
			Playing
		}

		/// <summary>
		/// The running window.
		/// </summary>
		public static F Y;
		internal readonly I board;
		internal readonly Timer timer = new Timer();

		public F(I board)
		{
			Y = this;
			this.board = board;
			Text = "Hearts";
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			ClientSize = board.Size;
			Controls.Add(board);
			timer.Tick += delegate
			{
				timer.Stop();
				board.Step();
			};
			B();
		}

		/// <summary>
		/// Asks for the board's next step: soon while dealing or passing, after a pause in trick play.
		/// </summary>
		public void B()
		{
			timer.Interval = board.stage == I.Stage.Tricks ? 450 : 40;
			timer.Start();
		}

		/// <summary>
		/// Takes the seat count and the deck size, 4 and 52 when none are given.
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			int seats = 4;
			int cards = 52;
			F window = null;
			if (args.Length <= 2 && (args.Length < 1 || int.TryParse(args[0], out seats)) && (args.Length < 2 || int.TryParse(args[1], out cards)))
			{
				window = Open(seats, cards);
			}
			if (window is null)
			{
				Console.Error.WriteLine("usage: Security [seats cards], one of: 4 52, 3 52, 3 36");
				return 1;
			}
			Application.Run(window);
			return 0;
		}

		/// <summary>
		/// The window for a game of seats seats and a deck of cards cards, or null when the board's
		/// ColumnTemplates does not offer that game.
		/// </summary>
		internal static F Open(int seats, int cards)
		{
			if (seats != 3 && seats != 4)
			{
				return null;
			}
			G[] players = new G[seats];
			players[0] = new G("You", "You", 0);
			players[1] = new G("West", "W", 60);
			players[seats - 1] = new G("East", "E", 100);
			if (seats == 4)
			{
				players[2] = new G("North", "N", 80);
			}
			Module module = typeof(GameBoard).Module;
			int index;
			using (GameBoard probe = new GameBoard(players, 0, module))
			{
				index = probe.Decks.IndexOf(cards);
			}
			return index < 0 ? null : new F(new GameBoard(players, index, module));
		}
	}
}
