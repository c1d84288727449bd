/*
 * Runs the Canvas boss fight's player choices: picking a face for the boss before the hand is
 * drawn, and composing battle rules that get painted and then enforced. Each rule is built in
 * CreateRuleSequence. Arrow buttons call the Increment/Decrement handlers to edit a fresh
 * CompositeBattleRule on the CreateRule face, and a screen click confirms it once it is valid. The
 * rule then goes to RulePaintingManager for its painting and to the CompositeRuleTriggerHandler
 * attached to the boss for execution. Rules are made at the first player upkeep after turn 0 while
 * the opponent has two lives, at the start of phase 2 (called from the boss opponent), and on the
 * third player upkeep with one life left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame.CompositeRules;
using Pixelplacement;

namespace DiskCardGame
{
    public class CanvasBattleSequencer : BossBattleSequencer
    {
        public override Opponent.Type BossType => Opponent.Type.CanvasBoss;

        protected override StoryEvent DefeatedStoryEvent => StoryEvent.CanvasDefeated;

        /// <summary>
        /// Null when the current opponent is not a CanvasBossOpponent, because of the as-cast.
        /// </summary>
        private CanvasBossOpponent CanvasBoss => TurnManager.Instance.Opponent as CanvasBossOpponent;

        /// <summary>
        /// Added to the boss at Start; the rule editors pass its Rules to the rule being edited,
        /// and CreateRuleSequence appends each confirmed rule to it.
        /// </summary>
        private CompositeRuleTriggerHandler rulesHandler;
        private CompositeRuleDisplayer ruleDisplayer;
        /// <summary>
        /// The rule being edited; CreateRuleSequence replaces it with a new one each time it runs.
        /// </summary>
        private CompositeBattleRule currentRule;
        private P03CanvasFace canvasFace;

        /// <summary>
        /// Phase-2 bookkeeping: turnsSincePhase2 counts player upkeeps seen with one life left, and
        /// made3rdRule ends that counting once the extra rule exists.
        /// </summary>
        private bool made3rdRule = false;
        private int turnsSincePhase2 = 0;

        private void Start()
        {
            // The handler is attached only when an opponent exists at Start; OnUpkeep and the rule
            // editors depend on it being set.
            if (TurnManager.Instance.Opponent != null)
            {
                this.rulesHandler = CanvasBoss.gameObject.AddComponent<CompositeRuleTriggerHandler>();
            }
        }

        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData encounterData = base.BuildCustomEncounter(nodeData);
            // Replaces the base turn plan with one built from the Canvas blueprint; 10 and false
            // are passed straight to EncounterBuilder.
            EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part3/CanvasBossPX");
            encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 10, false);

            return encounterData;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            return playerUpkeep;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            // First rule: only after turn 0, while the opponent still has two lives, and only when
            // no rule exists yet, so it happens at the first qualifying player upkeep.
            if (TurnManager.Instance.TurnNumber > 0 && TurnManager.Instance.Opponent.NumLives == 2 && this.rulesHandler.NumRules == 0)
            {
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasChooseRule1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
                yield return this.CreateRuleSequence();
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasChooseRule2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            }
            // With one life left, each player upkeep raises the counter; on the third one (counter
            // 3 > 2) another rule is made and the flag shuts this branch off.
            if (TurnManager.Instance.Opponent.NumLives == 1 && !made3rdRule)
            {
                this.turnsSincePhase2++;
                if (turnsSincePhase2 > 2)
                {
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasChooseThirdRule", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
                    yield return this.CreateRuleSequence();
                    made3rdRule = true;
                }
            }
            yield break;
        }

        public override IEnumerator PreHandDraw()
        {
            // The face is chosen only when the saved face is not valid, so a valid face already in
            // save data skips the sequence.
            if (!Part3SaveData.Data.ValidCanvasBossFace)
            {
                yield return ChooseFaceSequence();
            }
            yield break;
        }

        private IEnumerator ChooseFaceSequence()
        {
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasChooseFace1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);

            Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, true);
            yield return new WaitForSeconds(0.1f);
            // Keeps the CanvasBlank face's P03CanvasFace so the arrow and hover handlers can edit
            // and rotate it.
            this.canvasFace = P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.CanvasBlank, true, true).GetComponent<P03CanvasFace>();
            Singleton<P03ScreenInteractables>.Instance.ShowArrowButtons(this.DecrementFaceEyes, this.IncrementFaceEyes, this.DecrementFaceMouth, this.IncrementFaceMouth);

            // The confirm click is wired only after save data reports a valid face, so an
            // incomplete face cannot be confirmed.
            yield return new WaitUntil(() => Part3SaveData.Data.ValidCanvasBossFace);

            bool faceConfirmed = false;
            // Hovering the screen rotates the face; clicking sets the local flag that the delegate
            // captures.
            Singleton<P03ScreenInteractables>.Instance.AssignFaceMainInteractable(CursorType.Point,
                OnCursorEnterScreenForFace, OnCursorExitScreenForFace, null, delegate (MainInputInteractable i)
                {
                    faceConfirmed = true;
                }
            );

            yield return new WaitUntil(() => faceConfirmed);

            // Inputs are removed and the face is unrotated before the view changes, so a hover
            // still active at the moment of confirming leaves no rotation behind.
            Singleton<P03ScreenInteractables>.Instance.ClearFaceInteractables();
            Singleton<P03ScreenInteractables>.Instance.HideArrowButtons();
            canvasFace.SetRotated(false);
            yield return new WaitForSeconds(0.1f);

            Singleton<ViewManager>.Instance.SwitchToView(View.Default);
            yield return new WaitForSeconds(0.1f);

            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasChooseFace2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield break;
        }

        private void OnCursorEnterScreenForFace(MainInputInteractable screen)
        {
            canvasFace.SetRotated(true);
        }

        private void OnCursorExitScreenForFace(MainInputInteractable screen)
        {
            canvasFace.SetRotated(false);
        }

        /// <summary>
        /// Each face arrow handler changes one face part and twitches the head toward that arrow's
        /// side; they are bound only while ChooseFaceSequence shows the arrows.
        /// </summary>
        private void DecrementFaceEyes()
        {
            this.canvasFace.DecrementEyes();
            TwitchLeft();
        }

        private void IncrementFaceEyes()
        {
            this.canvasFace.IncrementEyes();
            TwitchRight();
        }

        private void DecrementFaceMouth()
        {
            this.canvasFace.DecrementMouth();
            TwitchLeft();
        }

        private void IncrementFaceMouth()
        {
            this.canvasFace.IncrementMouth();
            TwitchRight();
        }

        /// <summary>
        /// Called by CanvasBossOpponent.StartNewPhaseSequence to add the phase-2 rule after its
        /// dialogue.
        /// </summary>
        public IEnumerator CreatePhase2Rule()
        {
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasPhase2Start", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return this.CreateRuleSequence();
            yield break;
        }

        public IEnumerator CreateRuleSequence()
        {
            // Hides the orbiting paintings while the rule is edited; SpawnPainting shows them
            // again at the end.
            Singleton<RulePaintingManager>.Instance.SetPaintingsShown(false);

            Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, true);
            yield return new WaitForSeconds(0.1f);

            this.ruleDisplayer = P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.CreateRule, true, true).GetComponentInChildren<CompositeRuleDisplayer>();
            // Puts the face's painting back at the origin and full scale, which undoes the
            // offscreen move and any hover scaling left by an earlier rule.
            this.ruleDisplayer.ResetPainting();

            currentRule = new CompositeBattleRule();
            this.ruleDisplayer.DisplayRule(currentRule);
            Singleton<P03ScreenInteractables>.Instance.ShowArrowButtons(this.DecrementRuleTrigger, this.IncrementRuleTrigger, this.DecrementRuleEffect, this.IncrementRuleEffect);

            // Confirmation is offered only once the rule reports itself valid.
            yield return new WaitUntil(() => currentRule.IsValid());

            bool ruleConfirmed = false;
            Singleton<P03ScreenInteractables>.Instance.AssignFaceMainInteractable(CursorType.Point,
                OnCursorEnterScreenForRule, OnCursorExitScreenForRule, null, delegate (MainInputInteractable i)
                {
                    ruleConfirmed = true;
                }
            );

            yield return new WaitUntil(() => ruleConfirmed);

            Singleton<P03ScreenInteractables>.Instance.ClearFaceInteractables();
            Singleton<P03ScreenInteractables>.Instance.HideArrowButtons();

            // Slides the edited painting off the face before the face switches back.
            ruleDisplayer.MovingPaintingOffscreen();
            yield return new WaitForSeconds(0.15f);

            P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.CanvasBlank, true, true);
            yield return new WaitForSeconds(0.1f);

            Singleton<ViewManager>.Instance.SwitchToView(View.Default);
            // Called before AddRule, so the first rule fades in layer 1, the second layer 2 and
            // the third layer 3; FadeInAudioLayer clamps any higher index to 3.
            CanvasBoss.FadeInAudioLayer(rulesHandler.NumRules + 1);

            // The painting is spawned before the rule joins the handler, because SpawnPainting
            // sets rule.painting, which the handler shakes each time the rule fires.
            yield return Singleton<RulePaintingManager>.Instance.SpawnPainting(currentRule);
            rulesHandler.AddRule(currentRule);

            yield return new WaitForSeconds(0.25f);

            yield break;
        }

        /// <summary>
        /// Entering the screen sets the painting's scale to 0.3 and leaving restores 1; see
        /// SetPaintingZoomed.
        /// </summary>
        private void OnCursorEnterScreenForRule(MainInputInteractable screen)
        {
            ruleDisplayer.SetPaintingZoomed(true);
        }

        private void OnCursorExitScreenForRule(MainInputInteractable screen)
        {
            ruleDisplayer.SetPaintingZoomed(false);
        }

        /// <summary>
        /// Each rule editor passes the rules already in play to the CompositeBattleRule step
        /// method, then redraws the whole rule so the face shows the change.
        /// </summary>
        private void DecrementRuleTrigger()
        {
            currentRule.DecrementTrigger(this.rulesHandler.Rules);
            ruleDisplayer.DisplayRule(currentRule);
            TwitchLeft();
        }

        private void IncrementRuleTrigger()
        {
            currentRule.IncrementTrigger(this.rulesHandler.Rules);
            ruleDisplayer.DisplayRule(currentRule);
            TwitchRight();
        }

        private void DecrementRuleEffect()
        {
            currentRule.DecrementEffect(this.rulesHandler.Rules);
            ruleDisplayer.DisplayRule(currentRule);
            TwitchLeft();
        }

        private void IncrementRuleEffect()
        {
            currentRule.IncrementEffect(this.rulesHandler.Rules);
            ruleDisplayer.DisplayRule(currentRule);
            TwitchRight();
        }

        /// <summary>
        /// Feedback for each edit: a head twitch trigger, a short burst of face static and the
        /// face-change sound; TwitchRight differs only in the trigger name.
        /// </summary>
        private void TwitchLeft()
        {
            P03AnimationController.Instance.SetHeadTrigger("twitch_left");
            P03AnimationController.Instance.FaceRenderer.ShowStatic(0.1f, 0.75f);
            P03AnimationController.Instance.PlayFaceChangeSound();
        }

        private void TwitchRight()
        {
            P03AnimationController.Instance.SetHeadTrigger("twitch_right");
            P03AnimationController.Instance.FaceRenderer.ShowStatic(0.1f, 0.75f);
            P03AnimationController.Instance.PlayFaceChangeSound();
        }
    }
}
