/*
 * For cards rendered in the paper style, puts the card's localized name back in the speech text
 * area after dialogue. It does this only once the card has been both silent and out of view for
 * 0.25 s, so the text is never swapped while the player can see it.
 */
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public abstract class PaperTalkingCard : TalkingCard
{
	private float clearDialogueTimer;

	private const float CLEAR_DIALOGUE_TIME = 0.25f;

	public override void ManagedUpdate()
	{
		// Any frame with dialogue, or with the card visible, refills the timer. The countdown
		// therefore needs 0.25 s of both silence and invisibility in a row.
		if (!PlayingDialogue && !IsVisible())
		{
			clearDialogueTimer -= Time.deltaTime;
			if (clearDialogueTimer < 0f)
			{
				ResetName();
			}
		}
		else
		{
			clearDialogueTimer = CLEAR_DIALOGUE_TIME;
		}
	}

	private void ResetName()
	{
		if (Text != null)
		{
			// Speech and the card name share the same text object, so the name is written back
			// over the last line.
			Text.SetText(base.Card.Info.DisplayedNameLocalized);
			TextMeshPro textMesh = Text.GetComponent<TextMeshPro>();
			if (textMesh != null)
			{
				textMesh.fontSizeMax = 4f;
			}
		}
	}

	private bool IsVisible()
	{
		// With no PlayableCard, the card counts as visible. The timer then stays full and the name
		// is never reset.
		if (base.PlayableCard == null)
		{
			return true;
		}
		// A card in hand counts as seen only in the Hand or Default views. A card on the board
		// counts as seen in the five board-related views listed on the next line.
		bool visibleInHand = base.PlayableCard.InHand && (Singleton<ViewManager>.Instance.CurrentView == View.Hand || Singleton<ViewManager>.Instance.CurrentView == View.Default);
		bool visibleOnBoard = base.PlayableCard.OnBoard && (Singleton<ViewManager>.Instance.CurrentView == View.Board || Singleton<ViewManager>.Instance.CurrentView == View.OpponentQueue || Singleton<ViewManager>.Instance.CurrentView == View.Default || Singleton<ViewManager>.Instance.CurrentView == View.Scales || Singleton<ViewManager>.Instance.CurrentView == View.CardPiles);
		return visibleInHand || visibleOnBoard;
	}
}
