/*
 * Sets up the disk-drive modification flow to grant the Transformer ability, offering one choice
 * per beast card. When the drive enters, a cage drone descends from 4 units above its scene
 * position and its audio fades in. On exit the drone rises and is deactivated. The three mod
 * choices are built lazily from the first three beastCards and cached. currentModIndex selects the
 * mod, the beast card, the decal sprite and the portrait, so beastCards and beastDecals must stay
 * in the same order. The tutorial flag is set in PreEjectSequence, which runs only after a mod has
 * been chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class CreateTransformerSequencer : DiskDriveModSequencer
	{
		/// <summary>
		/// This is 4 units above the base position captured in Awake, so Awake must run before the
		/// drive enters.
		/// </summary>
		private Vector3 CageDroneOffBoardPos
		{
			get
			{
				return this.cageDroneBasePos + Vector3.up * 4f;
			}
		}

		private void Awake()
		{
			this.cageDroneBasePos = this.cageDrone.transform.position;
		}

		protected override IEnumerator PreSelectionDialogueSequence()
		{
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3CreateTransformer))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialCreateTransformer", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			else
			{
				yield return base.PreSelectionDialogueSequence();
			}
			yield break;
		}

		protected override IEnumerator EnterDiskDrive()
		{
			// The cage eyes are shown here and hidden again in PreEjectSequence.
			this.cageEyes.ForEach(delegate(GameObject x)
			{
				x.SetActive(true);
			});
			this.cageDrone.SetActive(true);
			this.cageDrone.transform.position = this.CageDroneOffBoardPos;
			// Both sources start at volume 0 and fade to 1 over 0.5 s, so they do not start
			// abruptly.
			this.beastsAudio.enabled = true;
			this.beastsAudio.volume = 0f;
			this.droneAudio.volume = 0f;
			AudioController.Instance.FadeSourceVolume(this.beastsAudio, 1f, 0.5f, true);
			AudioController.Instance.FadeSourceVolume(this.droneAudio, 1f, 0.5f, true);
			Tween.Position(this.cageDrone.transform, this.cageDroneBasePos, 1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.1f);
			// The drone's 1 s descent is still running when the base drive entry starts 0.1 s
			// later.
			yield return base.EnterDiskDrive();
			yield return new WaitForSeconds(0.2f);
			yield break;
		}

		protected override IEnumerator ExitDiskDrive()
		{
			// The drone is only deactivated in the tween's completion callback, after its 1 s
			// rise. The base exit starts after 0.4 s, so the two overlap.
			Tween.Position(this.cageDrone.transform, this.CageDroneOffBoardPos, 1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate()
			{
				this.cageDrone.SetActive(false);
			}, true);
			AudioController.Instance.FadeSourceVolume(this.droneAudio, 0f, 0.5f, true);
			yield return new WaitForSeconds(0.4f);
			yield return base.ExitDiskDrive();
			yield break;
		}

		protected override IEnumerator PreEjectSequence()
		{
			// The flag is marked learned before the card is ejected. OnStartModSelection checks it
			// earlier, so the beast prompt shows only before the first completed transform.
			ProgressionData.SetMechanicLearned(MechanicsConcept.Part3CreateTransformer);
			yield return new WaitForSeconds(2f);
			// A short shake of magnitude 0.1 for 0.15 s marks the beast being sealed in, together
			// with the end sound and the drive jostle.
			Tween.Shake(this.cageDrone.transform, this.cageDrone.transform.localPosition, Vector3.one * 0.1f, 0.15f, 0f, Tween.LoopType.None, null, null, true);
			this.cageEyes.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			this.beastsAudio.enabled = false;
			AudioController.Instance.PlaySound3D("beastcage_end", MixerGroup.TableObjectsSFX, this.cageDrone.transform.position, 1f, 0f, null, null, null, null, false);
			this.diskDrive.JostlePlugged();
			yield return new WaitForSeconds(1.5f);
			yield break;
		}

		protected override List<CardInfo> GetValidCardsFromDeck()
		{
			List<CardInfo> cardsFromDeck = new List<CardInfo>(Part3SaveData.Data.deck.Cards);
			// Cards that already have Transformer are excluded, and so are cards with four or more
			// abilities. For example, a card with abilities A, B, C and D is not offered.
			cardsFromDeck.RemoveAll((CardInfo x) => x.HasAbility(Ability.Transformer) || x.Abilities.Count >= 4);
			return cardsFromDeck;
		}

		protected override void UpdateModChoices(CardInfo selectedCard)
		{
			// The mods are built once and reused on every pass of the selection loop. This
			// requires at least three beastCards, in the same order as beastDecals.
			if (this.beastMods == null)
			{
				CardModificationInfo redableBeastMod = new CardModificationInfo();
				redableBeastMod.abilities.Add(Ability.Transformer);
				redableBeastMod.transformerBeastCardId = this.beastCards[0].name;
				CardModificationInfo gollyBeastMod = new CardModificationInfo();
				gollyBeastMod.abilities.Add(Ability.Transformer);
				gollyBeastMod.transformerBeastCardId = this.beastCards[1].name;
				CardModificationInfo pantsBeastMod = new CardModificationInfo();
				pantsBeastMod.abilities.Add(Ability.Transformer);
				pantsBeastMod.transformerBeastCardId = this.beastCards[2].name;
				this.beastMods = new List<CardModificationInfo>
				{
					redableBeastMod,
					gollyBeastMod,
					pantsBeastMod
				};
			}
			// A new list is handed to the base class each time, so changes to
			// currentValidModChoices never touch the cached beastMods.
			base.currentValidModChoices = new List<CardModificationInfo>(this.beastMods);
		}

		protected override void DisplayMod(CardModificationInfo mod, bool fromCursorExit = false)
		{
			// This reads currentModIndex rather than the passed mod. It shows that beast card with
			// stats worked out from the selected card, and puts the matching decal on both sides.
			CardModificationInfo beastStatsMod = Transformer.GetBeastModeStatsMod(this.beastCards[base.currentModIndex], this.selectedCard.Info);
			this.cardFaceDisplayer.CardDisplayer.DisplayCard(this.beastCards[base.currentModIndex], beastStatsMod, false);
			this.cardFaceDisplayer.LeftDecal.sprite = (this.cardFaceDisplayer.RightDecal.sprite = this.beastDecals[base.currentModIndex]);
		}

		protected override void OnStartModSelection()
		{
			// The face component is stored here because DisplayMod uses it. The base class calls
			// this hook just before its first DisplayMod.
			this.cardFaceDisplayer = P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.BeastCard, true, true).GetComponent<P03BeastCardFace>();
			// Alternate input on the face opens the rule book at the Transformer ability page.
			Singleton<P03ScreenInteractables>.Instance.AssignFaceAltInteractable(CursorType.Inspect, new Action<AlternateInputInteractable>(this.OnAltSelectScreen), null);
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3CreateTransformer))
			{
				Singleton<TextDisplayer>.Instance.ShowMessage("Which [c:bSG]beast[c:] will live within your bot?", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			}
		}

		protected override void OnEndModSelection()
		{
			Singleton<TextDisplayer>.Instance.Clear();
		}

		protected override void ShowOverviewOnScreen()
		{
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.BeastCard, false, true);
		}

		/// <summary>
		/// Hovering shows the selected card with the current Transformer mod applied, plus the
		/// matching beast's portrait.
		/// </summary>
		protected override void ShowDetailsOnScreen()
		{
			P03AddModFace addMod = P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.AddBeastMod, false, true).GetComponent<P03AddModFace>();
			addMod.DisplayCardWithMod(this.selectedCard.Info, base.currentValidModChoices[base.currentModIndex]);
			addMod.GetComponent<P03AddBeastModFace>().SetBeastPortrait(this.beastCards[base.currentModIndex].portraitTex);
		}

		private void OnAltSelectScreen(AlternateInputInteractable screen)
		{
			Singleton<RuleBookController>.Instance.OpenToAbilityPage(Ability.Transformer.ToString(), null, Singleton<RuleBookController>.Instance.Shown);
		}

		[SerializeField]
		private GameObject cageDrone;

		[SerializeField]
		private AudioSource beastsAudio;

		[SerializeField]
		private AudioSource droneAudio;

		[SerializeField]
		private List<UnityEngine.GameObject> cageEyes;

		/// <summary>
		/// The beast options, indexed by currentModIndex. At least three entries are needed.
		/// </summary>
		[SerializeField]
		private List<CardInfo> beastCards;

		/// <summary>
		/// One sprite per beast, in the same order as beastCards.
		/// </summary>
		[SerializeField]
		private List<Sprite> beastDecals;

		private Vector3 cageDroneBasePos;

		private P03BeastCardFace cardFaceDisplayer;

		private List<CardModificationInfo> beastMods;
	}
}
