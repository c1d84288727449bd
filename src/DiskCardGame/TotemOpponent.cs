/*
 * Part one opponent that brings a totem to the table. The intro spawns the totem, plays its
 * assembly with table thumps, tints the table red, starts a looping noise and explains totems the
 * first time; the outro reverses this and destroys the totem. While the totem stands, queued cards
 * of its top piece's tribe glow red and gain the ability named by its bottom piece. The totem
 * field is set only in IntroSequence, so ModifyQueuedCard and OutroSequence rely on the intro
 * having run first.
 */
using System;
using System.Collections;
using GBC;
using UnityEngine;

namespace DiskCardGame
{
	public class TotemOpponent : Part1Opponent
	{
		private OpponentTotem totem;

		public override IEnumerator IntroSequence(EncounterData encounter)
		{
			GameObject totemObj = UnityEngine.Object.Instantiate<GameObject>(ResourceBank.Get<GameObject>("Prefabs/Items/CompositeTotem_Opponent"), base.transform);
			totem = totemObj.GetComponent<OpponentTotem>();
			AudioController.Instance.SetLoopVolume(0.5f, 0.5f, 0);
			yield return new WaitForSeconds(0.15f);
			Singleton<ViewManager>.Instance.SwitchToView(View.OpponentTotem, false, true);
			yield return new WaitForSeconds(0.3f);
			Singleton<OpponentAnimationController>.Instance.SetLookTarget(totem.transform, Vector3.up * 2f + Vector3.back * 2f);
			totem.SetData(encounter.opponentTotem);
			// The waits after this add up to 1.75 seconds (0.166 + 0.166 + 1.418) before the totem
			// lights up, with a thump after each of the first two.
			totem.Anim.Play("slow_assemble", 0, 0f);
			yield return new WaitForSeconds(0.166f);
			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.1f);
			yield return new WaitForSeconds(0.166f);
			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.1f);
			yield return new WaitForSeconds(1.418f);
			totem.ShowHighlighted(true, true);
			totem.SetEffectsActive(true);
			// The noise loop plays on loop index 1, which OutroSequence stops.
			AudioController.Instance.SetLoopAndPlay("red_noise", 1, true);
			AudioController.Instance.SetLoopVolumeImmediate(0.3f, 1);
			AudioController.Instance.PlaySound2D("metal_object_up#2", MixerGroup.TableObjectsSFX, 1f, 0.25f, null, null, null, null, false);
			SetSceneEffectsShown(true);
			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.2f);
			// Explained only until OpponentTotems is marked learned; later battles wait one second
			// instead.
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.OpponentTotems))
			{
				yield return new WaitForSeconds(0.4f);
				yield return TextDisplayer.Instance.ShowUntilInput("Behold my totem. It inscribes my [c:bR]Canine[c:] cards with the [c:bR]Airborne[c:] sigil.", -2f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentTotems);
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.25f);
			// Unlocks the view and clears the look target that was set toward the totem earlier in
			// this sequence.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<OpponentAnimationController>.Instance.ClearLookTarget();
		}

		public override IEnumerator OutroSequence(bool wasDefeated)
		{
			yield return new WaitForSeconds(0.5f);
			// Mirrors the intro: the view and look target move to the totem, then it disassembles
			// with one thump after 0.333 seconds.
			Singleton<ViewManager>.Instance.SwitchToView(View.OpponentTotem, false, true);
			yield return new WaitForSeconds(0.5f);
			Singleton<OpponentAnimationController>.Instance.SetLookTarget(totem.transform, Vector3.up * 2f + Vector3.back * 2f);
			totem.Anim.Play("slow_disassemble", 0, 0f);
			yield return new WaitForSeconds(0.333f);
			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.1f);
			totem.ShowHighlighted(false, true);
			totem.SetEffectsActive(false);
			SetSceneEffectsShown(false);
			AudioController.Instance.PlaySound2D("metal_object_up#2", MixerGroup.TableObjectsSFX, 1f, 0.25f, null, null, null, null, false);
			AudioController.Instance.StopLoop(1);
			AudioController.Instance.SetLoopVolume(1f, 0.25f, 0, true);
			yield return new WaitForSeconds(0.7f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			// Destroyed only after the view has moved away from it.
			UnityEngine.Object.Destroy(totem.gameObject);
			yield return new WaitForSeconds(0.15f);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<OpponentAnimationController>.Instance.ClearLookTarget();
		}

		protected override void ModifyQueuedCard(PlayableCard card)
		{
			if (card.Info.IsOfTribe(totem.TotemItemData.top.prerequisites.tribe))
			{
				// The red glow is reapplied on every call, but the fromTotem flag lets a card gain
				// the ability only once.
				card.StatsLayer.SetEmissionColor(GameColors.Instance.glowRed);
				if (!card.TemporaryMods.Exists((CardModificationInfo x) => x.fromTotem))
				{
					CardModificationInfo cardModificationInfo = new CardModificationInfo();
					cardModificationInfo.abilities.Add(totem.TotemItemData.bottom.effectParams.ability);
					cardModificationInfo.fromTotem = true;
					card.AddTemporaryMod(cardModificationInfo);
				}
			}
		}

		private void SetSceneEffectsShown(bool showEffects)
		{
			// Dust particles are hidden while the red scene effects show and return when the
			// effects are removed.
			Singleton<TableVisualEffectsManager>.Instance.SetDustParticlesActive(!showEffects);
			if (showEffects)
			{
				Color color = GameColors.Instance.darkRed;
				// Two of the colors are copied at half alpha before being passed on.
				color.a = 0.5f;
				Color darkToTreeLight2 = GameColors.Instance.brownOrange;
				darkToTreeLight2.a = 0.5f;
				Singleton<TableVisualEffectsManager>.Instance.ChangeTableColors(GameColors.Instance.glowRed, GameColors.Instance.orange, GameColors.Instance.glowRed, color, GameColors.Instance.darkRed, GameColors.Instance.glowRed, darkToTreeLight2, GameColors.Instance.brownOrange, GameColors.Instance.glowRed);
			}
			else
			{
				Singleton<TableVisualEffectsManager>.Instance.ResetTableColors();
			}
		}
	}
}
