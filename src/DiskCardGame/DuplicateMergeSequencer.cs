/*
 * Runs the mushroom merge event. Mushrooms appear, intro and doctor dialogue play, and the deck is
 * spawned as a pile. Then either the player picks two same-named cards to merge, or, with no
 * pairs, the doctor offers a choice of up to three cards drawn from the deck. A merge adds a mod
 * to the first card that carries the second card's stats and abilities, and removes the second
 * card from the deck. CleanUp undoes the table setup, and the game then moves to the map. Every
 * doctor dialogue with a line callback is followed by SetSideHeadTalking(false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DiskCardGame
{
	public class DuplicateMergeSequencer : ManagedBehaviour
	{
		/// <summary>
		/// The fromDuplicateMerge flag lets CombinePair tell whether a card was already merged
		/// before. The stats are added as adjustments, and the three decals mark the card visually.
		/// </summary>
		public static CardModificationInfo GetDuplicateMod(int attackBuff, int healthBuff)
		{
			return new CardModificationInfo
			{
				fromDuplicateMerge = true,
				attackAdjustment = attackBuff,
				healthAdjustment = healthBuff,
				DecalIds = 
				{
					AlternatingBloodDecal.GetBloodDecalId(),
					"decal_fungus",
					"decal_stitches"
				}
			};
		}

		public IEnumerator MergeSequence()
		{
			// The slot is shown but kept disabled here. Only the pair branch turns it on, through
			// RevealAndEnable.
			this.selectionSlot.gameObject.SetActive(true);
			this.selectionSlot.Disable();
			Singleton<TableRuleBook>.Instance.SetOnBoard(true);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.2f);
			AudioController.Instance.PlaySound3D("mushrooms_small_appear", MixerGroup.TableObjectsSFX, this.largeMushroom.transform.position, 1f, 0f, null, null, null, null, false);
			foreach (GameObject mushroom in this.mushrooms)
			{
				// Each mushroom is activated, and its collider is enabled 0.05s later, one after
				// another.
				mushroom.SetActive(true);
				yield return new WaitForSeconds(0.05f);
				mushroom.GetComponent<Collider>().enabled = true;
			}
			// The mechanic is marked learned only after a merge. If there are no pairs, this intro
			// plays again on the next visit.
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.DuplicateMerge))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DuplicateMergeIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Doctor, true);
			yield return new WaitForSeconds(1f);
			Singleton<ViewManager>.Instance.SwitchToView(View.MaskDialogue, false, true);
			Singleton<OpponentAnimationController>.Instance.SetHeadTrigger("doctor_idle");
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DoctorIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, new Action<DialogueEvent.Line>(this.OnDoctorDialogueLine));
			this.SetSideHeadTalking(false);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.1f);
			// Spawns one pile card per deck entry.
			yield return this.pile.SpawnCards(RunState.DeckList.Count, 0.5f);
			if (this.GetValidDuplicateCards().Count == 0)
			{
				yield return this.SelectDuplicateSequence();
			}
			else
			{
				AudioController.Instance.PlaySound3D("mushroom_large_appear", MixerGroup.TableObjectsSFX, this.largeMushroom.transform.position, 1f, 0f, null, null, null, null, false);
				// Schedules the hit sound 0.8s after the appear sound without blocking the
				// coroutine.
				CustomCoroutine.WaitThenExecute(0.8f, delegate
				{
					AudioController.Instance.PlaySound3D("mushroom_large_hit", MixerGroup.TableObjectsSFX, this.largeMushroom.transform.position, 1f, 0f, null, null, null, null, false);
				}, false);
				this.largeMushroom.SetActive(true);
				yield return new WaitForSeconds(0.5f);
				foreach (GameObject slotMushroom in this.slotMushrooms)
				{
					slotMushroom.SetActive(true);
					yield return new WaitForSeconds(0.05f);
					slotMushroom.GetComponent<Collider>().enabled = true;
				}
				this.selectionSlot.RevealAndEnable();
				// Clearing first keeps repeated visits from stacking several OnSlotSelected
				// handlers.
				this.selectionSlot.ClearDelegates();
				this.selectionSlot.CursorSelectStarted += new Action<MainInputInteractable>(this.OnSlotSelected);
				// OnSelectionEnded brings the stone in only when the slot holds a card, so
				// confirmation comes after a selection.
				yield return this.confirmStone.WaitUntilConfirmation();
				// Clearing again stops the slot from reopening the picker during the merge.
				this.selectionSlot.ClearDelegates();
				Singleton<RuleBookController>.Instance.SetShown(false, true);
				// selectionSlot.SelectedPair is the pair the player confirmed with the stone.
				yield return this.CombinePair(this.selectionSlot.SelectedPair);
				ProgressionData.SetMechanicLearned(MechanicsConcept.DuplicateMerge);
			}
			// This is started but not awaited, so taking off the mask overlaps CleanUp.
			base.StartCoroutine(LeshyAnimationController.Instance.TakeOffMask());
			yield return this.CleanUp();
			// With no GameFlowManager present, the sequence ends without a map transition.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		private IEnumerator SelectDuplicateSequence()
		{
			CardChoicesNodeData nodeData = new CardChoicesNodeData();
			// The list is empty when the deck is empty or when every card in it is onePerDeck.
			nodeData.overrideChoices = this.GetDuplicateCardChoices();
			if (nodeData.overrideChoices.Count > 0)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DuplicateMergeNoPairs", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, new Action<DialogueEvent.Line>(this.OnDoctorDialogueLine));
				Singleton<ViewManager>.Instance.SwitchToView(View.CardMergeSlots, false, false);
				yield return new WaitForSeconds(0.1f);
				yield return this.cardChoiceSequencer.CardSelectionSequence(nodeData);
				this.SetSideHeadTalking(false);
			}
			else
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DuplicateMergeNoPairsNoValid", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, new Action<DialogueEvent.Line>(this.OnDoctorDialogueLine));
				this.SetSideHeadTalking(false);
			}
			yield return new WaitForSeconds(0.1f);
			yield break;
		}

		private List<CardChoice> GetDuplicateCardChoices()
		{
			// Works on a copy, so removing entries does not touch the run's deck.
			List<CardInfo> deckCards = new List<CardInfo>(RunState.DeckList);
			deckCards.RemoveAll((CardInfo x) => x.onePerDeck);
			List<CardChoice> choices = new List<CardChoice>();
			// The seed is read once and then incremented for each draw. For a seed s, the picks
			// use s, s+1 and s+2.
			int currentRandomSeed = SaveManager.SaveFile.GetCurrentRandomSeed();
			// Draws at most three entries. Each drawn entry is removed, so the same entry is never
			// picked twice.
			while (deckCards.Count > 0 && choices.Count < 3)
			{
				CardInfo cardInfo = deckCards[SeededRandom.Range(0, deckCards.Count, currentRandomSeed++)];
				choices.Add(new CardChoice
				{
					CardInfo = CardLoader.GetCardByName(cardInfo.name)
				});
				deckCards.Remove(cardInfo);
			}
			return choices;
		}

		private IEnumerator CombinePair(SelectableCardPair pair)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.15f);
			LeshyAnimationController.Instance.RightArm.PlayAnimation("doctor_hand_intro");
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DuplicateMergeLookAway", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, new Action<DialogueEvent.Line>(this.OnDoctorDialogueLine));
			this.SetSideHeadTalking(false);
			Singleton<ViewManager>.Instance.SwitchToView(View.TableStraightDown, false, false);
			AudioController.Instance.PlaySound3D("mycologist_carnage", MixerGroup.TableObjectsSFX, this.largeMushroom.transform.position, 1f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(1f);
			Singleton<CameraEffects>.Instance.Shake(0.1f, 0.25f);
			this.bloodParticles1.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			Singleton<CameraEffects>.Instance.Shake(0.05f, 0.4f);
			this.paperParticles.gameObject.SetActive(true);
			yield return new WaitForSeconds(1f);
			this.bloodParticles2.gameObject.SetActive(true);
			Singleton<CameraEffects>.Instance.Shake(0.1f, 0.4f);
			yield return new WaitForSeconds(0.5f);
			// The achievement unlocks when either card in the pair already carries a
			// duplicate-merge mod.
			if (pair.LeftCard.Info.Mods.Exists((CardModificationInfo x) => x.fromDuplicateMerge) || pair.RightCard.Info.Mods.Exists((CardModificationInfo x) => x.fromDuplicateMerge))
			{
				AchievementManager.Unlock(Achievement.PART1_SPECIAL2);
			}
			// MergeCards changes the run's deck and returns the left card's info with the new mod
			// applied.
			CardInfo info = this.MergeCards(pair.LeftCard.Info, pair.RightCard.Info);
			this.mergedCard = this.SpawnMergedCard(info, pair.transform.position, pair.transform.eulerAngles);
			// The pair's cards are discarded here, and the new SelectableCard stands in their
			// place.
			this.selectionSlot.DestroyCard();
			this.selectionSlot.gameObject.SetActive(false);
			Singleton<ViewManager>.Instance.SwitchToView(View.CardMergeSlots, false, false);
			yield return new WaitForSeconds(0.15f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DuplicateMergeResult", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, new string[]
			{
				pair.LeftCard.Info.DisplayedNameLocalized
			}, null);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.1f);
			// mergedCard is kept in a field so it can be sent off the board at this point.
			this.mergedCard.ExitBoard(0.4f, new Vector3(1f, 0f, -2f));
			yield return new WaitForSeconds(0.5f);
			LeshyAnimationController.Instance.RightArm.SetTrigger("doctor_hide");
			// The arm is hidden one second after the hide trigger, presumably once that animation
			// has finished.
			CustomCoroutine.WaitThenExecute(1f, delegate
			{
				LeshyAnimationController.Instance.RightArm.SetHidden(true);
			}, false);
			// The particles are turned off so the next visit starts without them.
			this.bloodParticles1.gameObject.SetActive(false);
			this.bloodParticles2.gameObject.SetActive(false);
			this.paperParticles.gameObject.SetActive(false);
			yield break;
		}

		private SelectableCard SpawnMergedCard(CardInfo info, Vector3 position, Vector3 eulers)
		{
			SelectableCard card = UnityEngine.Object.Instantiate<GameObject>(ResourceBank.Get<GameObject>("Prefabs/Cards/SelectableCard")).GetComponent<SelectableCard>();
			card.transform.position = position;
			card.transform.eulerAngles = eulers;
			card.SetInfo(info);
			// The spawned card is display-only and cannot be interacted with.
			card.SetInteractionEnabled(false);
			return card;
		}

		private CardInfo MergeCards(CardInfo card1, CardInfo card2)
		{
			// For example, if card2 is 2/3, the mod gives card1 +2 attack and +3 health.
			CardModificationInfo duplicateMod = DuplicateMergeSequencer.GetDuplicateMod(card2.Attack, card2.Health);
			int count = 0;
			// Counts the abilities card1 already has from card-merge mods. Null mods are skipped
			// here.
			using (List<CardModificationInfo>.Enumerator enumerator = card1.Mods.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CardModificationInfo card1Mod = enumerator.Current;
					if (card1Mod != null && card1Mod.fromCardMerge)
					{
						count += card1Mod.abilities.Count;
					}
				}
			}
			using (List<CardModificationInfo>.Enumerator enumerator = card2.Mods.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CardModificationInfo card2Mod = enumerator.Current;
					// If any of card2's mods came from a card merge, the new mod is flagged
					// fromCardMerge too.
					if (card2Mod.fromCardMerge)
					{
						duplicateMod.fromCardMerge = true;
					}
					// Abilities from all of card2's mods are copied, not only the merge mods, up
					// to a combined cap of 4. For example, if card1 has 3 merged abilities and
					// card2 offers 2, only the first of card2's is added.
					using (List<Ability>.Enumerator abilityEnumerator = card2Mod.abilities.GetEnumerator())
					{
						while (abilityEnumerator.MoveNext())
						{
							Ability ability = abilityEnumerator.Current;
							if (duplicateMod.abilities.Count + count < MAX_CARDMERGE_ABILITIES_ON_CARD)
							{
								duplicateMod.abilities.Add(ability);
							}
						}
					}
				}
			}
			// card1 keeps its place in the deck with the extra mod, and card2 is removed from the
			// deck.
			RunState.Run.playerDeck.ModifyCard(card1, duplicateMod);
			RunState.Run.playerDeck.RemoveCard(card2);
			return card1;
		}

		private IEnumerator CleanUp()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			this.confirmStone.Exit();
			AudioController.Instance.PlaySound3D("mushroom_large_disappear", MixerGroup.TableObjectsSFX, this.largeMushroom.transform.position, 1f, 0f, null, null, null, null, false);
			foreach (GameObject slotMushroom in this.slotMushrooms)
			{
				// Colliders are turned off before the shrink starts, so the shrinking mushrooms
				// cannot be clicked.
				slotMushroom.GetComponent<Collider>().enabled = false;
				slotMushroom.GetComponentInChildren<Animator>().Play("mushroom_shrink", 0, 0f);
				yield return new WaitForSeconds(0.05f);
			}
			this.largeMushroom.GetComponentInChildren<Animator>().Play("exit", 0, 0f);
			// The large mushroom is deactivated 3s later, without blocking, so its exit clip can
			// finish.
			CustomCoroutine.WaitThenExecute(3f, delegate
			{
				this.largeMushroom.SetActive(false);
			}, false);
			AudioController.Instance.PlaySound3D("mushrooms_small_disappear", MixerGroup.TableObjectsSFX, this.largeMushroom.transform.position, 1f, 0f, null, null, null, null, false);
			foreach (GameObject mushroom in this.mushrooms)
			{
				mushroom.GetComponent<Collider>().enabled = false;
				mushroom.GetComponentInChildren<Animator>().Play("mushroom_shrink", 0, 0f);
				yield return new WaitForSeconds(0.05f);
			}
			yield return this.pile.DestroyCards(0.5f);
			yield return new WaitForSeconds(0.5f);
			this.confirmStone.SetStoneInactive();
			// Deactivation comes after the pile wait, which gives the shrink animations time to
			// play out.
			this.mushrooms.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			this.slotMushrooms.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			yield break;
		}

		private void OnSlotSelected(MainInputInteractable slot)
		{
			// Locks the slot and hides the stone while the deck picker is open.
			this.selectionSlot.SetEnabled(false);
			this.selectionSlot.ShowState(HighlightedInteractable.State.NonInteractable, false, 0.15f);
			this.confirmStone.Exit();
			List<CardInfo> validCards = this.GetValidDuplicateCards();
			// Sorting by name places the two copies of each card next to each other.
			validCards = validCards.OrderBy((CardInfo c) => c.name).ToList<CardInfo>();
			(slot as SelectCardFromDeckSlot).SelectFromCards(validCards, new Action(this.OnSelectionEnded), false);
		}

		private void OnSelectionEnded()
		{
			this.selectionSlot.SetShown(true, false);
			this.selectionSlot.ShowState(HighlightedInteractable.State.Interactable, false, 0.15f);
			Singleton<ViewManager>.Instance.SwitchToView(View.CardMergeSlots, false, true);
			// The stone appears only once the slot holds a card. Without one, the player can pick
			// again.
			if (this.selectionSlot.Card != null)
			{
				this.confirmStone.Enter();
			}
		}

		private List<CardInfo> GetValidDuplicateCards()
		{
			List<CardInfo> validCards = new List<CardInfo>();
			foreach (CardInfo card in RunState.DeckList)
			{
				// Skips names containing DEATHCARD, keeps only names that appear more than once in
				// the deck, and adds at most two entries per name. With three copies of a card,
				// the first two are kept.
				if (!card.name.Contains("DEATHCARD") && RunState.DeckList.FindAll((CardInfo x) => x.name == card.name).Count > 1 && validCards.FindAll((CardInfo x) => x.name == card.name).Count < 2)
				{
					validCards.Add(card);
				}
			}
			return validCards;
		}

		private void OnDoctorDialogueLine(DialogueEvent.Line line)
		{
			// Any speaker index other than 0 turns side-head talking on, and index 0 turns it off.
			this.SetSideHeadTalking(line.speakerIndex != 0);
		}

		private void SetSideHeadTalking(bool sideHeadTalking)
		{
			Singleton<OpponentAnimationController>.Instance.SetHeadBool("doctor_sidehead", sideHeadTalking);
			// Needs the current mask to carry a DoctorMask component, which MergeSequence sets up
			// with PutOnMask before any dialogue.
			LeshyAnimationController.Instance.CurrentMask.GetComponent<DoctorMask>().SetEyesActive(sideHeadTalking);
			// Leshy's own eye animations are paused while the side head talks.
			LeshyAnimationController.Instance.EyeAnimationsDisabled = sideHeadTalking;
		}

		[SerializeField]
		private CardPile pile;

		[SerializeField]
		private CardSingleChoicesSequencer cardChoiceSequencer;

		[SerializeField]
		private ParticleSystem bloodParticles1;

		[SerializeField]
		private ParticleSystem bloodParticles2;

		[SerializeField]
		private ParticleSystem paperParticles;

		[SerializeField]
		private GameObject largeMushroom;

		[SerializeField]
		private List<GameObject> mushrooms = new List<GameObject>();

		[SerializeField]
		private List<GameObject> slotMushrooms = new List<GameObject>();

		[SerializeField]
		private SelectCardPairFromDeckSlot selectionSlot;

		[SerializeField]
		private ConfirmStoneButton confirmStone;

		/// <summary>
		/// Holds the spawned merged card so it can be sent off the board later in CombinePair.
		/// </summary>
		private SelectableCard mergedCard;

		/// <summary>
		/// The cap on card-merge abilities that MergeCards will leave on one card.
		/// </summary>
		private const int MAX_CARDMERGE_ABILITIES_ON_CARD = 4;
	}
}
