/*
 * Shows and hides the in-game rulebook and handles its input. Start builds the page list from the
 * RuleBookInfo asset for the configured ability category, and every Open method needs that list.
 * Each Open method finds a page by id, shows the book and starts the flipper's FlipToPage
 * coroutine. SetShown drives the book animation, the rig, the camera offset, the table copy of the
 * book and the first-time hints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class RuleBookController : Singleton<RuleBookController>
{
	[SerializeField]
	private AbilityMetaCategory abilityCategory;

	[SerializeField]
	private GameObject rigParent;

	[SerializeField]
	private RuleBookInfo bookInfo;

	[SerializeField]
	private PageFlipper flipper;

	[SerializeField]
	private Animator bookAnim;

	private Coroutine disableRigCoroutine;

	private int numFlipsSinceOpen;

	public List<RuleBookPageInfo> PageData { get; private set; }

	public bool Shown { get; private set; }

	private void Start()
	{
		PageData = bookInfo.ConstructPageData(abilityCategory);
	}

	public override void ManagedLateUpdate()
	{
		if (!Shown)
		{
			return;
		}
		// Look up or down, or an alternate select that no interactable takes, closes the book, and
		// the flip checks below still run in the same frame.
		if (InputButtons.GetButtonDown(Button.LookUp) || InputButtons.GetButtonDown(Button.LookDown) || (InputButtons.GetButtonDown(Button.AltSelect) && Singleton<InteractionCursor>.Instance.CurrentAltInteractable == null))
		{
			SetShown(shown: false);
		}
		// Single flips are blocked while a multi-page FlipToPage runs.
		if (!flipper.FlippingToPage)
		{
			if (InputButtons.GetButtonDown(Button.LookRight))
			{
				flipper.Flip(forwards: true, 0.15f);
				IncrementFlipsAndTryLearnMechanic();
			}
			if (InputButtons.GetButtonDown(Button.LookLeft))
			{
				flipper.Flip(forwards: false, 0.15f);
				IncrementFlipsAndTryLearnMechanic();
			}
		}
	}

	public void OpenToAbilityPage(string abilityName, PlayableCard card, bool immediate = false)
	{
		SetShown(shown: true, OffsetViewForCard(card));
		int targetPageIndex = PageData.IndexOf(PageData.Find((RuleBookPageInfo x) => x.abilityPage && x.pageId == abilityName));
		// Stops any FlipToPage left from an earlier open, so two coroutines never drive the
		// flipper at once.
		StopAllCoroutines();
		// With immediate set, the duration is 0, so the three flips run with zero-length waits.
		StartCoroutine(flipper.FlipToPage(targetPageIndex, immediate ? 0f : 0.2f));
	}

	public void OpenToStatIconPage(string statName, PlayableCard card)
	{
		SetShown(shown: true, OffsetViewForCard(card));
		// Unlike the ability lookup, this matches any page whose id equals the name, whatever its
		// type, and the boon and item lookups work the same way.
		int targetPageIndex = PageData.IndexOf(PageData.Find((RuleBookPageInfo x) => !string.IsNullOrEmpty(x.pageId) && x.pageId == statName));
		StopAllCoroutines();
		StartCoroutine(flipper.FlipToPage(targetPageIndex, 0.2f));
	}

	public void OpenToBoonPage(string boonName)
	{
		SetShown(shown: true, offsetView: false);
		int targetPageIndex = PageData.IndexOf(PageData.Find((RuleBookPageInfo x) => !string.IsNullOrEmpty(x.pageId) && x.pageId == boonName));
		StopAllCoroutines();
		StartCoroutine(flipper.FlipToPage(targetPageIndex, 0.2f));
	}

	public void OpenToItemPage(string itemName, bool offsetView = false)
	{
		SetShown(shown: true, offsetView);
		int targetPageIndex = PageData.IndexOf(PageData.Find((RuleBookPageInfo x) => !string.IsNullOrEmpty(x.pageId) && x.pageId == itemName));
		StopAllCoroutines();
		StartCoroutine(flipper.FlipToPage(targetPageIndex, 0.2f));
	}

	public void SetShown(bool shown, bool offsetView = true)
	{
		numFlipsSinceOpen = 0;
		// Hints change only on a real change of state, after the tutorial run and until page
		// flipping is learned. Shown still holds the old state here because it is set last.
		if (Shown != shown && StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted) && !ProgressionData.LearnedMechanic(MechanicsConcept.RulebookPageFlipping))
		{
			SetControlsHintsShown(shown);
		}
		if (shown)
		{
			// On the first showing this marks the rulebook learned, shows an intro line and
			// refreshes card icons on the board, in the hand and in the special node. It also
			// disables face-down special-node cards.
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Rulebook))
			{
				ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
				Singleton<TextDisplayer>.Instance.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("Behold. The [c:bR]Rule Book[c:]."));
				Card[] cards = Singleton<BoardManager>.Instance.GetComponentsInChildren<Card>();
				for (int i = 0; i < cards.Length; i++)
				{
					if ((bool)cards[i].Info)
					{
						cards[i].UpdateInteractableIcons();
					}
				}
				cards = Singleton<PlayerHand>.Instance.GetComponentsInChildren<Card>();
				for (int i = 0; i < cards.Length; i++)
				{
					if ((bool)cards[i].Info)
					{
						cards[i].UpdateInteractableIcons();
					}
				}
				cards = Singleton<SpecialNodeHandler>.Instance.GetComponentsInChildren<Card>();
				for (int i = 0; i < cards.Length; i++)
				{
					if ((bool)cards[i].Info)
					{
						cards[i].UpdateInteractableIcons();
						if (cards[i].FaceDown)
						{
							cards[i].SetInteractionEnabled(enabled: false);
						}
					}
				}
			}
			// Cancels a pending delayed hide, so reopening within 0.25 seconds of closing keeps
			// the rig active.
			if (disableRigCoroutine != null)
			{
				StopCoroutine(disableRigCoroutine);
			}
			rigParent.SetActive(value: true);
		}
		else
		{
			disableRigCoroutine = StartCoroutine(WaitThenDisableRig());
		}
		if (shown && offsetView)
		{
			OffsetView();
		}
		else
		{
			Singleton<ViewManager>.Instance.OffsetPosition(Vector3.zero);
		}
		bookAnim.SetBool("shown", shown);
		// The table's book sits on the board while this one is hidden, except in the first-person
		// 3D state, and a missing GameFlowManager counts as not being in it.
		if ((Singleton<GameFlowManager>.Instance == null || Singleton<GameFlowManager>.Instance.CurrentGameState != GameState.FirstPerson3D) && Singleton<TableRuleBook>.Instance != null)
		{
			Singleton<TableRuleBook>.Instance.SetOnBoard(!shown);
		}
		Shown = shown;
	}

	private void IncrementFlipsAndTryLearnMechanic()
	{
		numFlipsSinceOpen++;
		// The second flip since opening hides the hints and records the mechanic as learned.
		if (numFlipsSinceOpen > 1 && !ProgressionData.LearnedMechanic(MechanicsConcept.RulebookPageFlipping))
		{
			SetControlsHintsShown(shown: false);
			ProgressionData.SetMechanicLearned(MechanicsConcept.RulebookPageFlipping);
		}
	}

	private void SetControlsHintsShown(bool shown)
	{
		if (shown)
		{
			Singleton<UIManager>.Instance.ShowRulebookHint();
			return;
		}
		Singleton<UIManager>.Instance.SetControlsHintShown(shown: false, right: true);
		Singleton<UIManager>.Instance.SetControlsHintShown(shown: false, right: false);
	}

	private IEnumerator WaitThenDisableRig()
	{
		yield return new WaitForSeconds(0.25f);
		rigParent.SetActive(value: false);
	}

	/// <summary>
	/// Returns false only for a card on the board in an opponent slot while the view is unlocked,
	/// and true otherwise, including for null. It also switches to the board view or the hand view
	/// for such cards.
	/// </summary>
	private bool OffsetViewForCard(PlayableCard card)
	{
		bool result = true;
		if (card != null)
		{
			if (card.OnBoard && Singleton<ViewManager>.Instance.Controller.LockState != ViewLockState.Locked)
			{
				if (!card.Slot.IsPlayerSlot)
				{
					result = false;
				}
				Singleton<ViewManager>.Instance.SwitchToView(Singleton<BoardManager>.Instance.BoardView, immediate: false, lockAfter: false);
			}
			if (card.InHand && ((PlayerHand3D)Singleton<PlayerHand>.Instance).InDefaultPosition)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Hand, immediate: false, lockAfter: false);
			}
		}
		return result;
	}

	private void OffsetView()
	{
		// Moves the view 1.25 units, or 0.75 in the default and choices views, against the
		// camera's up direction.
		float offsetDistance = -1.25f;
		if (Singleton<ViewManager>.Instance.CurrentView == View.Default || Singleton<ViewManager>.Instance.CurrentView == View.Choices)
		{
			offsetDistance = -0.75f;
		}
		ViewInfo viewInfo = ViewManager.GetViewInfo(Singleton<ViewManager>.Instance.CurrentView);
		// A temporary object set to the view's camera pose under PixelCameraParent yields that
		// view's up vector. The object is destroyed once the vector is read.
		GameObject cameraPose = new GameObject();
		GameObject pixelCameraParent = GameObject.Find("PixelCameraParent");
		cameraPose.transform.parent = pixelCameraParent.transform;
		cameraPose.transform.localPosition = viewInfo.camPosition;
		cameraPose.transform.eulerAngles = viewInfo.camRotation;
		Vector3 position = cameraPose.transform.up * offsetDistance;
		Object.Destroy(cameraPose);
		Singleton<ViewManager>.Instance.OffsetPosition(position);
	}
}
