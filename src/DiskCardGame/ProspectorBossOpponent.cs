/*
 * Prospector boss opponent. Its intro wraps the shared boss intro with the Prospector loops,
 * forest scenery, the mask, and the pick-axe behaviour. On its first life loss,
 * StartNewPhaseSequence locks the view, has the pick-axe strike every occupied player slot, clears
 * the queue and swaps to the second blueprint. Its scene effects trade dust particles for fog and
 * seafoam table colours, and restore them when hidden.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame;

public class ProspectorBossOpponent : Part1BossOpponent
{
	/// <summary>
	/// Created in IntroSequence; StrikeGoldSequence relies on it already existing.
	/// </summary>
	private PickAxeSlam pickAxeSlam;

	protected override string DefeatedPlayerDialogue => "More gold for me!";

	public override IEnumerator IntroSequence(EncounterData encounter)
	{
		// Fades out the running loop before the shared intro also fades the map's ambient audio.
		AudioController.Instance.FadeOutLoop(0.75f);
		yield return base.IntroSequence(encounter);
		// The base track and the ambient track play on loop channels 0 and 1 at the same time.
		AudioController.Instance.SetLoopAndPlay("boss_prospector_base", 0);
		AudioController.Instance.SetLoopAndPlay("boss_prospector_ambient", 1);
		SpawnScenery("ForestTableEffects");
		yield return new WaitForSeconds(0.5f);
		AudioController.Instance.PlaySound2D("prospector_trees_enter", MixerGroup.TableObjectsSFX, 0.2f);
		yield return new WaitForSeconds(0.25f);
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(1.25f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ProspectorPreIntro");
		yield return new WaitForSeconds(0.15f);
		LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Prospector);
		yield return new WaitForSeconds(1.5f);
		yield return FaceZoomSequence();
		// The voice-over is added only on runs after Leshy has been defeated.
		if (StoryEventsData.EventCompleted(StoryEvent.LeshyDefeated))
		{
			VoiceOverPlayer.Instance.PlayVoiceOver("Ugh, I'm so sick of this boss.", "VO_sickofboss", VoiceOverPlayer.VOCameraAnim.MediumRefocus, StoryEvent.LukeVOSickOfBoss);
		}
		// The pick-axe behaviour is created before the intro dialogue and stays in place for the
		// phase change.
		pickAxeSlam = InstantiateBossBehaviour<PickAxeSlam>();
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ProspectorIntro");
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}

	protected override IEnumerator StartNewPhaseSequence()
	{
		// The view stays locked through the strikes, the queue clear and the blueprint swap, and
		// is unlocked only at the end.
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		yield return StrikeGoldSequence();
		yield return ClearQueue();
		yield return ReplaceBlueprint("ProspectorBossP2");
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}

	private IEnumerator StrikeGoldSequence()
	{
		// Occupied slots are counted first only to choose between the gold lines and the no-gold
		// line.
		int occupiedSlotCount = 0;
		foreach (CardSlot slot in Singleton<BoardManager>.Instance.PlayerSlotsCopy)
		{
			if (slot.Card != null)
			{
				occupiedSlotCount++;
			}
		}
		if (occupiedSlotCount > 0)
		{
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("THAR'S GOLD IN THEM CARDS!", -0.65f, 0.4f);
			foreach (CardSlot slot in Singleton<BoardManager>.Instance.PlayerSlotsCopy)
			{
				if (slot.Card != null)
				{
					// Each strike is awaited in turn, and the lock is set again after every strike
					// so the view stays locked for the rest of the loop.
					yield return pickAxeSlam.StrikeCardSlot(slot);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				}
			}
			yield return new WaitForSeconds(0.1f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("G-G-GOLD! I'VE STRUCK GOLD!", -0.65f, 0.4f);
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("N-... NO GOLD?", -0.65f, 0.4f);
	}

	/// <summary>
	/// Dust particles are the inverse of the effects: off while fog is shown. Fog alpha starts at 0
	/// and tweens to 0.3 over 2 seconds, and one table colour uses dark seafoam at half alpha.
	/// </summary>
	protected override void SetSceneEffectsShown(bool showEffects)
	{
		Singleton<TableVisualEffectsManager>.Instance.SetDustParticlesActive(!showEffects);
		Singleton<TableVisualEffectsManager>.Instance.SetFogPlaneShown(showEffects);
		Singleton<CameraEffects>.Instance.SetFogEnabled(showEffects);
		if (showEffects)
		{
			Singleton<CameraEffects>.Instance.SetFogAlpha(0f);
			Singleton<CameraEffects>.Instance.TweenFogAlpha(0.3f, 2f);
			Color color = GameColors.Instance.darkSeafoam;
			color.a = 0.5f;
			Singleton<TableVisualEffectsManager>.Instance.ChangeTableColors(GameColors.Instance.seafoam, GameColors.Instance.limeGreen, GameColors.Instance.glowSeafoam, color, GameColors.Instance.darkSeafoam, GameColors.Instance.glowSeafoam, GameColors.Instance.gray, GameColors.Instance.gray, GameColors.Instance.lightGray);
		}
		else
		{
			Singleton<TableVisualEffectsManager>.Instance.ResetTableColors();
		}
	}
}
