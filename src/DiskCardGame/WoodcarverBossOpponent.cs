/*
 * Plays the carver boss's intro and its phase change. IntroSequence runs the base intro first,
 * then spawns the scenery with its lights off. It plays the two intro dialogues around the mask
 * and the face zoom, and ends on an unlocked default view. The phase change clears the queue and
 * swaps the blueprint while the view is locked.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The carver boss. Its table scenery holds carved totems whose eyes light up during the
    /// opponent's turns.
    /// </summary>
    public class WoodcarverBossOpponent : Part1BossOpponent
    {
        protected override string DefeatedPlayerDialogue => "You will make a fine carving.";

        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            AudioController.Instance.FadeOutLoop(0.75f);
            yield return base.IntroSequence(encounter);
            // The scenery is spawned before SetBackgroundEyesLit is called, so the lights start
            // dark as soon as it appears.
            this.SpawnScenery("WoodcarverTableEffects");
            this.SetBackgroundEyesLit(false);
            yield return new WaitForSeconds(0.5f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("WoodcarverPreIntro");
            yield return new WaitForSeconds(0.15f);
            LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Woodcarver);
            yield return new WaitForSeconds(1.5f);
            yield return this.FaceZoomSequence();
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("WoodcarverIntro");
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        /// <summary>
        /// Turns the lights in the scenery on or off. Does nothing before the scenery is spawned.
        /// </summary>
        public void SetBackgroundEyesLit(bool lit)
        {
            if (this.sceneryObject != null)
            {
                // Passing true also collects lights on inactive children, so lights under hidden
                // objects are switched too.
                foreach (Light eyeLight in this.sceneryObject.GetComponentsInChildren<Light>(true))
                {
                    eyeLight.enabled = lit;
                }
            }
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            // The lock is lifted only after both awaited steps finish, so the player cannot look
            // away partway through the change.
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            yield return this.ClearQueue();
            yield return this.ReplaceBlueprint("WoodcarverBossP2");
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }
    }
}
