/*
 * Runs the recycle event. It spawns the machine and a deck pile, lets the player pick a card from
 * the Part 3 deck, and shows its value on the machine screen. It then waits for a screen press to
 * confirm, or LookDown to back out and pick again. After confirmation the card is removed from the
 * deck, coins are shown, currency is added, the machine is cleared away and play returns to the
 * map. InitializeRecycleMachine, SelectAndRecycleCard and CleanupRecycleMachine share
 * selectedCardInfo and selectedCardValue and run in that order: selection draws from the spawned
 * pile, and cleanup destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class RecycleCardSequencer : ManagedBehaviour
{
	/// <summary>
	/// Chooses the value formula and screen format used in SelectAndRecycleCard.
	/// </summary>
	public enum CardValueMode
	{
		Currency,
		StatPoints
	}

	[SerializeField]
	private SelectableCardArray cardArray;

	[SerializeField]
	private CardPile deckPile;

	[SerializeField]
	protected RecycleMachine recycleMachine;

	[SerializeField]
	private CardValueMode cardValueMode;

	/// <summary>
	/// Set on every pick inside the selection loop; after the loop it holds the confirmed card.
	/// </summary>
	private CardInfo selectedCardInfo;

	protected int selectedCardValue;

	private const int BASE_CARD_VALUE = 4;

	private const int MOD_VALUE = 3;

	public IEnumerator RecycleCardSequence()
	{
		yield return InitializeRecycleMachine();
		yield return new WaitForSeconds(0.25f);
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3RecycleCard))
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialRecycleCard");
			ProgressionData.SetMechanicLearned(MechanicsConcept.Part3RecycleCard);
		}
		else
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("RecycleCardIntro");
		}
		yield return SelectAndRecycleCard();
		recycleMachine.OpenHatch();
		yield return new WaitForSeconds(0.5f);
		// Payout is 4 plus 3 per mod, so a card with 2 mods shows 10 coins and adds 10 currency.
		int value = GetCardCurrencyValue(selectedCardInfo);
		yield return recycleMachine.ShowCoins(value);
		yield return P03AnimationController.Instance.ShowChangeCurrency(value, false);
		yield return new WaitForSeconds(0.1f);
		P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
		yield return new WaitForSeconds(0.25f);
		recycleMachine.CloseHatch();
		yield return new WaitForSeconds(0.4f);
		yield return CleanupRecycleMachine();
		Part3SaveData.Data.currency += value;
		// Unity's bool conversion checks that a GameFlowManager exists; the map transition happens
		// only then.
		if ((bool)Singleton<GameFlowManager>.Instance)
		{
			Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map);
		}
	}

	protected IEnumerator InitializeRecycleMachine()
	{
		// The object is switched off for 0.1 s and back on, so Enter plays on a freshly activated
		// object.
		recycleMachine.gameObject.SetActive(value: false);
		yield return new WaitForSeconds(0.1f);
		recycleMachine.gameObject.SetActive(value: true);
		recycleMachine.Enter();
		recycleMachine.SetIconRotateSpeed(10f);
		yield return new WaitForSeconds(0.1f);
		// The pile shows one card per card in the saved deck.
		yield return deckPile.SpawnCards(Part3SaveData.Data.deck.Cards.Count, 0.15f);
	}

	protected IEnumerator SelectAndRecycleCard()
	{
		bool selectionConfirmed = false;
		selectedCardValue = 0;
		selectedCardInfo = null;
		// Each pass picks a card, sends its object away, inserts the disk and shows the value,
		// then waits. Backing out with LookDown ejects the disk and loops again.
		while (!selectionConfirmed)
		{
			DialogueEvent evnt = DialogueDataUtil.Data.GetEvent("RecycleCardChoosing");
			// Picks a random repeat line and uses the text of its first line.
			string lines = evnt.repeatLines[Random.Range(0, evnt.repeatLines.Count)].lines[0].text;
			Singleton<TextDisplayer>.Instance.ShowMessage(lines);
			Singleton<TableRuleBook>.Instance.SetOnBoard(onBoard: true);
			Singleton<ViewManager>.Instance.SwitchToView(View.Choices, immediate: false, lockAfter: true);
			SelectableCard selectedCard = null;
			// A new list is passed, so the array never receives the saved deck's own list.
			List<CardInfo> cardChoices = new List<CardInfo>(Part3SaveData.Data.deck.Cards);
			yield return cardArray.SelectCardFrom(cardChoices, deckPile, delegate(SelectableCard c)
			{
				selectedCard = c;
			});
			Singleton<TextDisplayer>.Instance.Clear();
			if (Singleton<RuleBookController>.Instance.Shown)
			{
				Singleton<RuleBookController>.Instance.SetShown(shown: false, offsetView: true);
			}
			Singleton<TableRuleBook>.Instance.SetOnBoard(onBoard: false);
			// Only the info is kept; the card object is destroyed after its tween. The card stays
			// in the deck until after the loop, so a card backed out of can be offered again.
			selectedCardInfo = selectedCard.Info;
			// Two mods give 10 in Currency mode, or 3 in StatPoints mode.
			selectedCardValue = ((cardValueMode != CardValueMode.Currency) ? GetCardStatPointsValue(selectedCardInfo) : GetCardCurrencyValue(selectedCardInfo));
			selectedCard.SetInteractionEnabled(enabled: false);
			Tween.Position(selectedCard.transform, selectedCard.transform.position + Vector3.back * 8f, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
			{
				Object.Destroy(selectedCard.gameObject);
			});
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, lockAfter: false);
			yield return new WaitForSeconds(0.15f);
			recycleMachine.InsertDisk();
			yield return new WaitForSeconds(0.65f);
			recycleMachine.DisplayCard(selectedCardInfo, selectedCardValue, (cardValueMode == CardValueMode.Currency) ? "${0}" : Localization.Translate("{0} SP"));
			Singleton<ViewManager>.Instance.SwitchToView(View.RecycleMachine, lockAfter: false);
			selectionConfirmed = false;
			yield return new WaitForSeconds(0.5f);
			// Reset to null before subscribing, so only this pass's handler sets
			// selectionConfirmed.
			recycleMachine.confirmCallback = null;
			recycleMachine.confirmCallback += delegate
			{
				selectionConfirmed = true;
			};
			// selectionConfirmed was cleared just above, so only a press made during this pass
			// ends the wait.
			yield return new WaitUntil(() => selectionConfirmed || InputButtons.GetButton(Button.LookDown));
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, lockAfter: false);
			if (!selectionConfirmed)
			{
				recycleMachine.DisplayIconScreen();
				recycleMachine.EjectDisk();
				yield return new WaitForSeconds(0.3f);
			}
		}
		yield return new WaitForSeconds(0.1f);
		recycleMachine.SetIconRotateSpeed(1000f);
		recycleMachine.Recycle();
		yield return new WaitForSeconds(2f);
		recycleMachine.SetIconRotateSpeed(0f);
		yield return new WaitForSeconds(0.5f);
		// Removal happens only after confirmation, so backing out never costs a card.
		Part3SaveData.Data.deck.RemoveCard(selectedCardInfo);
	}

	protected IEnumerator CleanupRecycleMachine()
	{
		recycleMachine.Exit();
		yield return deckPile.DestroyCards(0.5f);
		yield return new WaitForSeconds(0.2f);
		recycleMachine.gameObject.SetActive(value: false);
	}

	private int GetCardCurrencyValue(CardInfo info)
	{
		// Example: 1 mod gives 4 + 3 = 7.
		return BASE_CARD_VALUE + MOD_VALUE * info.Mods.Count;
	}

	private int GetCardStatPointsValue(CardInfo info)
	{
		// Example: 1 mod gives 2 stat points.
		return 1 + info.Mods.Count;
	}
}
