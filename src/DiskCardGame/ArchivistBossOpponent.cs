/*
 * Runs the archivist boss's scripted moments for the P03 board. The battle opens with a one-second
 * pause and the intro dialogue, then returns to the default view. The second phase clears board
 * and queue before its dialogue and blueprint swap. DeleteFileSequence shows the face and plays
 * its dialogue. It writes a file under persistentDataPath only when save data holds no path, then
 * restores the default view and unlocks the view controller.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The librarian boss. A dying card that deletes files makes it file the card away: the first
    /// time, a file is written to disk and its path saved, so the map can notice if the player
    /// deletes it.
    /// </summary>
    public class ArchivistBossOpponent : Part3BossOpponent
    {
        private const string DELETED_FILE_NAME = "archived_card.txt";

        protected override string PreIntroDialogueId => "ArchivistPreIntro";

        protected override string PostDefeatedDialogueId => "ArchivistPostDefeated";

        public IEnumerator DeleteFileSequence()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, true);
            yield return new WaitForSeconds(0.1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ArchivistDeleteFile", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            // A null or empty stored path is the only case that writes; once the path is set,
            // later calls just replay the dialogue and view changes and leave any file untouched.
            if (string.IsNullOrEmpty(Part3SaveData.Data.deletedFilePath))
            {
                string path = Path.Combine(Application.persistentDataPath, DELETED_FILE_NAME);
                // WriteAllText replaces any file already at that path; if it throws, the path is
                // not stored and the closing view switch and unlock do not run.
                File.WriteAllText(path, "This card was archived.");
                Part3SaveData.Data.deletedFilePath = path;
            }
            yield return new WaitForSeconds(0.25f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }

        protected override IEnumerator StartBattleSequence()
        {
            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ArchivistIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            yield return this.ClearBoard();
            yield return this.ClearQueue();
            yield return new WaitForSeconds(0.25f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ArchivistPhase2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return this.ReplaceBlueprint("ArchivistBossP2");
            yield return new WaitForSeconds(0.25f);
        }

        protected override void SetSceneEffectsShown(bool showEffects)
        {
            // Dust and boss effects never show together: showing effects hides the dust and puts
            // on the archivist face, and hiding them brings the dust back with the default face.
            Singleton<TableVisualEffectsManager>.Instance.SetDustParticlesActive(!showEffects);
            P03AnimationController.Instance.SwitchToFace(showEffects ? P03AnimationController.Face.ArchivistBoss : P03AnimationController.Face.Default, true, true);
        }
    }
}
