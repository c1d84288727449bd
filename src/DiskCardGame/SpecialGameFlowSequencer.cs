/*
 * Base for run-specific flow scripts attached to the game flow manager object. Subclasses override
 * properties such as map unroll speed, first-person start and the state and node to return to,
 * plus virtual hooks around state transitions, lost battles, candles and regions, all no-ops or
 * null by default. AddSequencerComponentForRun picks which subclass, if any, to add for the
 * current save and run. Two protected coroutines script a first-person errand.
 * FetchHoldableSequence disables the seat zone's first event and ReturnToTableSequence re-enables
 * it, so return should follow fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public abstract class SpecialGameFlowSequencer : ManagedBehaviour
    {
        public virtual float MapUnrollSpeed
        {
            get
            {
                return 1f;
            }
        }

        public virtual bool StartFirstNodeImmediately
        {
            get
            {
                return false;
            }
        }

        public virtual bool StartInFirstPersonMode
        {
            get
            {
                return false;
            }
        }

        public virtual GameState ReturnToTableGameState
        {
            get
            {
                return GameState.Map;
            }
        }

        public virtual NodeData ReturnToTableNodeData
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Checks in priority order and adds at most one component. Trailer builds and any Part 3,
        /// Grimora or Magnificus save get none. Otherwise a completed Part 3 wins over everything:
        /// a save with Part3Completed and a pending boss battle still gets the goodbye sequencer.
        /// Next comes an unfinished Leshy boss run, then the first incomplete tutorial stage, and
        /// null once all three are done.
        /// </summary>
        public static SpecialGameFlowSequencer AddSequencerComponentForRun(GameObject gameFlowManagerObj)
        {
            SpecialGameFlowSequencer result;

            if (ScriptDefines.SPECIAL_TRAILER_BUILD)
            {
                result = null;
            }
            else if (!SaveManager.SaveFile.IsPart3 && !SaveManager.SaveFile.IsGrimora && !SaveManager.SaveFile.IsMagnificus)
            {
                if (StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
                {
                    result = gameFlowManagerObj.AddComponent<LeshyGoodbyeGameFlowSequencer>();
                }
                else if (RunState.Run.leshyBossBattle && !RunState.Run.completed)
                {
                    result = gameFlowManagerObj.AddComponent<FinaleGameFlowSequencer>();
                }
                else if (!StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted))
                {
                    result = gameFlowManagerObj.AddComponent<TutorialGameFlowSequencer>();
                }
                else if (!StoryEventsData.EventCompleted(StoryEvent.TutorialRun2Completed))
                {
                    result = gameFlowManagerObj.AddComponent<Tutorial2GameFlowSequencer>();
                }
                else if (!StoryEventsData.EventCompleted(StoryEvent.TutorialRun3Completed))
                {
                    result = gameFlowManagerObj.AddComponent<Tutorial3GameFlowSequencer>();
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        public virtual PredefinedNodes GetPredefinedMapNodes()
        {
            return null;
        }

        public virtual PredefinedScenery GetPredefinedScenery()
        {
            return null;
        }

        public virtual IEnumerator PreGameStateTransition(GameState gameState)
        {
            yield break;
        }

        public virtual IEnumerator PostGameStateTransition(GameState gameState)
        {
            yield break;
        }

        public virtual IEnumerator CardBattleLost()
        {
            yield break;
        }

        public virtual IEnumerator CandleBlownOut()
        {
            yield break;
        }

        public virtual IEnumerator PrePlayerMarkerPlacedOnMap()
        {
            yield break;
        }

        public virtual IEnumerator RegionCompleted()
        {
            yield break;
        }

        protected PredefinedNodes LoadMapNodes(string fileName)
        {
            // Both loaders resolve file names under Data/AuthoredMapData/.
            return ResourceBank.Get<PredefinedNodes>("Data/AuthoredMapData/" + fileName);
        }

        protected PredefinedScenery LoadScenery(string fileName)
        {
            return ResourceBank.Get<PredefinedScenery>("Data/AuthoredMapData/" + fileName);
        }

        protected IEnumerator FetchHoldableSequence(string fetchDialogue, string reminderDialogue, string holdableName, bool closeMap = true)
        {
            // Waits for LookDown to be released first, so a press still held from earlier does not
            // count as the new one the loop waits for.
            yield return new WaitUntil(() => !InputButtons.GetButton(Button.LookDown));

            float hintTimer = 0f;
            bool gaveHint = false;
            while (!InputButtons.GetButton(Button.LookDown))
            {
                if (!gaveHint)
                {
                    hintTimer += Time.deltaTime;
                    // The down-view hint appears after more than 4 seconds, or on the first frame
                    // if first-person navigation was never learned; gaveHint stops the timer so it
                    // is shown once.
                    if (hintTimer > 4f || !ProgressionData.LearnedMechanic(MechanicsConcept.FirstPersonNavigation))
                    {
                        UIManager.Instance.ShowDownViewButton();
                        gaveHint = true;
                    }
                }
                yield return new WaitForEndOfFrame();
            }

            if (gaveHint)
            {
                UIManager.Instance.SetControlsHintShown(false);
            }

            GameFlowManager.Instance.TransitionToFirstPerson(closeMap);
            // Zone [0, 2] is treated as the player's seat; its first event stays disabled until
            // the end of ReturnToTableSequence.
            NavigationZone3D playerSeatNavZone = NavigationGrid.instance.zones[0, 2] as NavigationZone3D;
            playerSeatNavZone.events[0].disabled = true;

            TextDisplayer.Instance.Clear();
            yield return new WaitForSeconds(0.2f);
            yield return StopPlayerAndPlayDialogue(fetchDialogue);
            yield return new WaitForSeconds(2f);

            // Players new to navigation who are still in the seat zone get movement buttons until
            // they step out of it.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.FirstPersonNavigation) && 
                FirstPersonController.Instance.CurrentZone == playerSeatNavZone)
            {
                UIManager.Instance.ShowMovementButtons();
                yield return new WaitUntil(() => FirstPersonController.Instance.CurrentZone != playerSeatNavZone);
                UIManager.Instance.SetControlsHintShown(false);
            }

            // Facing north from the seat replays the reminder until the named holdable is held,
            // and the event is removed after that.
            NavigationEvent reminderEvent = new NavigationEvent();
            reminderEvent.direction = LookDirection.North;
            reminderEvent.eventToTrigger = delegate()
            {
                StartCoroutine(StopPlayerAndPlayDialogue(reminderDialogue));
            };
            playerSeatNavZone.events.Add(reminderEvent);

            yield return new WaitUntil(() => FirstPersonController.Instance.ItemHolder.HoldableNameMatches(holdableName));

            playerSeatNavZone.events.Remove(reminderEvent);
            yield break;
        }

        protected IEnumerator ReturnToTableSequence(string returnDialogue, string reminderDialogue, Func<bool> returnCondition, bool playGameTableAmbienceOnReturn = true)
        {
            if (!string.IsNullOrEmpty(returnDialogue))
            {
                yield return StopPlayerAndPlayDialogue(returnDialogue);
            }

            bool triggeredReturnToTable = false;

            NavigationZone3D playerSeatNavZone = NavigationGrid.instance.zones[0, 2] as NavigationZone3D;

            NavigationEvent returnToTableEvent = new NavigationEvent();
            returnToTableEvent.direction = LookDirection.North;
            returnToTableEvent.eventToTrigger = delegate()
            {
                triggeredReturnToTable = true;
            };
            playerSeatNavZone.events.Add(returnToTableEvent);

            NavigationEvent reminderEvent = new NavigationEvent();
            reminderEvent.direction = LookDirection.North;
            reminderEvent.eventToTrigger = delegate()
            {
                StartCoroutine(StopPlayerAndPlayDialogue(reminderDialogue));
            };
            playerSeatNavZone.events.Add(reminderEvent);

            while (!triggeredReturnToTable)
            {
                // The two events are kept mutually exclusive every frame. With returnCondition
                // true, facing north from the seat returns to the table; while it is false, the
                // reminder plays instead.
                returnToTableEvent.disabled = !returnCondition();
                reminderEvent.disabled = returnCondition();
                yield return new WaitForEndOfFrame();
            }

            // Removes both events added above and re-enables the first event disabled in
            // FetchHoldableSequence before leaving first person.
            playerSeatNavZone.events.Remove(reminderEvent);
            playerSeatNavZone.events.Remove(returnToTableEvent);
            playerSeatNavZone.events[0].disabled = false;

            GameFlowManager.Instance.TransitionFromFirstPerson(playGameTableAmbienceOnReturn);

            yield break;
        }

        private IEnumerator StopPlayerAndPlayDialogue(string dialogue)
        {
            // Locks movement and looking while the dialogue shows, and unlocks both once input
            // dismisses it.
            FirstPersonController.Instance.MoveLocked = FirstPersonController.Instance.LookLocked = true;

            yield return TextDisplayer.Instance.ShowUntilInput(dialogue, -2.5f, 0.5f);

            FirstPersonController.Instance.MoveLocked = FirstPersonController.Instance.LookLocked = false;
            yield break;
        }
    }
}
