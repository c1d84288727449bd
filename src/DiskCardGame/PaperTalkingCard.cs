using TMPro;
using UnityEngine;

namespace DiskCardGame;

public abstract class PaperTalkingCard : TalkingCard
{
	private float clearDialogueTimer;

	private const float CLEAR_DIALOGUE_TIME = 0.25f;

	public override void ManagedUpdate()
	{
		// The name comes back only after 0.25s in which the card is neither speaking nor in a view
		// that shows it. Any such frame resets the timer.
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
			clearDialogueTimer = 0.25f;
		}
	}

	private void ResetName()
	{
		if (Text != null)
		{
			Text.SetText(base.Card.Info.DisplayedNameLocalized);
			TextMeshPro component = Text.GetComponent<TextMeshPro>();
			if (component != null)
			{
				component.fontSizeMax = 4f;
			}
		}
	}

	private bool IsVisible()
	{
		// With no PlayableCard the card counts as visible, so the name is never reset.
		if (base.PlayableCard == null)
		{
			return true;
		}
		bool flag = base.PlayableCard.InHand && (Singleton<ViewManager>.Instance.CurrentView == View.Hand || Singleton<ViewManager>.Instance.CurrentView == View.Default);
		bool flag2 = base.PlayableCard.OnBoard && (Singleton<ViewManager>.Instance.CurrentView == View.Board || Singleton<ViewManager>.Instance.CurrentView == View.OpponentQueue || Singleton<ViewManager>.Instance.CurrentView == View.Default || Singleton<ViewManager>.Instance.CurrentView == View.Scales || Singleton<ViewManager>.Instance.CurrentView == View.CardPiles);
		return flag || flag2;
	}
}
