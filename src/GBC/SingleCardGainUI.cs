/*
 * A window, reachable through the static instance, that awards a single card. GainCard opens it
 * centered, slides the card panel left after 0.4 s, then enables the exit button and preview. It
 * keeps yielding until the panel is deactivated, which OnHideEnd does. The card is added to the
 * collection, with a message, as the window hides.
 */
using System;
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class SingleCardGainUI : GBCUIWindow
{
	public static SingleCardGainUI instance;

	[SerializeField]
	private CardPreviewPanel previewPanel;

	[SerializeField]
	private Transform leftPanel;

	[SerializeField]
	private PixelSelectableCard selectableCard;

	private CardInfo currentCard;

	private bool adjustAudioVolume = true;

	protected override bool AdjustAudioVolume => adjustAudioVolume;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
		selectableCard.CursorTypeOverride = CursorType.Pickup;
		// Clicks are accepted only after the preview panel is active, which happens after the
		// slide ends.
		selectableCard.CursorSelectEnded += delegate
		{
			OnCardClicked();
		};
	}

	public IEnumerator GainCard(CardInfo card, bool adjustAudioVolume = true)
	{
		// This setting stays in effect until the next GainCard call, and AdjustAudioVolume reads
		// it.
		this.adjustAudioVolume = adjustAudioVolume;
		Show();
		leftPanel.transform.localPosition = Vector2.zero;
		previewPanel.gameObject.SetActive(false);
		exitButton.SetEnabled(enabled: false);
		leftPanel.gameObject.SetActive(true);
		currentCard = card;
		selectableCard.SetInfo(card);
		yield return new WaitForSeconds(0.4f);
		Tween.LocalPosition(leftPanel, new Vector2(-0.567f, 0f), 0.1f, 0f);
		yield return new WaitForSeconds(0.1f);
		exitButton.SetEnabled(enabled: true);
		previewPanel.gameObject.SetActive(true);
		previewPanel.DisplayCard(selectableCard.RenderInfo);
		// Callers that yield on GainCard resume only after OnHideEnd has deactivated the left
		// panel.
		yield return new WaitUntil(() => !leftPanel.gameObject.activeSelf);
	}

	protected override IEnumerator HideEndingSequence()
	{
		// The card is collected here when hiding ends, not when the window first shows it.
		SaveManager.SaveFile.CollectGBCCard(currentCard);
		yield return Singleton<TextBox>.Instance.ShowUntilInput("The card was added to your collection.", (TextBox.Style)currentCard.temple, null, TextBox.ScreenPosition.ForceBottom, 0f, hideAfter: true, speakOnce: false, null, AdjustAudioVolume);
	}

	protected override void OnHideEnd()
	{
		leftPanel.gameObject.SetActive(false);
		previewPanel.gameObject.SetActive(false);
	}

	private void OnCardClicked()
	{
		if (previewPanel.gameObject.activeSelf)
		{
			StartCoroutine(HideSequence());
		}
	}
}
