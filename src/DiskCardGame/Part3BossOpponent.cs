using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Shared flow for the robot-table bosses: two lives, a pre-intro line and the boss's scene
    /// effects before the battle starts, a new phase after the first life is lost, and the
    /// post-defeat line when the last one goes.
    /// </summary>
    public abstract class Part3BossOpponent : Part3Opponent
    {
        public const float PART3_BOSS_MUSIC_VOLUME = 0.4f;

        public const string TABLE_EFFECTS_PATH = "Prefabs/Environment/TableEffects/";

        protected GameObject sceneryObject;

        public override int StartingLives => 2;

        protected abstract string PreIntroDialogueId { get; }

        protected abstract string PostDefeatedDialogueId { get; }

        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
            yield return new WaitForSeconds(0.25f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(this.PreIntroDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return new WaitForSeconds(0.1f);
            this.SetSceneEffectsShown(true);
            yield return this.StartBattleSequence();
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        /// <summary>
        /// At zero lives the boss is beaten. With lives left, the next phase starts later from
        /// PostResetScalesSequence.
        /// </summary>
        public override IEnumerator LifeLostSequence()
        {
            if (this.NumLives == 0)
            {
                yield return this.BossDefeatedSequence();
            }
        }

        public override IEnumerator PostResetScalesSequence()
        {
            if (this.NumLives > 0)
            {
                Singleton<PlayerHand>.Instance.PlayingLocked = true;
                yield return this.StartNewPhaseSequence();
                Singleton<PlayerHand>.Instance.PlayingLocked = false;
                Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            }
        }

        /// <summary>
        /// Runs before the loss is handled, so the table goes back to normal at once.
        /// </summary>
        public override IEnumerator DefeatedPlayerSequence()
        {
            this.SetSceneEffectsShown(false);
            this.DestroyScenery();
            AudioController.Instance.FadeOutLoop(1f);
            yield return new WaitForSeconds(1f);
        }

        protected override bool CanOfferSurrender()
        {
            return false;
        }

        protected IEnumerator BossDefeatedSequence()
        {
            Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
            AudioController.Instance.FadeOutLoop(1f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
            yield return new WaitForSeconds(0.5f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(this.PostDefeatedDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return new WaitForSeconds(0.1f);
            this.SetSceneEffectsShown(false);
            this.DestroyScenery();
            yield return new WaitForSeconds(0.5f);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
        }

        protected virtual IEnumerator StartBattleSequence()
        {
            yield break;
        }

        protected virtual IEnumerator StartNewPhaseSequence()
        {
            yield break;
        }

        protected virtual void SetSceneEffectsShown(bool showEffects)
        {
        }

        /// <summary>
        /// Any earlier scenery in the field is replaced without being destroyed.
        /// </summary>
        protected void SpawnScenery(string id)
        {
            this.sceneryObject = Object.Instantiate(ResourceBank.Get<GameObject>(TABLE_EFFECTS_PATH + id));
        }

        protected void DestroyScenery()
        {
            if (this.sceneryObject != null)
            {
                Object.Destroy(this.sceneryObject);
            }
        }
    }
}
