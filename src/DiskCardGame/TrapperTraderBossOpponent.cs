/*
 * Trapper/Trader boss opponent. The intro runs the shared boss intro, then applies brown-and-gold
 * table colours, starts the Trapper loops and mask, and spawns knife scenery. On its first life
 * loss, StartNewPhaseSequence plays the grizzly glitch for a save with at most one past run.
 * Otherwise it clears the board, returns the player's played pelts to hand, flips to the Trader
 * mask, swaps the knives for crates, and opens a card-for-pelt trade through TradeCardsForPelts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class TrapperTraderBossOpponent : Part1BossOpponent
{
	/// <summary>
	/// Created only in the second phase, just before the trade starts.
	/// </summary>
	private TradeCardsForPelts tradeForPelts;

	protected override string DefeatedPlayerDialogue => "You will make an exquisite pelt.";

	public override IEnumerator IntroSequence(EncounterData encounter)
	{
		AudioController.Instance.FadeOutLoop(0.75f);
		yield return base.IntroSequence(encounter);
		SetSceneEffectsShown(showEffects: true);
		yield return new WaitForSeconds(0.75f);
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		AudioController.Instance.SetLoopAndPlay("boss_trappertrader_ambient", 1);
		// Sets loop channel 1 to 0.25 volume with no fade time.
		AudioController.Instance.SetLoopVolume(0.25f, 0f, 1);
		yield return new WaitForSeconds(0.75f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperTraderPreIntro");
		yield return new WaitForSeconds(0.15f);
		LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Trapper);
		AudioController.Instance.SetLoopAndPlay("boss_trappertrader_base", 0);
		yield return new WaitForSeconds(1.5f);
		yield return FaceZoomSequence();
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperTraderIntro");
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		SpawnScenery("KnivesTableEffects");
		AudioController.Instance.PlaySound2D("trapper_knives_enter", MixerGroup.TableObjectsSFX, 0.75f, 0.1f);
		yield return new WaitForSeconds(1.25f);
	}

	protected override IEnumerator StartNewPhaseSequence()
	{
		// Saves with at most one past run get only the glitch; the rest of the phase change is
		// skipped.
		if (SaveManager.SaveFile.pastRuns.Count <= 1)
		{
			yield return GrizzlyGlitchSequence();
			yield break;
		}
		// Relies on sceneryObject still being the knife scenery spawned in the intro.
		sceneryObject.GetComponent<Animation>().Play("knives_table_exit");
		yield return new WaitForSeconds(0.25f);
		// Clearing the plan stops any remaining phase-one turns from being played.
		TurnPlan.Clear();
		yield return ClearBoardAndReturnPlayedPelts();
		yield return new WaitForSeconds(0.5f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperTraderPrePhase2");
		LeshyAnimationController.Instance.FlipMask(LeshyAnimationController.Mask.Trader);
		yield return new WaitForSeconds(2.75f);
		Singleton<ViewManager>.Instance.SwitchToView(View.BossCloseup, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.1f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperTraderPhase2");
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		// The knife scenery is destroyed only after its exit animation and the phase dialogue, and
		// crates are spawned in its place.
		DestroyScenery();
		SpawnScenery("CratesTableEffects");
		tradeForPelts = InstantiateBossBehaviour<TradeCardsForPelts>();
		yield return new WaitForSeconds(1.5f);
		yield return tradeForPelts.TradePhase(4, 4, 3, 2, "TrapperTraderPreTrade", "TrapperTraderPostTrade");
	}

	/// <summary>
	/// Opponent cards leave first, then the queue is cleared. Only player cards with the Pelt trait
	/// are removed and re-dealt to hand, from a point above the table. For example, a board holding
	/// two pelts and one other card gives two pelts back to hand and leaves the other card where it
	/// is.
	/// </summary>
	private IEnumerator ClearBoardAndReturnPlayedPelts()
	{
		foreach (CardSlot slot in Singleton<BoardManager>.Instance.OpponentSlotsCopy)
		{
			if (slot.Card != null)
			{
				slot.Card.ExitBoard(0.4f, Vector3.zero);
				yield return new WaitForSeconds(0.1f);
			}
		}
		yield return ClearQueue();
		List<CardInfo> playedPelts = new List<CardInfo>();
		foreach (CardSlot slot in Singleton<BoardManager>.Instance.PlayerSlotsCopy)
		{
			if (slot.Card != null && slot.Card.Info.HasTrait(Trait.Pelt))
			{
				// The card info is captured before ExitBoard, so the new hand cards are spawned
				// from the same info.
				playedPelts.Add(slot.Card.Info);
				slot.Card.ExitBoard(0.4f, Vector3.zero);
				yield return new WaitForSeconds(0.1f);
			}
		}
		yield return new WaitForSeconds(0.4f);
		foreach (CardInfo pelt in playedPelts)
		{
			yield return Singleton<PlayerHand>.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(pelt), new Vector3(0f, 8f, 2.5f), 0f);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Unlike the Prospector, only the table colours change here, with brown at half alpha for one
	/// of them; hiding the effects resets the colours.
	/// </summary>
	protected override void SetSceneEffectsShown(bool showEffects)
	{
		if (showEffects)
		{
			Color color = GameColors.Instance.brown;
			color.a = 0.5f;
			Singleton<TableVisualEffectsManager>.Instance.ChangeTableColors(GameColors.Instance.darkGold, GameColors.Instance.gold, GameColors.Instance.lightBrown, color, GameColors.Instance.brown, GameColors.Instance.lightBrown, GameColors.Instance.gray, GameColors.Instance.gray, GameColors.Instance.lightGray);
		}
		else
		{
			Singleton<TableVisualEffectsManager>.Instance.ResetTableColors();
		}
	}
}
