/*
 * Removes cards from a candidate pool once they have been queued as often as intParam allows,
 * counting either the current turn alone or the current turn plus every past turn.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame
{
	[Serializable]
	public class EncounterLimitation
	{
		public enum Type
		{
			QueuedPerTurn,
			QueuedPerGame
		}

		public EncounterLimitation.Type type;

		public CardInfo cardParam;

		public int intParam;

		public void ApplyToCardPool(List<CardInfo> cardPool, List<CardInfo> currentTurn, List<List<CardInfo>> pastTurns)
		{
			switch (type)
			{
			case EncounterLimitation.Type.QueuedPerTurn:
				// Cards are matched with ==; with intParam 2, a card already in currentTurn twice
				// is removed, while a card present once stays.
				cardPool.RemoveAll((CardInfo card) => currentTurn.FindAll((CardInfo x) => x == card).Count >= intParam);
				break;
			case EncounterLimitation.Type.QueuedPerGame:
				// Sums matches across currentTurn and every list in pastTurns; an intParam of 0 or
				// less removes every card, since any count is at least that.
				cardPool.RemoveAll(delegate(CardInfo card)
				{
					int timesQueued = currentTurn.FindAll((CardInfo x) => x == card).Count;
					foreach (List<CardInfo> pastTurn in pastTurns)
					{
						timesQueued += pastTurn.FindAll((CardInfo x) => x == card).Count;
					}
					return timesQueued >= intParam;
				});
				break;
			}
		}
	}
}
