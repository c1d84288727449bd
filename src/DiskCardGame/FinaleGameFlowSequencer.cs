/*
 * Drives the cabin scene that comes before the final LeshyBoss battle. Start launches
 * EnterCabinSequence, which blacks out the screen, locks the first-person controller and switches
 * off the cabin's lights, puzzles and candle holder. It then either quits the application when
 * ScriptDefines.STEAM_DEMO is set, or relights the hanging lamp, plays the "FinaleLeshyCabin"
 * dialogue and unlocks movement. On the return to the table, the flow goes straight to
 * GameState.CardBattle with a newly built boss node. A candle blown out with no lives left records
 * tutorial progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class FinaleGameFlowSequencer : SpecialGameFlowSequencer
    {
        public override bool StartInFirstPersonMode
        {
            get { return true; }
        }

        public override GameState ReturnToTableGameState
        {
            get { return GameState.CardBattle; }
        }

        public override NodeData ReturnToTableNodeData
        {
            get
            {
                // A new BossBattleNodeData is built on every read, so no instance is cached or
                // shared between reads.
                return CreateFinalBossNodeData();
            }
        }

        private void Start()
        {
            StartCoroutine(EnterCabinSequence());
        }

        public override IEnumerator CandleBlownOut()
        {
            // Only the run-ending case with zero lives records anything; any other candle loss
            // does nothing here.
            if (RunState.Run.playerLives == 0)
            {
                TrySetTutorialFlag();
                yield break;
            }

            yield break;
        }

        /// <summary>
        /// Marks one tutorial stage per call, the first of the three still unfinished. For example,
        /// with TutorialRunCompleted done and TutorialRun2Completed not, only TutorialRun2Completed
        /// is set. When all three are done, no event changes.
        /// </summary>
        public void TrySetTutorialFlag()
        {
            if (!StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted))
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted, false, true);
            }
            else if (!StoryEventsData.EventCompleted(StoryEvent.TutorialRun2Completed))
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun2Completed, false, true);
            }
            else if (!StoryEventsData.EventCompleted(StoryEvent.TutorialRun3Completed))
            {
                StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun3Completed, false, true);
            }

            // Both mechanics are recorded on every call, whichever branch above ran, or none.
            ProgressionData.SetMechanicLearned(MechanicsConcept.IntermediateCards);
            ProgressionData.SetMechanicLearned(MechanicsConcept.AdvancedCards);
        }

        private NodeData CreateFinalBossNodeData()
        {
            return new BossBattleNodeData
            {
                difficulty = 20,
                bossType = Opponent.Type.LeshyBoss,
                specialBattleId = "LeshyBattleSequencer"
            };
        }

        private IEnumerator EnterCabinSequence()
        {
            // A black overlay at full alpha and intensity hides the cabin while it is rearranged
            // below.
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(Color.black);
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 0f);
            FirstPersonController.Instance.MoveLocked = FirstPersonController.Instance.LookLocked = true;

            // Skip transition and disable lights
            yield return new WaitForEndOfFrame();
            ExplorableAreaManager.Instance.TransitionToBoard(0f);
            yield return new WaitForSeconds(1f);
            // The overlay is faded only after every light, puzzle and the candle holder is off, so
            // the player first sees a dark cabin.
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 10f);
            ExplorableAreaManager.Instance.DisableAllTransitionLights();
            ExplorableAreaManager.Instance.HandLight.gameObject.SetActive(false);
            ExplorableAreaManager.Instance.HangingLight.gameObject.SetActive(false);
            (ExplorableAreaManager.Instance as CabinManager).HangingLightFlame.gameObject.SetActive(false);
            (ExplorableAreaManager.Instance as CabinManager).PuzzleWardrobe.SetActive(false);
            (ExplorableAreaManager.Instance as CabinManager).CandlesPuzzle.SetActive(false);
            CandleHolder.Instance.gameObject.SetActive(false);
            // The arms stay resting until the non-demo path retracts them once the player is back
            // in the default view.
            LeshyAnimationController.Instance.LeftArm.PlayAnimation("rest_on_table");
            LeshyAnimationController.Instance.RightArm.PlayAnimation("rest_on_table");
            
            yield return new WaitForSeconds(3f);

            // Demo builds show three lines, play the scream sound three times 0.2 s apart and
            // quit, so the cabin is never relit there.
            if (ScriptDefines.STEAM_DEMO)
            {
                string dialogueLine = "Messing around with the save file?";
                string secondDialogLine = "Looking for spoilers in the demo?";
                string thirdDialogLine = "In [c:bR]my[c:] game?";

                yield return TextDisplayer.Instance.ShowUntilInput(dialogueLine, -2.5f, 0.5f, Emotion.Curious);
                yield return TextDisplayer.Instance.ShowUntilInput(secondDialogLine, -2.5f, 0.5f, Emotion.Curious);
                yield return TextDisplayer.Instance.ShowUntilInput(thirdDialogLine, -2.5f, 0.5f, Emotion.Anger);
                yield return new WaitForSeconds(1f);
                AudioController.Instance.PlaySound2D("mycologist_scream");
                yield return new WaitForSeconds(0.2f);
                AudioController.Instance.PlaySound2D("mycologist_scream");
                yield return new WaitForSeconds(0.2f);
                AudioController.Instance.PlaySound2D("mycologist_scream");
                yield return new WaitForSeconds(0.2f);
                Application.Quit();
            }
            else
            {
                // Reuses the hanging light disabled above, moved to (0, 10, 0.7) with a flicker
                // base intensity of 8 and the yellow game colour.
                Light hangingLight = ExplorableAreaManager.Instance.HangingLight;
                hangingLight.gameObject.SetActive(true);
                hangingLight.transform.position = new Vector3(0, 10f, 0.7f);
                hangingLight.GetComponent<FlickerLight>().BaseIntensity = 8f;
                hangingLight.color = GameColors.Instance.yellow;
                (ExplorableAreaManager.Instance as CabinManager).HangingLightFlame.gameObject.SetActive(true);
                (ExplorableAreaManager.Instance as CabinManager).HangingLightFlame.Play("candle_light", 0, 0f);
                CandleHolder.Instance.gameObject.SetActive(true);
                // Runs as its own coroutine, so it proceeds alongside the wait and dialogue
                // instead of blocking this sequence.
                StartCoroutine(CandleHolder.Instance.ReplenishFlamesSequence());

                yield return new WaitForSeconds(1.5f);
                yield return TextDisplayer.Instance.PlayDialogueEvent("FinaleLeshyCabin", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
                // Only movement is unlocked; LookLocked stays as set at the start of this
                // sequence.
                FirstPersonController.Instance.MoveLocked = false;
                yield return new WaitUntil(() => ViewManager.Instance.CurrentView == View.Default);
                LeshyAnimationController.Instance.LeftArm.SetTrigger("restontable_retract");
                LeshyAnimationController.Instance.RightArm.SetTrigger("restontable_retract");
            }
            yield break;
        }
    }
}
