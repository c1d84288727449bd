/*
 * Runs the oil-painting puzzle: the painting shows up to four card names for the player's board
 * slots, and placing matching cards solves it and offers a reward. Its SaveState lives in the save
 * file, and DisplaySaveState turns it into which puzzle, reward and take-reward objects are
 * active. A card placement first asks RespondsToOtherCardAssignedToSlot, which checks the slots,
 * then OnOtherCardAssignedToSlot marks the puzzle solved. Clicking the reward hands the matching
 * holdable to the player, whose own table sequence completes the redeem event. During the first,
 * tutorial run nothing is shown or solvable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class OilPaintingPuzzle : NonCardTriggerReceiver
    {
        [Serializable]
        public class SaveState
        {
            public const int NUM_REWARDS = 3;

            /// <summary>
            /// One redeem event per reward index, in the same order as the reward item lists.
            /// </summary>
            public static readonly StoryEvent[] REDEEM_EVENTS = new StoryEvent[NUM_REWARDS]
            {
                StoryEvent.CloverFound,
                StoryEvent.CandleArmFound,
                StoryEvent.BeeFigurineFound
            };

            /// <summary>
            /// Four entries, one per player slot, with null meaning that slot is unconstrained.
            /// </summary>
            public List<string> puzzleSolution;

            public bool puzzleSolved;

            /// <summary>
            /// Picks the reward item to show and hand over, and the region whose tribes
            /// GenerateSolution draws from.
            /// </summary>
            public int rewardIndex;

            public bool rewardTaken;

            /// <summary>
            /// The index is clamped to the last event, so for example rewardIndex 5 checks index 2,
            /// BeeFigurineFound.
            /// </summary>
            public bool RewardRedeemed => StoryEventsData.EventCompleted(REDEEM_EVENTS[Mathf.Min(rewardIndex, REDEEM_EVENTS.Length - 1)]);
        }

        [SerializeField]
        private Camera paintingRenderCamera;

        [SerializeField]
        private GenericMainInputInteractable takeRewardInteractable;

        [SerializeField]
        private ZoomInteractable zoomInteractable;

        [SerializeField]
        private GameObject puzzleParent;

        [SerializeField]
        private GameObject rewardParent;

        [SerializeField]
        private List<SelectableCard> solutionCards;

        [SerializeField]
        private List<HoldableInteractable> rewardHoldableItems;

        [SerializeField]
        private List<GameObject> rewardDisplayedItems;

        private bool FirstRun => !StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted);

        private bool renderedPaintingLastFrame;

        /// <summary>
        /// When true, the solution cards are refilled the next time the painting camera is active;
        /// DisplaySaveState sets it whenever the puzzle is shown.
        /// </summary>
        private bool displayPuzzleWhenActive = true;

        private SaveState state;

        private void Start()
        {
            state = SaveManager.SaveFile.oilPaintingState;
            // A reward taken but never redeemed is put back on display so it can be taken again.
            if (state.rewardTaken && !state.RewardRedeemed)
            {
                state.rewardTaken = false;
            }
            DisplaySaveState(state);
            takeRewardInteractable.CursorSelectStarted += delegate
            {
                OnRewardTaken();
            };
            zoomInteractable.DidZoomIn += OnZoomedIntoPainting;
        }

        public override void ManagedUpdate()
        {
            // The painting camera is active only in first person while facing south or east.
            bool renderPainting = DoRenderPainting();
            paintingRenderCamera.gameObject.SetActive(renderPainting);
            // activeInHierarchy is also false if a parent is inactive, so the fill waits until the
            // camera can really render.
            if (paintingRenderCamera.gameObject.activeInHierarchy && displayPuzzleWhenActive)
            {
                DisplayPuzzleSolution();
                displayPuzzleWhenActive = false;
            }
        }

        /// <summary>
        /// Builds a four-slot solution from the save's random seed: a Squirrel and one card of a
        /// tribe from the region selected by rewardIndex, in two different slots, with the other
        /// slots null.
        /// </summary>
        public static List<string> GenerateSolution()
        {
            List<string> solution = new List<string>
            {
                null,
                null,
                null,
                null
            };
            List<CardInfo> chosenCards = new List<CardInfo>();
            int seed = SaveManager.SaveFile.GetCurrentRandomSeed();
            chosenCards.Add(CardLoader.GetCardByName("Squirrel"));
            List<Tribe> region0Tribes = RegionProgression.Instance.regions[0][0].dominantTribes;
            List<Tribe> region1Tribes = RegionProgression.Instance.regions[1][0].dominantTribes;
            List<Tribe> region2Tribes = RegionProgression.Instance.regions[2][0].dominantTribes;
            // rewardIndex 1 uses region 1, 2 uses region 2, and every other value, such as 0 or 3,
            // uses region 0.
            List<Tribe> tribePool = ((SaveManager.SaveFile.oilPaintingState.rewardIndex != 1) ? region0Tribes : region1Tribes);
            if (SaveManager.SaveFile.oilPaintingState.rewardIndex == 2)
            {
                tribePool = region2Tribes;
            }
            // Each roll consumes and advances the seed, so the same save seed always gives the
            // same solution.
            Tribe tribe = tribePool[SeededRandom.Range(0, tribePool.Count, seed++)];
            chosenCards.Add(CardLoader.GetRandomChoosableCardOfTribe(seed++, tribe));
            if (chosenCards[1] == null)
            {
                // Wolf is the fallback when no card of the chosen tribe is returned.
                chosenCards[1] = CardLoader.GetCardByName("Wolf");
            }
            int slotIndex = SeededRandom.Range(0, solution.Count, seed++);
            if (chosenCards[0] != null)
            {
                solution[slotIndex] = chosenCards[0].name;
            }
            // Rerolls until it finds a slot the Squirrel did not take, so the two cards never
            // share a slot.
            while (solution[slotIndex] != null)
            {
                slotIndex = SeededRandom.Range(0, solution.Count, seed++);
            }
            solution[slotIndex] = chosenCards[1].name;
            return solution;
        }

        public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            // Only after the tutorial run and while unsolved; the player slots are compared by
            // index with the solution.
            if (!FirstRun && !state.puzzleSolved)
            {
                return PuzzleIsSolved(Singleton<BoardManager>.Instance.GetSlots(playerSlots: true));
            }
            return false;
        }

        public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            yield return new WaitForSeconds(0.2f);
            OnPuzzleSolved();
            yield return new WaitForSeconds(0.6f);
        }

        private void OnPuzzleSolved()
        {
            // The effects run as a coroutine while the state is updated and shown at once.
            StartCoroutine(PuzzleSolvedSequence());
            state.puzzleSolved = true;
            state.rewardTaken = false;
            DisplaySaveState(state);
            // Learning this mechanic stops OnZoomedIntoPainting from offering the hint again.
            ProgressionData.SetMechanicLearned(MechanicsConcept.OilPaintingPuzzle);
        }

        private void OnRewardTaken()
        {
            // With something already in hand the click does nothing.
            if (Singleton<FirstPersonController>.Instance.ItemHolder.Holdable == null)
            {
                rewardHoldableItems[state.rewardIndex].gameObject.SetActive(true);
                Singleton<FirstPersonController>.Instance.ItemHolder.PickUpHoldable(rewardHoldableItems[state.rewardIndex]);
                rewardHoldableItems[state.rewardIndex].PlayPickupSound();
                state.rewardTaken = true;
                DisplaySaveState(state);
            }
        }

        private void DisplaySaveState(SaveState saveState)
        {
            // The puzzle is shown while unsolved after the tutorial; otherwise SetPuzzleShown
            // shows the reward side instead.
            bool showPuzzle = !saveState.puzzleSolved && !FirstRun;
            SetPuzzleShown(showPuzzle);
            displayPuzzleWhenActive = showPuzzle;
            rewardDisplayedItems.ForEach(delegate(GameObject x)
            {
                x.SetActive(value: false);
            });
            if (!FirstRun && !saveState.rewardTaken)
            {
                // rewardIndex must be a valid index into rewardDisplayedItems.
                rewardDisplayedItems[saveState.rewardIndex].SetActive(value: true);
            }
            // The take interactable appears only after solving and before the reward is taken.
            takeRewardInteractable.gameObject.SetActive(!FirstRun && saveState.puzzleSolved && !saveState.rewardTaken);
        }

        private void SetPuzzleShown(bool shown)
        {
            puzzleParent.gameObject.SetActive(shown);
            rewardParent.gameObject.SetActive(!shown);
        }

        private bool DoRenderPainting()
        {
            if (Singleton<GameFlowManager>.Instance != null && Singleton<GameFlowManager>.Instance.CurrentGameState == GameState.FirstPerson3D)
            {
                // South or east returns true, other directions false.
                if (Singleton<FirstPersonController>.Instance.LookDirection != LookDirection.South)
                {
                    return Singleton<FirstPersonController>.Instance.LookDirection == LookDirection.East;
                }
                return true;
            }
            return false;
        }

        private void DisplayPuzzleSolution()
        {
            // Always four slots, so solutionCards and puzzleSolution need at least four entries.
            for (int i = 0; i < 4; i++)
            {
                if (state.puzzleSolution[i] != null)
                {
                    solutionCards[i].gameObject.SetActive(value: true);
                    solutionCards[i].SetInfo(CardLoader.GetCardByName(state.puzzleSolution[i]));
                }
                else
                {
                    solutionCards[i].gameObject.SetActive(value: false);
                }
            }
        }

        private bool PuzzleIsSolved(List<CardSlot> slots)
        {
            // The puzzle cannot be solved before first-person navigation has been learned.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.FirstPersonNavigation))
            {
                return false;
            }
            for (int i = 0; i < 4; i++)
            {
                // Null entries accept anything: with a solution of null, "Squirrel", null, "Wolf",
                // only slots 1 and 3 are checked and slots 0 and 2 may hold any card or none.
                if (state.puzzleSolution[i] != null)
                {
                    if (slots[i].Card == null)
                    {
                        return false;
                    }
                    if (slots[i].Card.Info.name != state.puzzleSolution[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private IEnumerator PuzzleSolvedSequence()
        {
            AudioController.Instance.PlaySound3D("oil_painting_activated", MixerGroup.TableObjectsSFX, Singleton<BoardManager>.Instance.transform.position + Vector3.right);
            yield return new WaitForSeconds(0.5f);
            Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.1f);
            Singleton<CameraEffects>.Instance.Shake(0.05f, 0.25f);
            Singleton<CameraEffects>.Instance.TweenOilPainting(1f, 0.05f);
            yield return new WaitForSeconds(0.5f);
            Singleton<CameraEffects>.Instance.TweenOilPainting(0f, 0.2f);
        }

        private void OnZoomedIntoPainting()
        {
            // The hint plays only before the puzzle mechanic is learned and after the goo bottle
            // has been found and has given its intro.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.OilPaintingPuzzle) && StoryEventsData.EventCompleted(StoryEvent.GooBottleFound) && GooBottleDialogueInteractable.Introduced)
            {
                StartCoroutine(HintSequence());
            }
        }

        private IEnumerator HintSequence()
        {
            zoomInteractable.enabled = false;
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("OilPaintingHint", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            // Movement and looking stay locked after the hint until the player zooms back out.
            Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = true);
            zoomInteractable.enabled = true;
            yield return new WaitUntil(() => !zoomInteractable.Zoomed);
            Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = false);
        }
    }
}
