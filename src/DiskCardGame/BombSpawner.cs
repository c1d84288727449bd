/*
 * When this card resolves on the board, it creates a Bombbot in every empty slot that AllSlots
 * returns, one after another.
 */
using System.Collections;

namespace DiskCardGame;

public class BombSpawner : AbilityBehaviour
{
	public override Ability Ability => Ability.BombSpawner;

	public override bool RespondsToResolveOnBoard()
	{
		return true;
	}

	public override IEnumerator OnResolveOnBoard()
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Board);
		yield return PreSuccessfulTriggerSequence();
		foreach (CardSlot slot in Singleton<BoardManager>.Instance.AllSlots)
		{
			// Occupied slots, including this card's own slot, are skipped, so existing cards are
			// never replaced.
			if (slot.Card == null)
			{
				yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName("Bombbot"), slot, 0.15f, false);
			}
		}
		yield return LearnAbility(0.5f);
	}
}
