/*
 * Shows a card pack being opened. OpenPack fills the cards with a seeded random draw for the
 * pack's temple, plays the pack animations and text, then enables the cards and waits until the
 * window has finished hiding. While the pack is open, hovering a card shows it in the preview
 * panel and clears its new badge. Hiding disables the cards, and the ending sequence counts the
 * pack as opened and adds every card in it to the save collection. Awake sets a static instance
 * for use from elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using Pixelplacement;

namespace GBC
{
	public class PackOpeningUI : GBCUIWindow
	{
		protected override void Awake()
		{
			base.Awake();
			PackOpeningUI.instance = this;
			// The exit button's resting position is stored so that ShakeCloseButton shakes around
			// it.
			this.exitButtonBasePos = this.exitButton.transform.localPosition;
		}

		private void Start()
		{
			foreach (PixelSelectableCard pixelSelectableCard in this.cards)
			{
				// Selecting a card only shakes the exit button, pointing the player to it.
				pixelSelectableCard.CursorSelectEnded += delegate(MainInputInteractable i)
				{
					this.ShakeCloseButton();
				};
				pixelSelectableCard.CursorEntered += this.OnCardCursorEntered;
			}
			// Cards stay unselectable until OpenPack finishes its animation.
			this.SetCardInteractionEnabled(false);
		}

		public static string GetPackName(CardTemple packType)
		{
			switch (packType)
			{
				case CardTemple.Undead:
					return "Deathly";
				case CardTemple.Nature:
					return "Beastly";
				case CardTemple.Tech:
					return "Techno";
				case CardTemple.Wizard:
					return "Magical";
			}
			// Any other temple gives an empty name.
			return "";
		}

		/// <summary>
		/// A caller can yield on this routine: it returns only after the window starts hiding and
		/// then finishes hiding. Before the panel animates in, the cards are reset to face up
		/// without new badges and given their info.
		/// </summary>
		public IEnumerator OpenPack(CardTemple packType)
		{
			this.Show();
			this.currentPackType = packType;
			this.panelAnim.transform.localPosition = Vector2.zero;
			this.previewPanel.gameObject.SetActive(false);
			this.panelAnim.gameObject.SetActive(true);
			this.exitButton.gameObject.SetActive(false);
			this.rareCardElements.SetActive(false);
			this.SetPackSprites(packType);
			this.cards.ForEach(delegate(PixelSelectableCard x)
			{
				x.SetFaceDown(false, true);
				x.SetNewBadgeShown(false);
			});
			this.AssignInfoToCards(packType);
			yield return new WaitForSeconds(0.25f);
			this.panelAnim.Play("enter", 0, 0f);
			yield return new WaitForSeconds(0.5f);
			// The text box style is the pack's temple cast to TextBox.Style.
			yield return global::Singleton<TextBox>.Instance.ShowUntilInput(string.Format(Localization.Translate("You received a {0} card pack!"), Localization.Translate(PackOpeningUI.GetPackName(packType))), (TextBox.Style)packType, null, TextBox.ScreenPosition.ForceBottom, 0f, true, false, null, true, DiskCardGame.Emotion.Neutral);
			PauseMenu.pausingDisabled = true;
			AudioController.Instance.PlaySound2D("gbc_pack_open", MixerGroup.None, 1f, 0f, null, null, null, null, false);
			this.panelAnim.Play("jitter", 0, 0f);
			yield return new WaitForSeconds(0.4f);
			this.panelAnim.Play("open", 0, 0f);
			AudioController.Instance.PlaySound2D("toneless_sharp", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.5f), null, null, null, false);
			// Waits for the full length of the open clip before sliding the panel left, making
			// room for the preview panel.
			yield return new WaitForSeconds(this.openPackClip.length);
			Tween.LocalPosition(this.panelAnim.transform, new Vector2(-0.567f, 0f), 0.1f, 0f, null, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.1f);
			this.previewPanel.gameObject.SetActive(true);
			// The preview starts on the first card.
			this.OnCardCursorEntered(this.cards[0]);
			this.SetCardInteractionEnabled(true);
			this.exitButton.gameObject.SetActive(true);
			this.rareCardElements.SetActive(true);
			using (List<PixelSelectableCard>.Enumerator enumerator = this.cards.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PixelSelectableCard card = enumerator.Current;
					// A card gets the new badge when no card of the same name is in the saved
					// collection yet; this check runs before HideEndingSequence adds the pack's
					// cards.
					if (!SaveData.Data.collection.Cards.Exists((CardInfo x) => x.name == card.Info.name))
					{
						card.SetNewBadgeShown(true);
					}
				}
			}
			yield return new WaitUntil(() => this.Hiding);
			yield return new WaitWhile(() => this.Hiding);
			yield break;
		}

		public Sprite GetPackSprite(CardTemple packType)
		{
			// Expects packSprites to hold an entry for the pack type, since Find gives null
			// otherwise.
			return this.packSprites.Find((PackOpeningUI.PackSprites x) => x.packType == packType).main;
		}

		protected override void OnHideStart()
		{
			this.SetCardInteractionEnabled(false);
		}

		protected override IEnumerator HideEndingSequence()
		{
			// Every card of the pack is added to the collection once the window hides, duplicates
			// included.
			SaveData.Data.packsOpened++;
			using (List<PixelSelectableCard>.Enumerator enumerator = this.cards.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PixelSelectableCard card = enumerator.Current;
					SaveManager.SaveFile.CollectGBCCard(card.Info);
				}
			}
			yield return global::Singleton<TextBox>.Instance.ShowUntilInput("The cards were added to your collection.", (TextBox.Style)this.currentPackType, null, TextBox.ScreenPosition.ForceBottom, 0f, true, false, null, true, DiskCardGame.Emotion.Neutral);
			yield break;
		}

		protected override void OnHideEnd()
		{
			this.previewPanel.gameObject.SetActive(false);
			this.panelAnim.gameObject.SetActive(false);
		}

		private void SetPackSprites(CardTemple packType)
		{
			PackOpeningUI.PackSprites packSprites = this.packSprites.Find((PackOpeningUI.PackSprites x) => x.packType == packType);
			this.mainPack.sprite = packSprites.main;
			this.packLeftRipped.sprite = packSprites.leftRipped;
			this.packRightRipped.sprite = packSprites.rightRipped;
		}

		private void AssignInfoToCards(CardTemple packType)
		{
			// Draws from pixel cards in the GBC pack category. Slot 1 gets a rare card of the
			// pack's temple, slots 0 and 2 get non-rare cards of that temple, and every later slot
			// gets a non-rare card of another temple; four cards give themed, rare, themed, other.
			// The seed is incremented after each draw, so a given saved seed always gives the same
			// pack. Each pool drawn from must be non-empty.
			List<CardInfo> availablePackCards = CardLoader.GetPixelCards();
			availablePackCards.RemoveAll((CardInfo x) => !x.metaCategories.Contains(CardMetaCategory.GBCPack));
			List<CardInfo> possibleGuaranteedCards = availablePackCards.FindAll((CardInfo x) => x.metaCategories.Contains(CardMetaCategory.Rare) && x.temple == packType);
			List<CardInfo> possibleCommonCards = availablePackCards.FindAll((CardInfo x) => !x.metaCategories.Contains(CardMetaCategory.Rare) && x.temple != packType);
			List<CardInfo> possibleSeasonalCards = availablePackCards.FindAll((CardInfo x) => !x.metaCategories.Contains(CardMetaCategory.Rare) && x.temple == packType);
			int seed = SaveManager.SaveFile.GetCurrentRandomSeed();
			for (int i = 0; i < this.cards.Count; i++)
			{
				CardInfo info = null;
				if (i == 1)
				{
					info = possibleGuaranteedCards[SeededRandom.Range(0, possibleGuaranteedCards.Count, seed++)];
				}
				else if (i < 3)
				{
					info = possibleSeasonalCards[SeededRandom.Range(0, possibleSeasonalCards.Count, seed++)];
				}
				else
				{
					info = possibleCommonCards[SeededRandom.Range(0, possibleCommonCards.Count, seed++)];
				}
				this.cards[i].SetInfo(info);
			}
		}

		private void SetCardInteractionEnabled(bool interactionEnabled)
		{
			this.cards.ForEach(delegate(PixelSelectableCard c)
			{
				c.SetEnabled(interactionEnabled);
			});
		}

		/// <summary>
		/// The card must be both a Card and a PixelSelectableCard. Hovering also plays the riffle
		/// sound and clears the card's new badge.
		/// </summary>
		private void OnCardCursorEntered(MainInputInteractable card)
		{
			this.previewPanel.DisplayCard((card as DiskCardGame.Card).RenderInfo, null);
			(card as PixelSelectableCard).Anim.PlayRiffleSound();
			(card as PixelSelectableCard).SetNewBadgeShown(false);
		}

		private void ShakeCloseButton()
		{
			AudioController.Instance.PlaySound2D("crushBlip3", MixerGroup.GBCSFX, 0.7f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
			// Any running tween on the exit button is cancelled first so shakes do not stack, and
			// the shake is centred on the stored base position.
			Tween.Cancel(this.exitButton.transform.GetInstanceID());
			Tween.Shake(this.exitButton.transform, this.exitButtonBasePos, new Vector2(0.03f, 0f), 0.25f, 0f, Tween.LoopType.None, null, null, true);
		}

		/// <summary>
		/// Turns the selected card face down and disables it. Selecting the card in slot 1 hides
		/// the rare-card elements, and once every other card is face down the hide sequence starts.
		/// </summary>
		private void OnCardCursorSelected(MainInputInteractable card)
		{
			(card as PixelSelectableCard).Anim.SetFaceDown(true, false);
			card.SetEnabled(false);
			bool allOthersFaceDown = true;
			foreach (PixelSelectableCard pixelSelectableCard in this.cards)
			{
				if (!pixelSelectableCard.Anim.FaceDown && pixelSelectableCard != card)
				{
					allOthersFaceDown = false;
				}
			}
			if (this.cards.IndexOf(card as PixelSelectableCard) == 1)
			{
				this.rareCardElements.SetActive(false);
			}
			if (allOthersFaceDown)
			{
				base.StartCoroutine(this.HideSequence());
			}
		}

		public static PackOpeningUI instance;

		[Header("References")]
		[SerializeField]
		private CardPreviewPanel previewPanel;

		[SerializeField]
		private Animator panelAnim;

		[SerializeField]
		private SpriteRenderer mainPack;

		[SerializeField]
		private SpriteRenderer packLeftRipped;

		[SerializeField]
		private SpriteRenderer packRightRipped;

		[SerializeField]
		private List<PixelSelectableCard> cards;

		[SerializeField]
		private GameObject rareCardElements;

		[Header("Resources")]
		[SerializeField]
		private AnimationClip openPackClip;

		[SerializeField]
		private List<PackOpeningUI.PackSprites> packSprites;

		private CardTemple currentPackType;

		private Vector3 exitButtonBasePos;

		/// <summary>
		/// Sprites for one temple's pack: the whole pack and its two ripped halves.
		/// </summary>
		[Serializable]
		public class PackSprites
		{
			public CardTemple packType;

			public Sprite main;

			public Sprite leftRipped;

			public Sprite rightRipped;
		}
	}
}
