namespace Solitaire
{
	public partial class GameBoard
	{
		/// <summary>
		/// Moves seat column's set-aside pile into hand target, face up only for seat 0, and sorts that
		/// hand; the receiver of the card with P 2 and O 1 becomes firstLeader. The first pass fills
		/// moveTracker from the hands, as BeginPlay does only in a round without passing; each card
		/// then reaches the tracker through RemoveCard, and the pile through ApplyRandomMove with
		/// n[column].A as the chance.
		/// </summary>
		private void PassCards(int column, int target)
		{
			if (column == 0)
			{
				State.moveTracker.W(ref i, ref n);
			}
			D.L pile = State.piles[column];
			foreach (D.M card in pile)
			{
				if (card.P == 2 && card.O == 1)
				{
					State.firstLeader = target;
				}
				State.RemoveCard(card.P, card.O, column, target);
			}
			State.ApplyRandomMove(ref pile, B, column, target, n[column].A);
			i[target].TakeAll(ref pile, target != 0);
			i[target].A();
		}
	}
}
