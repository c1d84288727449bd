/*
 * Runs the rare-card reward event as one coroutine, ChooseRareCard, built on the single-choice
 * card sequencer it inherits from. A box slides onto the table, three face-down cards are spawned
 * inside it from the save's current random seed, and the coroutine waits until a card is picked.
 * The chosen card then goes to the deck pile and is added to the deck, after which the box, cards
 * and pile are torn down in order. Finally the game moves to the eyeball choice if the run's eye
 * is missing, or to the map otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class RareCardChoicesSequencer : CardSingleChoicesSequencer
{
	[Header("Rare Cards")]
	[SerializeField]
	private Transform box;

	/// <summary>
	/// Cards are examined above the box: the box's x and z are kept, and the height is fixed at
	/// 6.5.
	/// </summary>
	protected override Vector3 CardExaminePosition => new Vector3(box.transform.position.x, 6.5f, box.transform.position.z);

	public IEnumerator ChooseRareCard()
	{
		// View is locked for the whole intro so the player cannot look away while the box and
		// cards animate in.
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		Singleton<ViewManager>.Instance.SwitchToView(View.Default);
		yield return new WaitForSeconds(1f);
		Singleton<TableRuleBook>.Instance.SetOnBoard(onBoard: true);
		deckPile.gameObject.SetActive(value: true);
		StartCoroutine(deckPile.SpawnCards(RunState.DeckList.Count));
		// The box keeps its scene x and y but slides along z from 9 (off the table) to 0.5;
		// startPos is reused at the end to slide it back out.
		Vector3 finalPos = new Vector3(box.position.x, box.position.y, 0.5f);
		Vector3 startPos = new Vector3(finalPos.x, finalPos.y, 9f);
		box.position = startPos;
		box.gameObject.SetActive(value: true);
		AudioController.Instance.PlaySound3D("woodbox_slide", MixerGroup.TableObjectsSFX, finalPos);
		Tween.Position(box, finalPos, 0.3f, 0f, Tween.EaseOut);
		// The first wait matches the 0.3 s slide tween, so the box has landed before the extra
		// half-second pause and the dialogue.
		yield return new WaitForSeconds(0.3f);
		yield return new WaitForSeconds(0.5f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("RareCardsIntro");
		selectableCards = SpawnCards(3, box.transform, new Vector3(-1.55f, 0.2f, 0f), 1.5f);
		List<CardChoice> choices = choiceGenerator.GenerateChoices(SaveManager.SaveFile.GetCurrentRandomSeed());
		// Each spawned card takes the choice at the same index, so the generator must return at
		// least as many choices as the three cards spawned. Cards stay disabled and face down
		// until the box opens.
		for (int i = 0; i < selectableCards.Count; i++)
		{
			selectableCards[i].gameObject.SetActive(value: true);
			selectableCards[i].ChoiceInfo = choices[i];
			selectableCards[i].Initialize(choices[i].CardInfo, OnRewardChosen, OnCardFlipped, startFlipped: true, OnCardInspected);
			selectableCards[i].SetEnabled(enabled: false);
			selectableCards[i].SetFaceDown(faceDown: true, immediate: true);
		}
		box.GetComponentInChildren<Animator>().Play("open", 0, 0f);
		AudioController.Instance.PlaySound3D("woodbox_open", MixerGroup.TableObjectsSFX, box.transform.position);
		yield return new WaitForSeconds(2f);
		Singleton<ViewManager>.Instance.SwitchToView(View.OpponentQueueCentered);
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
		SetCollidersEnabled(collidersEnabled: true);
		gamepadGrid.enabled = true;
		// Cleared just before waiting so a reward left from an earlier choice cannot end the wait
		// at once; the card callbacks are expected to set it.
		chosenReward = null;
		yield return new WaitUntil(() => chosenReward != null);
		// Detached from the box so the chosen card does not ride along when the box is closed and
		// slid away.
		chosenReward.transform.parent = null;
		Singleton<RuleBookController>.Instance.SetShown(shown: false);
		gamepadGrid.enabled = false;
		deckPile.MoveCardToPile(chosenReward, true);
		AddChosenCardToDeck();
		CleanupMushrooms();
		yield return new WaitForSeconds(0.5f);
		Singleton<ViewManager>.Instance.SwitchToView(View.Default);
		yield return new WaitForSeconds(0.5f);
		box.GetComponentInChildren<Animator>().Play("close", 0, 0f);
		AudioController.Instance.PlaySound3D("woodbox_close", MixerGroup.TableObjectsSFX, box.transform.position);
		yield return new WaitForSeconds(0.6f);
		// Cleanup happens only after the 0.6 s close animation, so the leftover cards vanish while
		// hidden by the lid.
		CleanUpCards();
		Tween.Position(box, startPos, 0.3f, 0f, Tween.EaseInOut);
		yield return new WaitForSeconds(0.3f);
		box.gameObject.SetActive(value: false);
		// The pile's cards are destroyed before the pile itself is deactivated, so that coroutine
		// is allowed to finish first.
		yield return StartCoroutine(deckPile.DestroyCards());
		deckPile.gameObject.SetActive(value: false);
		ProgressionData.SetMechanicLearned(MechanicsConcept.RareCards);
		if (RunState.Run.eyeState == EyeballState.Missing)
		{
			Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.SpecialCardSequence, new ChooseEyeballNodeData());
		}
		else
		{
			Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map);
		}
	}
}
