/*
 * Runs the disk-drive flow that gemifies one card. It offers deck cards that carry no gemify mod,
 * supplies a single gemify mod as the only choice, and plays a gem-drone animation around the base
 * drive steps. EnterDiskDrive lowers the drone from four units above the resting spot recorded in
 * Awake. ExitDiskDrive raises it back and deactivates it when that tween ends. On the first run a
 * tutorial dialogue replaces the base pre-selection dialogue, and PreEjectSequence rigs the chosen
 * card into upcoming draws before marking the mechanic learned.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class AttachGemSequencer : DiskDriveModSequencer
	{
		private Vector3 GemsModuleOffBoardPos
		{
			get
			{
				return this.gemsModuleBasePos + Vector3.up * 4f;
			}
		}

		private void Awake()
		{
			// Captured once before any sequence moves the drone, so every later tween returns to
			// this exact spot.
			this.gemsModuleBasePos = this.gemsDrone.transform.position;
			// Fixed preview mod (+1 attack, +2 health, -1 energy) used only to render the details
			// face in ShowDetailsOnScreen; the offered choice is the separate gemify mod.
			this.dummyMod = new CardModificationInfo();
			this.dummyMod.attackAdjustment = 1;
			this.dummyMod.healthAdjustment = 2;
			this.dummyMod.energyCostAdjustment = -1;
		}

		protected override IEnumerator PreSelectionDialogueSequence()
		{
			// The tutorial dialogue plays until PreEjectSequence marks the mechanic learned, so it
			// shows on every visit before the first completed gemify.
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3AttachGem))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialAttachGem", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			else
			{
				yield return base.PreSelectionDialogueSequence();
			}
			yield break;
		}

		protected override IEnumerator EnterDiskDrive()
		{
			this.gemsDrone.SetActive(true);
			// Gems go dark and the drone jumps off-board first, so the one-second descent always
			// starts from the same height with the hum fading in from silence.
			this.gemsModule.SetAllGemsOn(false, true);
			this.gemsDrone.transform.position = this.GemsModuleOffBoardPos;
			Tween.Position(this.gemsDrone.transform, this.gemsModuleBasePos, 1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			this.droneAudio.volume = 0f;
			AudioController.Instance.FadeSourceVolume(this.droneAudio, 1f, 0.5f, true);
			// A 0.7 s wait lets most of the one-second descent play before the base drive entry
			// begins.
			yield return new WaitForSeconds(0.7f);
			yield return base.EnterDiskDrive();
			yield return new WaitForSeconds(0.2f);
			// Gems light only after the base entry has finished, plus a 0.2 s pause.
			this.gemsModule.SetAllGemsOn(true, false);
			yield break;
		}

		protected override IEnumerator ExitDiskDrive()
		{
			// The completion callback hides the drone after the one-second rise, but the base exit
			// starts after only 0.4 s, so the two overlap.
			Tween.Position(this.gemsDrone.transform, this.GemsModuleOffBoardPos, 1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate()
			{
				this.gemsDrone.SetActive(false);
			}, true);
			AudioController.Instance.FadeSourceVolume(this.droneAudio, 0f, 0.5f, true);
			yield return new WaitForSeconds(0.4f);
			yield return base.ExitDiskDrive();
			yield break;
		}

		protected override IEnumerator PreEjectSequence()
		{
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3AttachGem))
			{
				// The card is rigged before the mechanic is marked learned, so only the first
				// gemify ever adds a card to the rigged draws.
				Part3SaveData.Data.riggedDraws.Add(this.selectedCard.Info.name);
				ProgressionData.SetMechanicLearned(MechanicsConcept.Part3AttachGem);
			}
			yield return new WaitForSeconds(0.3f);
			this.gemsModule.SetAllGemsOn(false, false);
			yield return new WaitForSeconds(0.5f);
			AudioController.Instance.PlaySound3D("gems_drone_select", MixerGroup.TableObjectsSFX, this.gemsModule.transform.position, 1f, 0f, null, null, null, null, false).spatialBlend = 0.5f;
			// Three passes over gem types 0 to 2, each step faster: waits of 0.2, 0.15 and 0.1 s
			// per gem, 1.35 s in total.
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					// Clearing all gems before lighting one keeps a single gem on at each step.
					this.gemsModule.SetAllGemsOn(false, true);
					this.gemsModule.SetGemOn((GemType)j, true, true);
					yield return new WaitForSeconds(0.2f - (float)i * 0.05f);
				}
			}
			this.gemsModule.SetAllGemsOn(false, true);
			yield return new WaitForSeconds(0.2f);
			this.gemsModule.SetAllGemsOn(true, false);
			Tween.Shake(this.gemsDrone.transform, this.gemsDrone.transform.localPosition, Vector3.one * 0.1f, 0.15f, 0f, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(1f);
			Tween.Shake(this.gemsDrone.transform, this.gemsDrone.transform.localPosition, Vector3.one * 0.1f, 0.15f, 0f, Tween.LoopType.None, null, null, true);
			this.diskDrive.JostlePlugged();
			yield return new WaitForSeconds(1f);
			yield break;
		}

		protected override string GetCompletedDialogueId(CardInfo moddedCard)
		{
			return "AttachGemCompleted";
		}

		protected override List<CardInfo> GetValidCardsFromDeck()
		{
			List<CardInfo> list = new List<CardInfo>(Part3SaveData.Data.deck.Cards);
			// Any card already holding a gemify mod is dropped, so this sequencer never offers a
			// card a second gemify.
			list.RemoveAll((CardInfo c) => c.Mods.Exists((CardModificationInfo m) => m.gemify));
			return list;
		}

		protected override void UpdateModChoices(CardInfo selectedCard)
		{
			// Built lazily once; each call copies it into a new list, though the single mod object
			// inside is shared between calls.
			if (this.modList == null)
			{
				this.modList = new List<CardModificationInfo>
				{
					new CardModificationInfo
					{
						gemify = true
					}
				};
			}
			this.currentValidModChoices = new List<CardModificationInfo>(this.modList);
		}

		/// <summary>
		/// Left empty, so hovering a mod changes nothing on screen.
		/// </summary>
		protected override void DisplayMod(CardModificationInfo mod, bool fromCursorExit = false)
		{
		}

		protected override void OnStartModSelection()
		{
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.GemifyIcons, true, true);
		}

		protected override void ShowOverviewOnScreen()
		{
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.GemifyIcons, false, true);
		}

		protected override void ShowDetailsOnScreen()
		{
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.GemifyDetails, false, true).GetComponent<P03AddModFace>().DisplayCardWithMod(this.selectedCard.Info, this.dummyMod);
		}

		[SerializeField]
		private GameObject gemsDrone;

		[SerializeField]
		private GemsModule gemsModule;

		[SerializeField]
		private AudioSource droneAudio;

		private Vector3 gemsModuleBasePos;

		private List<CardModificationInfo> modList;

		private CardModificationInfo dummyMod;
	}
}
