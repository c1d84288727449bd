/*
 * Locks a container behind a slider puzzle. Pressing the button opens the puzzle UI if it is not
 * already open. When the UI closes solved, the base container's input handling runs.
 */
using System.Collections;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
    public class SliderPuzzleContainer : ContainerVolume
    {
        [Header("Slider Puzzle Container")]
        [SerializeField]
        private SliderPuzzleUI sliderPuzzleUI;

        [SerializeField]
        private SliderPuzzleInfo puzzleInfo;

        protected override void OnPlayerInput()
        {
            if (!sliderPuzzleUI.Active)
            {
                sliderPuzzleUI.ConfigurePuzzle(puzzleInfo);
                sliderPuzzleUI.Show();
                // Clearing Closed before subscribing leaves exactly one handler, however many
                // times the puzzle has been opened.
                sliderPuzzleUI.Closed = null;
                sliderPuzzleUI.Closed += OnUIClosed;
            }
            
        }

        private void OnUIClosed()
        {
            // Closing an unsolved puzzle does nothing, so the player can press again and retry.
            if (sliderPuzzleUI.Solved)
            {
                base.OnPlayerInput();
            }
        }

        private IEnumerator RewardSequence()
        {
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            yield return new WaitForSeconds(1F);
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);
            base.OnPlayerInput();
        }
    }
}
