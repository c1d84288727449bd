/*
 * Extends the deck review so that, once the gems module story event is complete, the player first
 * picks between two table piles: the main deck or a side deck of gem vessel cards. OnEnterDeckView
 * either spawns both piles with a dropping figurine, or falls back to the base view. A pile click
 * runs CleanUpDeckPiles to slide both piles away, then lays out the chosen cards with ArrayDeck
 * 0.2 seconds later. In the gem editor each click cycles a vessel from green to orange to blue and
 * back, moving one count between slots of deckGemsDistribution, so the total never changes. The
 * view stays locked during these animations.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class Part3DeckReviewSequencer : DeckReviewSequencer
{
	/// <summary>
	/// ChoosePile means both piles wait for a click. MainDeck is set after the main pile is chosen,
	/// or when the gems module is not yet fetched. EditGems is set while gem cards are laid out.
	/// </summary>
	public enum State
	{
		ChoosePile,
		MainDeck,
		EditGems
	}

	[SerializeField]
	private CardPile mainDeckPile;

	[SerializeField]
	private CardPile sideDeckPile;

	[SerializeField]
	private GenericMainInputInteractable mainDeckInteractable;

	[SerializeField]
	private GenericMainInputInteractable sideDeckInteractable;

	[SerializeField]
	private GameObject vesselFigurine;

	/// <summary>
	/// OnExitDeckView reads this to decide whether piles are still on the table and need removing.
	/// </summary>
	public State state;

	/// <summary>
	/// Rebuilt from deckGemsDistribution on every side pile selection; each entry carries a side
	/// deck mod.
	/// </summary>
	private List<CardInfo> sideDeck = new List<CardInfo>();

	/// <summary>
	/// Captured in Start. SpawnDeckPiles restores these because CleanUpDeckPiles leaves the piles
	/// 3.5 units back.
	/// </summary>
	private Vector3 defaultMainPilePos;

	private Vector3 defaultSidePilePos;

	private Vector3 figurineDefaultPos;

	/// <summary>
	/// The figurine spawns at its default position plus this offset and tweens down to the default;
	/// cleanup tweens it back up before hiding it.
	/// </summary>
	private readonly Vector3 FIGURINE_OFFSET = new Vector3(0.25f, 3f, 2f);

	private const string GREEN_GEM_CARD_ID = "EmptyVessel_GreenGem";

	private const string ORANGE_GEM_CARD_ID = "EmptyVessel_OrangeGem";

	private const string BLUE_GEM_CARD_ID = "EmptyVessel_BlueGem";

	/// <summary>
	/// When set, the view stays locked after the piles spawn, and main pile clicks only show a line
	/// of text.
	/// </summary>
	public bool EditGemsTutorial { get; set; }

	private void Start()
	{
		// Handlers are registered once here. Clicks stay disabled until SpawnDeckPiles finishes.
		mainDeckInteractable.CursorSelectStarted += delegate
		{
			OnMainDeckSelected();
		};
		sideDeckInteractable.CursorSelectStarted += delegate
		{
			OnSideDeckSelected();
		};
		defaultMainPilePos = mainDeckPile.transform.position;
		defaultSidePilePos = sideDeckPile.transform.position;
		figurineDefaultPos = vesselFigurine.transform.position;
		SetDeckPilesEnabled(pilesEnabled: false);
	}

	protected override void OnEnterDeckView()
	{
		// Until the gems module is fetched there is no side deck to choose, so the base main deck
		// view opens directly.
		if (StoryEventsData.EventCompleted(StoryEvent.GemsModuleFetched))
		{
			state = State.ChoosePile;
			StartCoroutine(SpawnDeckPiles());
		}
		else
		{
			state = State.MainDeck;
			base.OnEnterDeckView();
		}
	}

	protected override void OnExitDeckView()
	{
		SetDeckPilesEnabled(pilesEnabled: false);
		// Only in ChoosePile are both piles still on the table. After a selection,
		// CleanUpDeckPiles has already run.
		if (state == State.ChoosePile)
		{
			StartCoroutine(CleanUpDeckPiles(selectedMainPile: true, selectedSidePile: true));
		}
	}

	private IEnumerator SpawnDeckPiles()
	{
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		mainDeckPile.transform.position = defaultMainPilePos;
		sideDeckPile.transform.position = defaultSidePilePos;
		vesselFigurine.transform.position = figurineDefaultPos + FIGURINE_OFFSET;
		vesselFigurine.SetActive(value: true);
		Tween.Position(vesselFigurine.transform, figurineDefaultPos, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
		{
			AudioController.Instance.PlaySound3D("metal_object_short#1", MixerGroup.TableObjectsSFX, vesselFigurine.transform.position, 0.5f);
		});
		// The main pile shows one card per deck card; the side pile always spawns 8.
		StartCoroutine(mainDeckPile.SpawnCards(Part3SaveData.Data.deck.Cards.Count, 0.5f));
		StartCoroutine(sideDeckPile.SpawnCards(8, 0.5f));
		// Clicks are enabled only once both spawn operations have ended, plus 0.5 seconds, so a
		// pile cannot be chosen mid-spawn.
		yield return new WaitUntil(() => !mainDeckPile.DoingCardOperation && !sideDeckPile.DoingCardOperation);
		yield return new WaitForSeconds(0.5f);
		if (!EditGemsTutorial)
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		}
		SetDeckPilesEnabled(pilesEnabled: true);
	}

	private IEnumerator CleanUpDeckPiles(bool selectedMainPile, bool selectedSidePile)
	{
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		// Both piles move 3.5 units back. A selected pile waits 0.15 s and moves for 0.15 s,
		// ending at 0.3 s, while DestroyCards animates its cards away. An unselected pile moves at
		// once over 0.2 s and has its cards destroyed instantly on arrival.
		Tween.Position(mainDeckPile.transform, defaultMainPilePos + Vector3.back * 3.5f, selectedMainPile ? 0.15f : 0.2f, selectedMainPile ? 0.15f : 0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate
		{
			if (!selectedMainPile)
			{
				mainDeckPile.DestroyCardsImmediate();
			}
		});
		Tween.Position(sideDeckPile.transform, defaultSidePilePos + Vector3.back * 3.5f, selectedSidePile ? 0.15f : 0.2f, selectedSidePile ? 0.15f : 0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate
		{
			if (!selectedSidePile)
			{
				sideDeckPile.DestroyCardsImmediate();
			}
		});
		Tween.Position(vesselFigurine.transform, figurineDefaultPos + FIGURINE_OFFSET, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
		{
			vesselFigurine.SetActive(value: false);
		});
		if (selectedMainPile)
		{
			StartCoroutine(mainDeckPile.DestroyCards(0.2f));
		}
		if (selectedSidePile)
		{
			StartCoroutine(sideDeckPile.DestroyCards(0.2f));
		}
		// The view is unlocked only after both piles' card operations are done.
		yield return new WaitUntil(() => !mainDeckPile.DoingCardOperation && !sideDeckPile.DoingCardOperation);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
	}

	private void OnMainDeckSelected()
	{
		// During the tutorial the main pile is refused. Text is shown only when none is already
		// displaying, so repeated clicks do not stack messages.
		if (EditGemsTutorial)
		{
			if (!Singleton<TextDisplayer>.Instance.Displaying)
			{
				StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("Other one."));
			}
			return;
		}
		state = State.MainDeck;
		SetDeckPilesEnabled(pilesEnabled: false);
		StartCoroutine(CleanUpDeckPiles(selectedMainPile: true, selectedSidePile: false));
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		// The 0.2 s delay matches the DestroyCards duration used for the chosen pile in
		// CleanUpDeckPiles.
		CustomCoroutine.WaitThenExecute(0.2f, delegate
		{
			ArrayDeck(SaveManager.SaveFile.CurrentDeck.Cards);
		});
	}

	private void OnSideDeckSelected()
	{
		// Built first so the laid-out cards reflect the current saved distribution.
		BuildSideDeck();
		state = State.EditGems;
		StartCoroutine(CleanUpDeckPiles(selectedMainPile: false, selectedSidePile: true));
		SetDeckPilesEnabled(pilesEnabled: false);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		CustomCoroutine.WaitThenExecute(0.2f, delegate
		{
			// OnGemCardSelected is passed as the click callback, so each laid-out card can be
			// cycled.
			ArrayDeck(sideDeck, OnGemCardSelected);
		});
	}

	/// <summary>
	/// Adds green, then orange, then blue vessels, using counts from slots 0, 1 and 2. For example,
	/// {3,2,3} yields 3 green, 2 orange and 3 blue cards.
	/// </summary>
	private void BuildSideDeck()
	{
		// Cleared so repeated selections do not add onto the previous list.
		sideDeck.Clear();
		for (int i = 0; i < Part3SaveData.Data.deckGemsDistribution[0]; i++)
		{
			sideDeck.Add(GetGemCard("EmptyVessel_GreenGem"));
		}
		for (int j = 0; j < Part3SaveData.Data.deckGemsDistribution[1]; j++)
		{
			sideDeck.Add(GetGemCard("EmptyVessel_OrangeGem"));
		}
		for (int k = 0; k < Part3SaveData.Data.deckGemsDistribution[2]; k++)
		{
			sideDeck.Add(GetGemCard("EmptyVessel_BlueGem"));
		}
	}

	private void OnGemCardSelected(SelectableCard gemCard)
	{
		// Each branch moves one count from the card's colour slot to the next one. Clicking green
		// with {3,2,3} gives {2,3,3}. The card's info is swapped in place; the sideDeck list is
		// not updated here, but BuildSideDeck rebuilds it on the next selection.
		string name = gemCard.Info.name;
		if (name == "EmptyVessel_GreenGem")
		{
			Part3SaveData.Data.deckGemsDistribution[0]--;
			Part3SaveData.Data.deckGemsDistribution[1]++;
			gemCard.SetInfo(GetGemCard("EmptyVessel_OrangeGem"));
		}
		else if (name == "EmptyVessel_OrangeGem")
		{
			Part3SaveData.Data.deckGemsDistribution[1]--;
			Part3SaveData.Data.deckGemsDistribution[2]++;
			gemCard.SetInfo(GetGemCard("EmptyVessel_BlueGem"));
		}
		else if (name == "EmptyVessel_BlueGem")
		{
			Part3SaveData.Data.deckGemsDistribution[2]--;
			Part3SaveData.Data.deckGemsDistribution[0]++;
			gemCard.SetInfo(GetGemCard("EmptyVessel_GreenGem"));
		}
		// The effect plays on every click, even when the name matches no vessel.
		gemCard.Anim.LightNegationEffect();
	}

	private CardInfo GetGemCard(string cardId)
	{
		// Each call creates a new side deck mod built from the current save data.
		CardInfo cardByName = CardLoader.GetCardByName(cardId);
		ApplySideDeckAbilitiesToCard(cardByName);
		return cardByName;
	}

	private void ApplySideDeckAbilitiesToCard(CardInfo cardInfo)
	{
		CardModificationInfo cardModificationInfo = new CardModificationInfo();
		// One mod carries all current sideDeckAbilities, flagged as sideDeckMod.
		cardModificationInfo.abilities.AddRange(Part3SaveData.Data.sideDeckAbilities);
		cardModificationInfo.sideDeckMod = true;
		cardInfo.Mods.Add(cardModificationInfo);
	}

	private void SetDeckPilesEnabled(bool pilesEnabled)
	{
		// Both piles are always enabled or disabled together.
		mainDeckInteractable.SetEnabled(pilesEnabled);
		sideDeckInteractable.SetEnabled(pilesEnabled);
	}
}
