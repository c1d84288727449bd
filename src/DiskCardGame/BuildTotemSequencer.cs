/*
 * Runs the woodcarver event, where the player picks one new totem piece and then joins a top (a
 * tribe) with a bottom (an ability) into the run's single totem. BuildTotem drives the whole flow.
 * It removes the old totem and lays out owned pieces through FillInventorySlots. It then offers
 * new pieces through NewPiecePhase, or a card through TotemSlotsFullSequence when every inventory
 * slot is full, and hands over to BuildPhase. The phase field tells OnViewChanged how to react
 * when the camera moves, and selectedTop and selectedBottom are shared by the build click
 * handlers, OnViewChanged and BuildPhase's wait loops. Choices are stored in RunState.Run lists,
 * which FillInventorySlots reads back on the next visit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
    public class BuildTotemSequencer : SelectItemsSequencer
    {
        /// <summary>
        /// Selects how OnViewChanged reacts. In PickingNewPiece, looking at the inventory swaps
        /// which slots take clicks; in Building, leaving the table view for the inventory takes an
        /// assembled totem apart; None does neither.
        /// </summary>
        private enum Phase
        {
            None,
            PickingNewPiece,
            Building
        }

        /// <summary>
        /// Slots showing the pieces already owned in this run; they also receive the newly chosen
        /// piece and serve as the pick list during building.
        /// </summary>
        [SerializeField]
        private List<SelectableItemSlot> inventorySlots;

        [SerializeField]
        private GameObject log;

        /// <summary>
        /// Holds the combined totem while the player decides; clicking it while it has an item
        /// confirms the build.
        /// </summary>
        [SerializeField]
        private SelectableItemSlot completeTotemSlot;

        [SerializeField]
        private GameObject selectableCardPrefab;

        /// <summary>
        /// Lets the player go back to the inventory after a manual assembly; its handler only
        /// switches view, and OnViewChanged does the undoing.
        /// </summary>
        [SerializeField]
        private MainInputInteractable returnToInventoryInteractable;

        private Phase phase = Phase.None;

        /// <summary>
        /// Inventory slot whose top piece is set aside for assembly, or null while none is;
        /// BuildPhase waits on this and selectedBottom, and OnViewChanged resets both.
        /// </summary>
        private SelectableItemSlot selectedTop = null;

        private SelectableItemSlot selectedBottom = null;

        /// <summary>
        /// Resting position captured in Start, so the sequencer can be pushed back during deck
        /// review and returned to the same place.
        /// </summary>
        private Vector3 baseParentPos;

        private const int NUM_PIECE_CHOICES = 3;

        protected override void Start()
        {
            base.Start();

            baseParentPos = transform.position;

            returnToInventoryInteractable.CursorSelectStarted += delegate (MainInputInteractable i)
            {
                Singleton<ViewManager>.Instance.SwitchToView(View.TotemInventory, false, false);
            };
            // Kept off until BuildPhase has assembled a totem by hand; the automatic one-pair case
            // never turns it on.
            returnToInventoryInteractable.SetEnabled(false);
        }

        /// <summary>
        /// Entry coroutine for the event; it subscribes OnViewChanged here and removes it near the
        /// end, so the view handler is attached for the length of this sequence.
        /// </summary>
        public IEnumerator BuildTotem(BuildTotemNodeData nodeData)
        {
            Singleton<ViewManager>.Instance.ViewChanged += OnViewChanged;

            StoryEventsData.SetEventCompleted(StoryEvent.WoodcarverMet, false, true);

            phase = Phase.PickingNewPiece;
            Singleton<TableRuleBook>.Instance.SetOnBoard(true);

            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.TotemPieceSelection, false);

            // Displace existing totem
            if (Part1ItemsManager.Instance.Totems.Count > 0)
            {
                // Only the first entry is removed; the new totem takes its place, matching
                // BuildPhase, which clears RunState.Run.totems before adding the new definition.
                Totem existingTotem = Part1ItemsManager.Instance.Totems[0];
                existingTotem.PlayExitAnimation();
                yield return new WaitForSeconds(0.15f);
                UnityEngine.Object.Destroy(existingTotem.gameObject);
            }

            yield return new WaitForSeconds(0.25f);

            log.SetActive(true);
            yield return new WaitForSeconds(0.1f);

            // Must run before the empty slot check below, since that check reads the slots it
            // fills.
            yield return FillInventorySlots();

            if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems))
            {
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialWoodcarverIntro", TextDisplayer.MessageAdvanceMode.Input);
            }

            LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Woodcarver);

            // A null result means every inventory slot holds a piece, so no new piece can be
            // stored and a card is offered instead; the build phase follows in both cases.
            if (GetFirstEmptyInventorySlot() == null)
            {
                yield return new WaitForSeconds(0.5f);

                yield return TotemSlotsFullSequence();
            }
            else
            {
                if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems))
                {
                    yield return new WaitForSeconds(1f);

                    // Started rather than yielded, so the prompt shows while NewPiecePhase lays
                    // out the choices.
                    StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("Choose.", 4f, 0f, Emotion.Neutral,
                    TextDisplayer.LetterAnimation.Jitter));
                }
                else
                {
                    yield return new WaitForSeconds(0.25f);
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("WoodcarverIntro", TextDisplayer.MessageAdvanceMode.Input);
                }

                yield return NewPiecePhase(nodeData);
            }

            // Set before BuildPhase so view changes during building reach the disassembly branch
            // of OnViewChanged.
            phase = Phase.Building;

            yield return BuildPhase();

            Singleton<OpponentAnimationController>.Instance.ClearLookTarget();
            phase = Phase.None;
            Singleton<RuleBookController>.Instance.SetShown(false);

            // Removes every owned piece from the table. The selected top and bottom skip the exit
            // animation because they already played it when set aside, and the 0.25 second delay
            // on Destroy leaves time for the other pieces' animation.
            foreach (SelectableItemSlot slot in inventorySlots)
            {
                if (slot.Item != null)
                {
                    if (slot != selectedTop && slot != selectedBottom)
                    {
                        slot.Item.PlayExitAnimation();
                    }
                    UnityEngine.Object.Destroy(slot.Item.gameObject, 0.25f);
                    yield return new WaitForSeconds(0.02f);
                }
            }
            yield return new WaitForSeconds(0.15f);

            log.GetComponentInChildren<Animator>().SetTrigger("exit");
            // Hides the log once its exit animation has had time to run, without holding up this
            // coroutine.
            CustomCoroutine.WaitThenExecute(0.25f, delegate ()
            {
                log.SetActive(false);
            }, false);
            yield return new WaitForSeconds(0.1f);

            Singleton<TableRuleBook>.Instance.SetOnBoard(false);

            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            yield return new WaitForSeconds(0.1f);

            // Unsubscribed before handing control to the map, so later view changes no longer
            // reach this sequencer.
            Singleton<ViewManager>.Instance.ViewChanged -= OnViewChanged;

            if (Singleton<GameFlowManager>.Instance != null)
            {
                Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map);
            }

            yield break;
        }

        /// <summary>
        /// Shows each generated piece in the base class's slots, waits for one click, records the
        /// piece in RunState.Run and copies it into the first empty inventory slot; BuildTotem
        /// calls this only after confirming such a slot exists.
        /// </summary>
        private IEnumerator NewPiecePhase(BuildTotemNodeData nodeData)
        {
            // Captured by the click handlers below and polled by the WaitUntil, which is how a
            // click ends the wait.
            SelectableItemSlot selectedSlot = null;

            // Seeded from the save file, so the same save state yields the same offer.
            List<ItemData> totemChoices = GenerateTotemChoices(nodeData, SaveManager.SaveFile.GetCurrentRandomSeed());

            yield return new WaitForSeconds(0.25f);

            foreach (SelectableItemSlot slot in slots)
            {
                int slotIndex = slots.IndexOf(slot);

                // Slots beyond the number of choices stay untouched and get no handlers.
                if (slotIndex < totemChoices.Count)
                {
                    CreatePieceInSlot(totemChoices[slotIndex], slot);
                    
                    slot.CursorSelectStarted += delegate (MainInputInteractable i)
                    {
                        selectedSlot = i as SelectableItemSlot;
                    };
                    slot.CursorEntered += delegate (MainInputInteractable i)
                    {
                        Singleton<OpponentAnimationController>.Instance.SetLookTarget(i.transform, 2f * Vector3.up);
                    };

                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield return new WaitForSeconds(0.5f);

            // Clicks become possible only from here, after every piece has been placed.
            SetSlotCollidersEnabled(true);

            yield return new WaitUntil(() => selectedSlot != null);

            Singleton<RuleBookController>.Instance.SetShown(false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;

            // A top is stored by its tribe and a bottom by its ability; FillInventorySlots and
            // GenerateTotemChoices read these lists back.
            if (selectedSlot.Item.Data is TotemTopData)
            {
                RunState.Run.totemTops.Add((selectedSlot.Item.Data as TotemTopData).prerequisites.tribe);
            }
            else
            {
                RunState.Run.totemBottoms.Add((selectedSlot.Item.Data as TotemBottomData).effectParams.ability);
            }

            DisableSlotsAndExitItems(selectedSlot);

            Singleton<OpponentAnimationController>.Instance.ClearLookTarget();

            yield return new WaitForSeconds(0.2f);

            selectedSlot.Item.PlayExitAnimation();

            yield return new WaitForSeconds(0.15f);

            // The chosen piece reappears in the inventory from the same data, taking the first
            // free slot.
            CreatePieceInSlot(selectedSlot.Item.Data, GetFirstEmptyInventorySlot());
            SetSlotsActive(false);
        }

        /// <summary>
        /// Picks one of three paths from the owned counts. With two tops and one bottom the total 3
        /// is above 2 and both kinds exist, so the player picks by hand. One top and one bottom
        /// assemble automatically. One top and no bottom cannot make a totem, so dialogue plays and
        /// the method returns with RunState.Run.totems unchanged.
        /// </summary>
        private IEnumerator BuildPhase()
        {
            selectedTop = null;
            selectedBottom = null;

            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            if (RunState.Run.totemTops.Count + RunState.Run.totemBottoms.Count > 2 &&
                RunState.Run.totemTops.Count > 0 && RunState.Run.totemBottoms.Count > 0)
            {
                SetInventorySlotsSelectable(true);
                Singleton<ViewManager>.Instance.SwitchToView(View.TotemInventory);

                yield return new WaitForSeconds(0.05f);
                // These handlers stay in place until the confirmation loop ends, where
                // ClearDelegates is called on each inventory slot.
                foreach (SelectableItemSlot slot in inventorySlots)
                {
                    slot.CursorSelectStarted += delegate (MainInputInteractable i)
                    {
                        OnSlotSelectedForBuild(i as SelectableItemSlot);
                    };
                    slot.CursorEntered += delegate (MainInputInteractable i)
                    {
                        Singleton<OpponentAnimationController>.Instance.SetLookTarget(i.transform, 2f * Vector3.up);
                    };
                }
            }
            else if (AutoAssembleTotem())
            {
                // With exactly one of each, these finds return the only top and bottom, so the
                // loop below needs no choice from the player.
                selectedTop = inventorySlots.Find((x) => x.Item != null && x.Item.Data is TotemTopData);
                selectedBottom = inventorySlots.Find((x) => x.Item != null && x.Item.Data is TotemBottomData);

                yield return new WaitForSeconds(0.2f);

                selectedTop.Item.PlayExitAnimation();
                yield return new WaitForSeconds(0.1f);

                selectedBottom.Item.PlayExitAnimation();
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return LeshyAnimationController.Instance.TakeOffMask();
                if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems))
                {
                    yield return new WaitForSeconds(0.25f);

                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialWoodcarverIncomplete", TextDisplayer.MessageAdvanceMode.Input);

                    yield return new WaitForSeconds(0.25f);
                }
                else
                {
                    yield return new WaitForSeconds(0.25f);
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("WoodcarverOutro", TextDisplayer.MessageAdvanceMode.Input);
                    yield return new WaitForSeconds(0.75f);
                }
                // Leaves before the confirmation loop, so no totem is built and selectedTop and
                // selectedBottom stay null.
                yield break;
            }

            // Set only by clicking the complete totem slot while it holds an item.
            bool totemConfirmed = false;
            completeTotemSlot.CursorSelectStarted += delegate (MainInputInteractable i)
            {
                totemConfirmed = completeTotemSlot.Item != null;
            };

            // Each pass assembles the current pair, then waits until the pair is broken up through
            // OnViewChanged or the player confirms; a broken pair sends control back here for a
            // new one.
            while (!totemConfirmed)
            {
                // Manual building needs the building control mode and an unlocked view so the
                // player can reach the inventory; in the automatic case the pair is already set
                // and the view stays locked.
                if (!AutoAssembleTotem())
                {
                    Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.TotemBuilding);
                    Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
                }

                // Filled by OnSlotSelectedForBuild once the player has set aside one top and one
                // bottom.
                yield return new WaitUntil(() => { return selectedTop != null && selectedBottom != null; });

                Singleton<RuleBookController>.Instance.SetShown(false);

                Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.TotemPieceSelection);
                Singleton<ViewManager>.Instance.SwitchToView(View.Default);
                Singleton<OpponentAnimationController>.Instance.ClearLookTarget();
                
                yield return AssembleTotem(selectedTop, selectedBottom);

                // With a single possible pair there is nothing to swap, so the way back to the
                // inventory stays off and confirming is the only exit.
                if (!AutoAssembleTotem())
                {
                    returnToInventoryInteractable.SetEnabled(true);
                }

                // OnViewChanged nulls both selections when the player leaves the table view for
                // the inventory, which releases this wait.
                yield return new WaitUntil(() => (selectedTop == null || selectedBottom == null || totemConfirmed));
                returnToInventoryInteractable.SetEnabled(false);
                Singleton<RuleBookController>.Instance.SetShown(false);
            }

            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            foreach (SelectableItemSlot slot in inventorySlots)
            {
                slot.ClearDelegates();
            }

            // Valid only after confirmation, since totemConfirmed needs an item in this slot.
            TotemItemData completedTotem = completeTotemSlot.Item.Data as TotemItemData;
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems))
            {
                // Fills the tutorial line with the translated ability name and tribe name; marking
                // the mechanic learned afterwards moves later visits onto the non-tutorial
                // branches here and in GenerateTotemChoices.
                string[] customDialogue = {
                    Localization.Translate(AbilitiesUtil.GetInfo(completedTotem.bottom.effectParams.ability).rulebookName),
                    Localization.Translate(completedTotem.top.prerequisites.tribe.ToString()),
                };
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialWoodcarverComplete", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, customDialogue);
                ProgressionData.SetMechanicLearned(MechanicsConcept.BuildingTotems);
            }
            else
            {
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("WoodcarverOutro", TextDisplayer.MessageAdvanceMode.Input);
            }

            TotemDefinition newTotem = new TotemDefinition();
            newTotem.tribe = completedTotem.top.prerequisites.tribe;
            newTotem.ability = completedTotem.bottom.effectParams.ability;
            // Clearing first leaves exactly one totem definition after the build.
            RunState.Run.totems.Clear();
            RunState.Run.totems.Add(newTotem);
            
            completeTotemSlot.SetEnabled(false);
            completeTotemSlot.ClearDelegates();
            completeTotemSlot.Item.PlayExitAnimation();
            UnityEngine.Object.Destroy(completeTotemSlot.Item.gameObject, 0.25f);
            yield return new WaitForSeconds(0.3f);

            Singleton<ItemsManager>.Instance.UpdateItems();

            Singleton<OpponentAnimationController>.Instance.ClearLookTarget();
            yield return LeshyAnimationController.Instance.TakeOffMask();

            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Runs when every inventory slot is full: instead of a piece, the player takes an Amalgam
        /// card with one random ability mod drawn from the save's seed. The card is placed over the
        /// base class's second slot and waits for a click before going into the deck.
        /// </summary>
        private IEnumerator TotemSlotsFullSequence()
        {
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("WoodcarverMaxPieces", TextDisplayer.MessageAdvanceMode.Input);

            GameObject cardObj = GameObject.Instantiate(selectableCardPrefab);
            cardObj.transform.position = slots[1].transform.position + Vector3.up * 0.01f;
            cardObj.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            SelectableCard card = cardObj.GetComponent<SelectableCard>();

            card.EnterBoard(0.3f, new Vector3(1f, 2f, 0f));

            CardInfo info = CardLoader.GetCardByName("Amalgam");
            CardModificationInfo mod = CardLoader.GetRandomAbilityModForCard(SaveManager.SaveFile.GetCurrentRandomSeed(), info);
            info.Mods.Add(mod);

            yield return new WaitForSeconds(0.1f);

            Singleton<ViewManager>.Instance.SwitchToView(View.Choices, false, true);

            yield return new WaitForSeconds(0.1f);

            bool cardSelected = false;
            card.Initialize(info, delegate (SelectableCard c)
            {
                cardSelected = true;
            }, null);

            yield return new WaitUntil(() => cardSelected);

            // Adds the card to the deck, then disables it and slides it back, destroying the
            // object when the tween finishes.
            RunState.Run.playerDeck.AddCard(card.Info);
            card.SetInteractionEnabled(false);
            card.SetEnabled(false);
            Tween.Position(card.transform, card.transform.position + Vector3.back * 5f, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate ()
            {
                UnityEngine.Object.Destroy(cardObj);
            }, true);
            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// Called on each view change while BuildTotem is subscribed; the slot handling depends on
        /// phase, while deck review placement applies in any phase.
        /// </summary>
        private void OnViewChanged(View newView, View oldView)
        {
            bool inInventory = newView == View.TotemInventory;

            if (phase == Phase.PickingNewPiece)
            {
                // Looking at the inventory enables its slots and ability icons while the choice
                // slots stop taking clicks; looking away reverses both.
                SetInventorySlotsEnabled(inInventory);
                SetSlotCollidersEnabled(!inInventory);
            }

            if (phase == Phase.Building)
            {
                if (inInventory)
                {
                    returnToInventoryInteractable.SetEnabled(false);

                    // Undo unwanted top/bottom selection
                    if (oldView == View.Default && completeTotemSlot.Item != null)
                    {
                        // DisassembleTotem receives the current slots before they are nulled, and
                        // nulling releases BuildPhase's wait so it loops for a new pair.
                        StartCoroutine(DisassembleTotem(selectedTop, selectedBottom));
                        selectedTop = selectedBottom = null;
                    }
                }

                SetInventorySlotsEnabled(inInventory);
            }

            // Handle parent movement for deck review
            if (newView == View.MapDeckReview)
            {
                // Moves the sequencer two units back during deck review; the branch below restores
                // baseParentPos when that view is left.
                Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(true, this.transform, baseParentPos + Vector3.back * 2f);
            }
            else if (oldView == View.MapDeckReview)
            {
                Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(false, this.transform, baseParentPos);
            }
        }

        /// <summary>
        /// Builds the combined data from the two slots' items and shows it in completeTotemSlot; it
        /// finishes in one step but is a coroutine so BuildPhase can yield it.
        /// </summary>
        private IEnumerator AssembleTotem(SelectableItemSlot topSlot, SelectableItemSlot bottomSlot)
        {
            TotemItemData newTotemData = new TotemItemData();
            newTotemData.top = topSlot.Item.Data as TotemTopData;
            newTotemData.bottom = bottomSlot.Item.Data as TotemBottomData;

            completeTotemSlot.SetEnabled(true);
            completeTotemSlot.CreateItem(newTotemData);

            yield break;
        }

        /// <summary>
        /// Reverses AssembleTotem on screen: hides the combined totem, then plays the enter
        /// animation of the top and then the bottom piece 0.1 seconds apart. Both slots must still
        /// hold their items.
        /// </summary>
        private IEnumerator DisassembleTotem(SelectableItemSlot topSlot, SelectableItemSlot bottomSlot)
        {
            completeTotemSlot.SetEnabled(false);
            completeTotemSlot.Item.PlayExitAnimation();

            yield return new WaitForSeconds(0.1f);

            topSlot.Item.PlayEnterAnimation();

            yield return new WaitForSeconds(0.1f);

            bottomSlot.Item.PlayEnterAnimation();

            yield break;
        }

        /// <summary>
        /// Rebuilds owned pieces from RunState.Run and leaves them unselectable and disabled until
        /// OnViewChanged or BuildPhase turns them on. inventorySlots needs at least as many entries
        /// as owned pieces.
        /// </summary>
        private IEnumerator FillInventorySlots()
        {
            // Place existing totem pieces
            List<ItemData> choices = new List<ItemData>();
            List<ItemData> choices2 = new List<ItemData>();

            foreach (Tribe topTribe in RunState.Run.totemTops)
                choices.Add(new TotemTopData(topTribe));
            foreach (Ability bottomAbility in RunState.Run.totemBottoms)
                choices2.Add(new TotemBottomData(bottomAbility));

            List<ItemData> inventory = TotemsUtil.AlternateTopsAndBottoms(choices, choices2);
            for (int i = 0; i < inventory.Count; i++)
            {
                inventorySlots[i].CreateItem(inventory[i]);
                inventorySlots[i].Item.GetComponent<Animator>().enabled = true;
                inventorySlots[i].Selectable = false;
                yield return new WaitForSeconds(0.05f);
            }

            SetInventorySlotsEnabled(false);
        }
        
        /// <summary>
        /// Click handler during manual building. Choosing a piece of a kind already set aside puts
        /// the earlier one back and re-enables its slot, so at most one top and one bottom are
        /// held; a click on an empty slot does nothing.
        /// </summary>
        private void OnSlotSelectedForBuild(SelectableItemSlot slot)
        {
            if (slot.Item != null)
            {
                // Detatch new selected item
                if (slot.Item.Data is TotemTopData)
                {
                    if (selectedTop != null)
                    {
                        // Deselect old selected item
                        selectedTop.Item.PlayEnterAnimation(false);
                        selectedTop.SetEnabled(true);
                    }

                    selectedTop = slot;
                }
                else if (slot.Item.Data is TotemBottomData)
                {
                    if (selectedBottom != null)
                    {
                        // Deselect old selected item
                        selectedBottom.Item.PlayEnterAnimation(false);
                        selectedBottom.SetEnabled(true);
                    }
                    selectedBottom = slot;
                }

                slot.SetEnabled(false);
                slot.Item.PlayExitAnimation();
            }
        }

        /// <summary>
        /// True only with exactly one owned top and one owned bottom, the single case where the
        /// pair is fixed.
        /// </summary>
        private bool AutoAssembleTotem()
        {
            return RunState.Run.totemTops.Count == 1 && RunState.Run.totemBottoms.Count == 1;
        }

        /// <summary>
        /// Activates the slot so the item can be seen, and enables the item's Animator before the
        /// enter animation plays.
        /// </summary>
        private void CreatePieceInSlot(ItemData data, SelectableItemSlot slot)
        {
            slot.gameObject.SetActive(true);
            slot.CreateItem(data);
            slot.Item.GetComponent<Animator>().enabled = true;
            slot.Item.PlayEnterAnimation();
        }

        private void SetInventorySlotsSelectable(bool selectable)
        {
            foreach (SelectableItemSlot slot in inventorySlots)
            {
                slot.Selectable = selectable;
            }
        }

        /// <summary>
        /// Also toggles the ability icons inside each slot, so they follow the slot's state.
        /// </summary>
        private void SetInventorySlotsEnabled(bool slotsEnabled)
        {
            foreach (SelectableItemSlot slot in inventorySlots)
            {
                slot.SetEnabled(slotsEnabled);
                foreach (AbilityIconInteractable icon in slot.GetComponentsInChildren<AbilityIconInteractable>())
                {
                    icon.SetEnabled(slotsEnabled);
                }
            }
        }

        /// <summary>
        /// Returns null when every slot has an item; BuildTotem uses that to choose the card offer.
        /// </summary>
        private SelectableItemSlot GetFirstEmptyInventorySlot()
        {
            foreach (SelectableItemSlot slot in inventorySlots)
            {
                if (slot.Item == null)
                {
                    return slot;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds at most three pieces, tops first, then bottoms, advancing the seed after every
        /// roll. Tops exclude owned tribes, with Squirrel added only after its story event; bottoms
        /// come from learned abilities marked Part1Modular that are not owned yet.
        /// </summary>
        private List<ItemData> GenerateTotemChoices(BuildTotemNodeData nodeData, int randomSeed)
        {
            List<Tribe> topChoices = new List<Tribe> { Tribe.Bird, Tribe.Canine, Tribe.Hooved, Tribe.Insect, Tribe.Reptile };
            if (StoryEventsData.EventCompleted(StoryEvent.SquirrelHeadDiscovered)) topChoices.Add(Tribe.Squirrel);

            foreach (Tribe usedTop in RunState.Run.totemTops)
            {
                topChoices.Remove(usedTop);
            }

            List<Ability> bottomChoices = new List<Ability>(ProgressionData.Data.learnedAbilities);
            
            bottomChoices.RemoveAll(x => RunState.Run.totemBottoms.Contains(x) || !AbilitiesUtil.GetInfo(x).metaCategories.Contains(AbilityMetaCategory.Part1Modular));

            int topChoicesCount = 0;
            int bottomChoicesCount = 0;
            // During the tutorial the offer is three of one kind: tops if the player owns a
            // bottom, otherwise bottoms.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems))
            {
                if (RunState.Run.totemBottoms.Count > 0)
                {
                    topChoicesCount = 3;
                }
                else
                {
                    bottomChoicesCount = 3;
                }
            }
            else
            {
                // Outside the tutorial the top count is rolled, then overridden: two with no tops
                // owned, one with tops but no bottoms.
                topChoicesCount = SeededRandom.Range(1, 3, randomSeed++);
                if (RunState.Run.totemTops.Count == 0)
                {
                    topChoicesCount = 2;
                }
                else if (RunState.Run.totemBottoms.Count == 0)
                {
                    topChoicesCount = 1;
                }
            }

            // Bottoms fill the rest of the three. Example: two tops requested with one tribe left
            // gives one top, then 3 - 1 = 2 bottoms if two abilities remain.
            topChoicesCount = Mathf.Min(topChoicesCount, topChoices.Count);
            bottomChoicesCount = Mathf.Min(3 - topChoicesCount, bottomChoices.Count);

            List<ItemData> topData = new List<ItemData>();
            for (int i = 0; i < topChoicesCount; i++)
            {
                TotemTopData newTotem = new TotemTopData();
                newTotem.prerequisites = new TotemTopData.TriggerCardPrerequisites();
                // Each drawn tribe is removed, so no tribe repeats within one offer.
                newTotem.prerequisites.tribe = topChoices[SeededRandom.Range(0, topChoices.Count, randomSeed++)];
                topChoices.Remove(newTotem.prerequisites.tribe);
                topData.Add(newTotem);
            }

            List<ItemData> bottomData = new List<ItemData>();
            while (bottomData.Count < bottomChoicesCount)
            {
                TotemBottomData newTotem = new TotemBottomData();
                newTotem.effect = TotemEffect.CardGainAbility;
                newTotem.effectParams = new TotemBottomData.EffectParameters();
                // Fallback
                if (bottomChoices.Count == 0)
                {
                    newTotem.effectParams.ability = Ability.DrawRabbits;
                }
                else
                {
                    // Rolls a power cap and keeps only abilities at or below it; if none qualify
                    // nothing is added and the loop rolls again with the next seed.
                    int powerLevelRoll = SeededRandom.Range(0, 7, randomSeed++);
                    List<Ability> abilitiesInRange = bottomChoices.FindAll(x => AbilitiesUtil.GetInfo(x).powerLevel <= powerLevelRoll);
                    if (abilitiesInRange.Count > 0)
                    {
                        newTotem.effectParams.ability = abilitiesInRange[SeededRandom.Range(0, abilitiesInRange.Count, randomSeed++)];
                        bottomChoices.Remove(newTotem.effectParams.ability);
                        bottomData.Add(newTotem);
                    }
                }
            }

            return TotemsUtil.AlternateTopsAndBottoms(topData, bottomData);
        }
    }
}
