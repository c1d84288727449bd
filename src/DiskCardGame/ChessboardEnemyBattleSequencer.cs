/*
 * Scripts dialogue and the loss sequence for this battle. At the player's upkeep it plays the
 * intro dialogue once. Before cleanup, a win plays a one-time victory line with the camera locked.
 * A loss locks input, glitches away each board card and then each hand card 0.1 s apart, glitches
 * the rule book, plays a closing line and hands off to the Grimora flow manager's end-scene
 * sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace DiskCardGame;

public class ChessboardEnemyBattleSequencer : SpecialBattleSequencer
{
	public override IEnumerator PlayerUpkeep()
	{
		if (!DialogueEventsData.EventIsPlayed(INTRO_DIALOGUE_ID))
		{
			yield return new WaitForSeconds(0.5f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(INTRO_DIALOGUE_ID, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
		}
		yield break;
	}

	public override IEnumerator PreCleanUp()
	{
		if (!Singleton<TurnManager>.Instance.PlayerWon)
		{
			AudioController.Instance.FadeOutLoop(3f, Array.Empty<int>());
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			Singleton<PlayerHand>.Instance.PlayingLocked = true;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
			// Draw pile and opponent cleanup run as separate coroutines and are not awaited, so
			// they overlap the glitch sequence.
			base.StartCoroutine(Singleton<CardDrawPiles>.Instance.CleanUp());
			base.StartCoroutine(Singleton<TurnManager>.Instance.Opponent.CleanUp());
			// Requires the board manager to be a BoardManager3D; the as-cast yields null for any
			// other type and the call would then fail.
			yield return (Singleton<BoardManager>.Instance as BoardManager3D).HideSlots();
			foreach (PlayableCard boardCard in Singleton<BoardManager>.Instance.CardsOnBoard)
			{
				this.GlitchOutCard(boardCard);
				yield return new WaitForSeconds(0.1f);
			}
			foreach (PlayableCard handCard in Singleton<PlayerHand>.Instance.CardsInHand)
			{
				this.GlitchOutCard(handCard);
				yield return new WaitForSeconds(0.1f);
			}
			Singleton<PlayerHand>.Instance.SetShown(false, false);
			yield return new WaitForSeconds(0.75f);
			Singleton<TableRuleBook>.Instance.enabled = false;
			GlitchOutAssetEffect.GlitchModel(Singleton<TableRuleBook>.Instance.transform, false, true);
			yield return new WaitForSeconds(0.75f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("RoyalBossDeleted", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield return new WaitForSeconds(0.5f);
			Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			yield return (Singleton<GameFlowManager>.Instance as GrimoraGameFlowManager).EndSceneSequence();
		}
		else if (!DialogueEventsData.EventIsPlayed(BATTLEWON_DIALOGUE_ID))
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			yield return new WaitForSeconds(0.5f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(BATTLEWON_DIALOGUE_ID, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
		}
		yield break;
	}

	private void GlitchOutCard(PlayableCard c)
	{
		(c.Anim as GravestoneCardAnimationController).PlayGlitchOutAnimation();
		// The card object is destroyed 0.25 s after its glitch animation starts.
		UnityEngine.Object.Destroy(c.gameObject, 0.25f);
	}

	private const string INTRO_DIALOGUE_ID = "FinaleGrimoraBattleStart";

	private const string BATTLEWON_DIALOGUE_ID = "FinaleGrimoraBattleWon";
}
