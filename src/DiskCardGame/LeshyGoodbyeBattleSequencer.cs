/*
 * Scripts a special farewell battle: it builds the opponent's turn plan from a fixed blueprint,
 * plays a timed intro before the board is set, then drives dialogue from PlayerPostDraw by turn
 * number until turn 12 runs EndSceneSequence. That sequence removes table objects, cards and the
 * opponent's head and arm with glitch effects, fades to black, waits out command-line text, marks
 * the story event complete and loads the next scene. Scale damage ends once the balance reaches 5
 * in the attacker's favour: the scales are destroyed and their reference cleared, which turns
 * PreventDamageAddedToScales on. Two one-shot flags limit the card-played and card-died reactions
 * to once each, and each dialogue step locks the camera first and unlocks it afterwards.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class LeshyGoodbyeBattleSequencer : SpecialBattleSequencer
{
	/// <summary>
	/// Set by OnOtherCardResolve, after which RespondsToOtherCardResolve returns false, so the
	/// merged-card dialogue plays at most once per sequencer.
	/// </summary>
	private bool playedCardResolveDialogue;

	/// <summary>
	/// Same one-shot role for the opponent card death dialogue.
	/// </summary>
	private bool playedCardDiedDialogue;

	/// <summary>
	/// True once the Scales reference has been cleared by DamageAddedToScale or EndSceneSequence,
	/// so damage stops being routed to scales that were destroyed.
	/// </summary>
	public override bool PreventDamageAddedToScales => Singleton<LifeManager>.Instance.Scales == null;

	public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
	{
		EncounterData encounterData = new EncounterData();
		EncounterBlueprintData encounterBlueprintData = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Finale/Leshy_Goodbye");
		// Only the opponent turn plan is filled in; every other EncounterData field keeps its
		// default.
		encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(encounterBlueprintData, 5, removeLockedCards: false);
		return encounterData;
	}

	public override IEnumerator PreBoardSetup()
	{
		// The null-conditional skips this step when no deletion window manager instance exists.
		FinaleDeletionWindowManager.instance?.ProgressToCompletion(0.75f, 250f);
		// The camera stays locked through the intro and is unlocked at the end of PlayerPostDraw.
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		LeshyAnimationController.Instance.PlayHeadAnim("eyesclosed");
		yield return new WaitForSeconds(5f);
		AudioController.Instance.SetLoopAndPlay("finaleleshy_ambience", 1, loopPrevious: false, startSilent: true);
		yield return new WaitForSeconds(0.3f);
		LeshyAnimationController.Instance.SetHeadTrigger("open_eyes");
		yield return new WaitForSeconds(2.5f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyIntro1");
		yield return new WaitForSeconds(1f);
	}

	public override IEnumerator PlayerPostDraw()
	{
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		// Each check is independent, but because the turn numbers differ, at most one branch runs
		// per turn; turns without a match just unlock the camera.
		if (Singleton<TurnManager>.Instance.TurnNumber == 1)
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyIntro2");
		}
		if (Singleton<TurnManager>.Instance.TurnNumber == 2)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
			// The candle holder is always removed on turn 2, but its dialogue only plays if the
			// scales are still present.
			GlitchOutAssetEffect.GlitchModel(Singleton<CandleHolder>.Instance.transform, reappear: false, destroy: true);
			if (Singleton<LifeManager>.Instance.Scales != null)
			{
				yield return new WaitForSeconds(1.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyCandleHolder");
			}
		}
		if (Singleton<TurnManager>.Instance.TurnNumber == 5)
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyMidGame1");
		}
		if (Singleton<TurnManager>.Instance.TurnNumber == 7)
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyMidGame2");
		}
		if (Singleton<TurnManager>.Instance.TurnNumber == 9)
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyMidGame3");
		}
		if (Singleton<TurnManager>.Instance.TurnNumber == 12)
		{
			yield return EndSceneSequence();
		}
		// Runs after every branch, including after the turn 12 end sequence has returned.
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}

	public override IEnumerator DamageAddedToScale(int amount, bool playerIsAttacker)
	{
		// A hit only removes the scales if it moves the balance to 5 or more toward the attacking
		// side; for example, a player hit leaving Balance at 5 qualifies, while an opponent hit
		// needs Balance at -5 or lower.
		bool playerTippedScales = playerIsAttacker && Singleton<LifeManager>.Instance.Balance >= 5;
		bool playerIsNotAttacker = !playerIsAttacker && Singleton<LifeManager>.Instance.Balance <= -5;
		if ((playerTippedScales || playerIsNotAttacker) && Singleton<LifeManager>.Instance.Scales != null)
		{
			GlitchOutAssetEffect.GlitchModel(Singleton<LifeManager>.Instance.Scales.transform, reappear: false, destroy: true);
			// Clearing the reference makes PreventDamageAddedToScales true from now on, and it
			// also stops this branch from running again.
			Singleton<LifeManager>.Instance.ClearScalesReference();
			// Both damage totals drop to 0 at the same time, so no leftover count carries past the
			// scales' removal.
			Singleton<LifeManager>.Instance.PlayerDamage = (Singleton<LifeManager>.Instance.OpponentDamage = 0);
			yield return new WaitForSeconds(2.5f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyScalesGone");
		}
	}

	public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
	{
		// Only player cards (not opponent cards) whose info carries a card-merge mod qualify, and
		// only until the dialogue has played once.
		if (!playedCardResolveDialogue && otherCard != null && !otherCard.OpponentCard)
		{
			return otherCard.Info.HasModFromCardMerge();
		}
		return false;
	}

	public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
	{
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		playedCardResolveDialogue = true;
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyCardPlayed");
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}

	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		// Reacts only to opponent cards dying from turn 6 onward, and only once.
		if (!playedCardDiedDialogue && card != null && card.OpponentCard)
		{
			return Singleton<TurnManager>.Instance.TurnNumber >= 6;
		}
		return false;
	}

	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		playedCardDiedDialogue = true;
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyCardDied");
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}

	private IEnumerator EndSceneSequence()
	{
		// Input is cut and the view locked before any teardown, so the player can no longer
		// interact while objects are being destroyed.
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: true);
		AudioController.Instance.StopLoop(1);
		GlitchOutAssetEffect.GlitchModel((Singleton<BoardManager>.Instance as BoardManager3D).Bell.transform, reappear: false, destroy: true);
		yield return new WaitForSeconds(0.2f);
		GlitchOutAssetEffect.GlitchModel(Singleton<ItemsManager>.Instance.transform, reappear: false, destroy: true);
		if (Singleton<LifeManager>.Instance.Scales != null)
		{
			yield return new WaitForSeconds(0.25f);
			GlitchOutAssetEffect.GlitchModel(Singleton<LifeManager>.Instance.Scales.transform, reappear: false, destroy: true);
			Singleton<LifeManager>.Instance.ClearScalesReference();
		}
		yield return new WaitForSeconds(1f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyEnd1");
		Singleton<RuleBookController>.Instance.SetShown(shown: false);
		GlitchOutAssetEffect.GlitchModel(Singleton<TableRuleBook>.Instance.transform, reappear: false, destroy: true);
		yield return new WaitForSeconds(0.25f);
		// Board cards, then queued opponent cards, then cards in hand each lose interaction and
		// glitch out one after another, 0.1 seconds apart.
		foreach (PlayableCard cardOnBoard in Singleton<BoardManager>.Instance.CardsOnBoard)
		{
			cardOnBoard.SetInteractionEnabled(enabled: false);
			(cardOnBoard.Anim as PaperCardAnimationController).PlayGlitchOutAnimation();
			yield return new WaitForSeconds(0.1f);
		}
		foreach (PlayableCard card in Singleton<TurnManager>.Instance.Opponent.Queue)
		{
			card.SetInteractionEnabled(enabled: false);
			(card.Anim as PaperCardAnimationController).PlayGlitchOutAnimation();
			yield return new WaitForSeconds(0.1f);
		}
		foreach (PlayableCard currentlyHeldCard in Singleton<PlayerHand>.Instance.CardsInHand)
		{
			currentlyHeldCard.SetInteractionEnabled(enabled: false);
			(currentlyHeldCard.Anim as PaperCardAnimationController).PlayGlitchOutAnimation();
			yield return new WaitForSeconds(0.1f);
		}
		// The hand cleanup is awaited only after every card animation has started.
		yield return Singleton<PlayerHand>.Instance.CleanUp();
		Singleton<RuleBookController>.Instance.SetShown(shown: false);
		yield return new WaitForSeconds(2f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GoodbyeLeshyEnd2");
		// Draw piles and board are cleaned up in parallel coroutines; only the resources cleanup
		// is awaited before the handshake.
		StartCoroutine(Singleton<CardDrawPiles>.Instance.CleanUp());
		StartCoroutine(Singleton<BoardManager>.Instance.CleanUp());
		yield return Singleton<ResourcesManager>.Instance.CleanUp();
		LeshyAnimationController.Instance.LeftArm.PlayAnimation("handshake_offer");
		yield return new WaitForSeconds(2f);
		// Blocks until the handshake is taken.
		yield return LeshyAnimationController.Instance.LeftArm.WaitForHandshake();
		LeshyAnimationController.Instance.LeftArm.SetTrigger("accept_handshake");
		yield return new WaitForSeconds(1.3f);
		Transform leshyArm = LeshyAnimationController.Instance.LeftArm.transform;
		for (int i = 0; i < leshyArm.childCount; i++)
		{
			// Only children that have a Renderer are glitched; other children of the arm are
			// skipped.
			if (leshyArm.GetChild(i).GetComponent<Renderer>() != null)
			{
				GlitchOutAssetEffect.GlitchModel(leshyArm.GetChild(i), reappear: true, destroy: true);
			}
		}
		GlitchOutAssetEffect.GlitchModel(LeshyAnimationController.Instance.Head, reappear: false, destroy: true);
		LeshyAnimationController.Instance.enabled = false;
		yield return new WaitForSeconds(1f);
		Singleton<InteractionCursor>.Instance.SetHidden(hidden: true);
		yield return new WaitForSeconds(3f);
		AudioController.Instance.FadeOutLoop(6f, 0);
		yield return new WaitForSeconds(2f);
		// The overlay is set to black at zero alpha, a frame passes, and then its intensity rises
		// to 1 at a speed of 0.3.
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(Color.black);
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(0f);
		yield return new WaitForEndOfFrame();
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 0.3f);
		yield return new WaitForSeconds(4f);
		GlitchOutAssetEffect.GlitchModel(Singleton<TableVisualEffectsManager>.Instance.Table, reappear: false, destroy: true);
		CommandLineTextDisplayer commandLineText = Singleton<UIManager>.Instance.GetComponentInChildren<CommandLineTextDisplayer>(includeInactive: true);
		commandLineText.gameObject.SetActive(value: true);
		// Waiting for the segment to start before waiting for it to end stops the WaitWhile from
		// passing at once, before playback has begun.
		yield return new WaitUntil(() => commandLineText.PlayingSegment);
		yield return new WaitWhile(() => commandLineText.PlayingSegment);
		// The story event is marked complete before the next scene starts loading.
		StoryEventsData.SetEventCompleted(StoryEvent.FinaleCabinCompleted);
		AsyncOperation loadingOp = SceneLoader.StartAsyncLoad("finale_magnificus");
		// Automatic scene activation is turned off, and activation is left to
		// SceneLoader.CompleteAsyncLoad.
		loadingOp.allowSceneActivation = false;
		SceneLoader.CompleteAsyncLoad(loadingOp);
	}
}
