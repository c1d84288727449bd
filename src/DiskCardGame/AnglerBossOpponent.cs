using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The fisherman boss. In its second phase it hooks a random player slot and reels whatever
    /// card is there over to its own side before the new plan starts.
    /// </summary>
    public class AnglerBossOpponent : Part1BossOpponent
    {
        private FishHookGrab fishHookGrab;

        protected override string DefeatedPlayerDialogue => "Another catch for the bucket.";

        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            AudioController.Instance.FadeOutLoop(0.75f);
            yield return base.IntroSequence(encounter);
            yield return new WaitForSeconds(0.5f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("AnglerPreIntro");
            yield return new WaitForSeconds(0.15f);
            LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Angler);
            yield return new WaitForSeconds(1.5f);
            yield return this.FaceZoomSequence();
            // The hook is used by the second phase, so it is made during the intro.
            this.fishHookGrab = this.InstantiateBossBehaviour<FishHookGrab>();
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("AnglerIntro");
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            yield return this.fishHookGrab.AimHookAtRandomSlot();
            yield return new WaitForSeconds(0.5f);
            yield return this.fishHookGrab.PullHook();
            yield return this.ClearQueue();
            yield return this.ReplaceBlueprint("AnglerBossP2");
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }
    }
}
