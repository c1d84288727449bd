/*
 * Runs the shop window. ShopNPC supplies the stock through UpdateInventory, and the window prices
 * each slot. Slot 0 costs 8 for a one-per-deck card and 4 otherwise, slot 1 costs 1, later slots
 * cost 2, and the pack costs 5. A card or pack is bought only if currency covers the price, and
 * cards must also be unfaded. A purchase deducts currency with an animated count, then either
 * opens the pack in another window and reopens the shop, or collects the card, reports its index
 * through CardPurchased and refreshes the stock. A failed purchase shakes the item, flickers the
 * currency display and plays a negate sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class ShopUI : GBCUIWindow
{
	public Action<int> CardPurchased;

	[SerializeField]
	private GameObject mainPanel;

	[SerializeField]
	private CardPreviewPanel previewPanel;

	[SerializeField]
	private GenericUIButton pack;

	[SerializeField]
	private List<PixelSelectableCard> cards;

	[SerializeField]
	private PixelNumeral currencyNumeral;

	private ShopNPC shopNPC;

	private CardTemple packType;

	private const int PACK_COST = 5;

	private const int UNIQUE_CARD_COST = 8;

	private const int RARE_CARD_COST = 4;

	private const int REGULAR_CARD_COST = 2;

	private const int RESOURCE_CARD_COST = 1;

	private Vector2 packDefaultPosition;

	private bool flashingFoils;

	private void Start()
	{
		packDefaultPosition = pack.transform.localPosition;
		pack.CursorEntered += OnPackCursorEntered;
		pack.CursorSelectStarted += delegate
		{
			OnPackSelected();
		};
		foreach (PixelSelectableCard card in cards)
		{
			card.CursorEntered += OnCardCursorEntered;
			card.CursorSelectStarted += delegate(MainInputInteractable i)
			{
				OnCardSelected(i as PixelSelectableCard);
			};
		}
	}

	public void UpdateInventory(ShopNPC shopNPC, CardTemple packType, List<CardInfo> inventory)
	{
		this.shopNPC = shopNPC;
		this.packType = packType;
		// Binds the shop's NPC and pack type. The sprite and the pack hover text both follow
		// packType.
		pack.GetComponent<SpriteRenderer>().sprite = PackOpeningUI.instance.GetPackSprite(packType);
		for (int i = 0; i < cards.Count; i++)
		{
			PixelSelectableCard pixelSelectableCard = cards[i];
			if (i < inventory.Count)
			{
				// A purchasable card is unfaded and shows its pricetag. Slots beyond the inventory
				// size are hidden rather than emptied.
				SetCardPurchasable(pixelSelectableCard, purchasable: true);
				pixelSelectableCard.gameObject.SetActive(true);
				pixelSelectableCard.SetInfo(inventory[i]);
				int price = REGULAR_CARD_COST;
				switch (i)
				{
				case 0:
					if (inventory[i].onePerDeck)
					{
						price = UNIQUE_CARD_COST;
					}
					else
					{
						price = RARE_CARD_COST;
					}
					break;
				case 1:
					price = RESOURCE_CARD_COST;
					break;
				}
				pixelSelectableCard.GetComponentInChildren<ShopUIPricetag>().SetPrice(price);
			}
			else
			{
				pixelSelectableCard.gameObject.SetActive(false);
			}
		}
	}

	protected override void OnShow()
	{
		mainPanel.gameObject.SetActive(true);
		previewPanel.gameObject.SetActive(true);
		exitButton.gameObject.SetActive(true);
		pack.GetComponentInChildren<ShopUIPricetag>().SetShown(shown: true);
		// The pack price is set here, and OnPackSelected reads it back from the pricetag.
		pack.GetComponentInChildren<ShopUIPricetag>().SetPrice(PACK_COST);
		previewPanel.DisplayCard(cards[0].RenderInfo);
		UpdateCurrencyText(SaveData.Data.currency);
	}

	protected override void OnHideEnd()
	{
		Singleton<TextBox>.Instance.Hide();
		mainPanel.gameObject.SetActive(false);
		previewPanel.gameObject.SetActive(false);
		exitButton.gameObject.SetActive(false);
		// Saves when the window finishes hiding, which keeps currency spent and cards collected
		// during the visit.
		SaveManager.SaveToFile();
	}

	private void OnPackSelected()
	{
		int price = ((Component)pack).GetComponentInChildren<ShopUIPricetag>().Price;
		if (price <= SaveData.Data.currency)
		{
			SpendCurrency(price);
			((MonoBehaviour)this).StartCoroutine(OpenPackSequence());
			return;
		}
		// Shakes the pack around its recorded rest position, so repeated shakes don't drift it.
		Tween.Shake(((Component)pack).transform, packDefaultPosition, new Vector3(0.025f, 0f), 0.25f, 0f);
		FlashFoils();
		PlayNegateSound();
	}

	private IEnumerator OpenPackSequence()
	{
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		pack.GetComponentInChildren<ShopUIPricetag>().SetShown(shown: false);
		yield return new WaitForSeconds(0.6f);
		// The window hides itself but is kept Active while the pack opens, then is shown again
		// afterwards.
		HideImmediate();
		base.Active = true;
		yield return PackOpeningUI.instance.OpenPack(packType);
		base.Active = false;
		Show();
	}

	private void OnPackCursorEntered(MainInputInteractable pack)
	{
		string packName = PackOpeningUI.GetPackName(packType);
		string translatedPackName = Localization.Translate(packName);
		string descriptionTemplate = "A pack containing 1 Rare and 2 Common {0} cards and 2 Common cards of any type.";
		string translatedTemplate = Localization.Translate(descriptionTemplate);
		string description;
		// If the template has no translation, the English sentence is formatted with the English
		// pack name and then translated whole. Otherwise the translated template takes the
		// translated name.
		if (string.IsNullOrEmpty(translatedTemplate) || translatedTemplate == descriptionTemplate)
		{
			description = Localization.Translate(string.Format(descriptionTemplate, packName));
		}
		else
		{
			string format = translatedTemplate;
			string shownPackName = translatedPackName;
			description = string.Format(format, shownPackName);
		}
		string titleFormat = Localization.Translate("{0} Pack");
		string titlePackName = translatedPackName;
		string title = string.Format(titleFormat, titlePackName);
		previewPanel.SetNameAndDescriptionText(title, description);
		cards[0].Anim.PlayRiffleSound();
	}

	private void OnCardCursorEntered(MainInputInteractable card)
	{
		previewPanel.DisplayCard((card as Card).RenderInfo);
		(card as PixelSelectableCard).Anim.PlayRiffleSound();
	}

	private void OnCardSelected(PixelSelectableCard card)
	{
		int price = ((Component)card).GetComponentInChildren<ShopUIPricetag>().Price;
		if (!card.Faded && price <= SaveData.Data.currency)
		{
			// Collection, payment and the CardPurchased event happen before the card fades, so a
			// second click finds it Faded and is refused.
			SaveManager.SaveFile.CollectGBCCard(card.Info);
			SpendCurrency(price);
			this.CardPurchased?.Invoke(cards.IndexOf(card));
			SetCardPurchasable(card, purchasable: false);
			((MonoBehaviour)this).StartCoroutine(ShowCollectedThenRefresh(card));
		}
		else
		{
			ShakeCard(card);
			FlashFoils();
			PlayNegateSound();
		}
	}

	private void SetCardPurchasable(PixelSelectableCard card, bool purchasable)
	{
		card.SetFaded(!purchasable);
		card.CursorTypeOverride = (purchasable ? CursorType.Place : CursorType.Default);
		card.GetComponentInChildren<ShopUIPricetag>().SetShown(purchasable);
	}

	private void ShakeCard(PixelSelectableCard card)
	{
		card.Anim.LightNegationEffect();
	}

	private void SpendCurrency(int amount)
	{
		AudioController.Instance.PlaySound2D("chipDelay_2");
		((MonoBehaviour)this).StartCoroutine(ShowCurrencyChange(SaveData.Data.currency, SaveData.Data.currency - amount));
		SaveData.Data.currency -= amount;
	}

	private void PlayNegateSound()
	{
		AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.None, 0.5f);
	}

	private void FlashFoils()
	{
		// The flag stops overlapping flickers: the currency display blinks 3 times at 0.1 s and
		// ends visible.
		if (!flashingFoils)
		{
			flashingFoils = true;
			Action showCurrency = delegate
			{
				currencyNumeral.gameObject.SetActive(true);
			};
			Action hideCurrency = delegate
			{
				currencyNumeral.gameObject.SetActive(false);
			};
			CustomCoroutine.FlickerSequence(showCurrency, hideCurrency, startOn: false, endOn: true, 0.1f, 3, delegate
			{
				flashingFoils = false;
			});
		}
	}

	private IEnumerator ShowCollectedThenRefresh(PixelSelectableCard card)
	{
		// Cards at index 2 and beyond put the text box at the top, and the first two put it at the
		// bottom.
		yield return Singleton<TextBox>.Instance.ShowUntilInput("The card was added to your collection.", (TextBox.Style)card.Info.temple, null, (cards.IndexOf(card) > 1) ? TextBox.ScreenPosition.ForceTop : TextBox.ScreenPosition.ForceBottom);
		// The stock refreshes only if the shop is still open and not hiding once the text box is
		// dismissed.
		if (base.Active && !base.Hiding)
		{
			PauseMenu.pausingDisabled = true;
			shopNPC.RefreshShopInventory();
			card.Anim.StrongNegationEffect();
		}
	}

	private IEnumerator ShowCurrencyChange(int startAmount, int endAmount)
	{
		UpdateCurrencyText(startAmount);
		yield return new WaitForSeconds(0.1f);
		// The whole count takes about 0.3 s. For example, going from 10 to 5 shows 10, 9, 8, 7, 6
		// and 5, each held 0.06 s.
		float stepDelay = 0.3f / (float)Mathf.Abs(startAmount - endAmount);
		int i;
		if (endAmount > startAmount)
		{
			for (i = startAmount; i < endAmount + 1; i++)
			{
				UpdateCurrencyText(i);
				yield return new WaitForSeconds(stepDelay);
			}
		}
		else
		{
			for (i = startAmount; i > endAmount - 1; i--)
			{
				UpdateCurrencyText(i);
				yield return new WaitForSeconds(stepDelay);
			}
		}
	}

	private void UpdateCurrencyText(int amount)
	{
		currencyNumeral.DisplayValue(amount);
	}
}
