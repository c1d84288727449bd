/*
 * When the card resolves, it creates a given card in each empty neighbouring slot, left first and
 * then right. Subclasses supply the card name and the message shown when neither side is free.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public abstract class CreateCardsAdjacent : AbilityBehaviour
{
	protected abstract string SpawnedCardId { get; }

	protected abstract string CannotSpawnDialogue { get; }

	public override bool RespondsToResolveOnBoard()
	{
		return true;
	}

	public override IEnumerator OnResolveOnBoard()
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Board, immediate: false, lockAfter: false);
		CardSlot toLeft = Singleton<BoardManager>.Instance.GetAdjacent(base.Card.Slot, adjacentLeft: true);
		CardSlot toRight = Singleton<BoardManager>.Instance.GetAdjacent(base.Card.Slot, adjacentLeft: false);
		// Both sides are checked before anything is created, so a missing edge slot (null) or an
		// occupied neighbour is skipped.
		bool toLeftValid = toLeft != null && toLeft.Card == null;
		bool toRightValid = toRight != null && toRight.Card == null;
		yield return PreSuccessfulTriggerSequence();
		if (toLeftValid)
		{
			yield return new WaitForSeconds(0.1f);
			yield return SpawnCardOnSlot(toLeft);
		}
		if (toRightValid)
		{
			yield return new WaitForSeconds(0.1f);
			yield return SpawnCardOnSlot(toRight);
		}
		// If any card was created, the ability is learned. Otherwise the blocked message is shown
		// only while the ability is unlearned, and only in English or when Translate returns text
		// that differs from the source.
		if (toLeftValid || toRightValid)
		{
			yield return LearnAbility(0f);
		}
		else if (!base.HasLearned && (Localization.CurrentLanguage == Language.English || Localization.Translate(CannotSpawnDialogue) != CannotSpawnDialogue))
		{
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(CannotSpawnDialogue);
		}
	}

	private IEnumerator SpawnCardOnSlot(CardSlot slot)
	{
		yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName(SpawnedCardId), slot, 0.15f);
	}
}
