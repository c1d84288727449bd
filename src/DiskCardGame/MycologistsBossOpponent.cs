/*
 * Plays the mycologist boss's scripted moments on top of the shared boss flow: its intro line
 * after a one-second pause, a phase-two sequence that clears the table and swaps in the
 * second-phase blueprint, and the face and dust changes for its scene effects.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The mushroom-growing boss, shown through the robot's mycologist faces.
    /// </summary>
    public class MycologistsBossOpponent : Part3BossOpponent
    {
        protected override string PreIntroDialogueId => "MycologistsPreIntro";

        protected override string PostDefeatedDialogueId => "MycologistsPostDefeated";

        protected override IEnumerator StartBattleSequence()
        {
            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("MycologistsIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            // The board and queue are emptied before the new blueprint is loaded, so the second
            // phase starts on a clear table.
            yield return this.ClearBoard();
            yield return this.ClearQueue();
            yield return new WaitForSeconds(0.25f);
            // The angry face shows only for the phase-two line, then goes back to idle.
            P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.MycologistAngry, true, true);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("MycologistsPhase2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.MycologistIdle, true, true);
            yield return this.ReplaceBlueprint("MycologistsBossP2");
            yield return new WaitForSeconds(0.25f);
        }

        protected override void SetSceneEffectsShown(bool showEffects)
        {
            // Dust is turned off while the boss's effects show and back on when they are hidden.
            Singleton<TableVisualEffectsManager>.Instance.SetDustParticlesActive(!showEffects);
            P03AnimationController.Instance.SwitchToFace(showEffects ? P03AnimationController.Face.MycologistIdle : P03AnimationController.Face.Default, true, true);
        }
    }
}
