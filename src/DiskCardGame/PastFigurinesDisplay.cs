/*
 * Shows the avatars of the most recent past runs on a row of figurines, hiding any figurine that
 * has no run to show.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class PastFigurinesDisplay : ManagedBehaviour
    {
        [SerializeField]
        private List<CompositeFigurine> figurines;

        private void Start()
        {
            DisplayPastFigurines();
        }

        private void DisplayPastFigurines()
        {
            // Starts so the last figurine gets the newest run: with 7 past runs and 5 figurines,
            // runs 2 to 6 are shown; with 3 runs, runs 0 to 2 fill the first three and the last
            // two are hidden.
            int runIndex = Mathf.Max(0, SaveManager.SaveFile.pastRuns.Count - figurines.Count);
            foreach (CompositeFigurine figurine in figurines)
            {
                if (runIndex < SaveManager.SaveFile.pastRuns.Count)
                {
                    RunState runState = SaveManager.SaveFile.pastRuns[runIndex];
                    figurine.gameObject.SetActive(value: true);
                    figurine.Generate(runState.playerAvatarHead, runState.playerAvatarArms, runState.playerAvatarBody);
                }
                else
                {
                    figurine.gameObject.SetActive(value: false);
                }
                runIndex++;
            }
        }
    }
}
