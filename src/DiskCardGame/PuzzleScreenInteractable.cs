/*
 * Connects a zoomable terminal to a captcha puzzle. Zooming in spawns the puzzle prefab and its
 * interactables prefab and initializes the puzzle; zooming out cleans both up. The puzzle reports
 * success through OnPuzzleCompleted, which zooms out, records completionEvent and lights the
 * terminal's emissive renderers. Once the event is recorded, later zooms spawn only the completed
 * screen, and Start lights the terminal at once.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Sirenix.OdinInspector;

namespace DiskCardGame
{
	public class PuzzleScreenInteractable : ZoomInteractable
	{
        [Title("Terminal", null, TitleAlignments.Left, true, true)]
        [SerializeField]
        private StoryEvent completionEvent = StoryEvent.CaptchaPuzzle1Complete;

        [SerializeField]
        private List<Renderer> terminalEmissiveRenderers;

		[Title("Puzzle Refs", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private Transform puzzleContentParent;
        [SerializeField]
		private Transform interactables3DParent;

		[Title("Puzzle Params", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private GameObject puzzlePrefab;
        [SerializeField]
		private GameObject puzzleInteractablesPrefab;
        
        private CaptchaPuzzle puzzle;
        private CaptchaPuzzleInteractables puzzleInteractables;

        private void Start()
        {
            if (StoryEventsData.EventCompleted(completionEvent))
            {
                SetPuzzleComplete();
            }
        }

        protected override void OnZoomChanged(bool zoomedIn)
        {
            if (zoomedIn)
            {
                SpawnPuzzle();
            }
            else
            {
                DestroyPuzzle();
            }
        }

        /// <summary>
        /// Turns on the _EMISSION shader keyword on each renderer's material.
        /// </summary>
        private void SetPuzzleComplete()
        {
            terminalEmissiveRenderers.ForEach(delegate (Renderer x)
            {
                x.material.EnableKeyword("_EMISSION");
            });
        }

        private void OnPuzzleCompleted()
        {
            // The terminal is disabled during the 0.3 second wait and re-enabled once it lights
            // up.
            SetZoomed(false, false, ZOOM_DURATION);
            SetEnabled(false);
            StoryEventsData.SetEventCompleted(completionEvent, false, true);

            CustomCoroutine.WaitThenExecute(0.3f, delegate
            {
                SetPuzzleComplete();
                SetEnabled(true);
            }, false);
        }

        private void SpawnPuzzle()
        {
            puzzle = Instantiate(puzzlePrefab, puzzleContentParent).GetComponent<CaptchaPuzzle>();
            
            // An already-solved puzzle gets no interactables, so no input can reach it.
            if (StoryEventsData.EventCompleted(completionEvent))
            {
                puzzle.ShowCompleted(interactables3DParent);
                return;
            }

            puzzleInteractables = Instantiate(puzzleInteractablesPrefab, interactables3DParent).GetComponent<CaptchaPuzzleInteractables>();
            puzzle.Initialize(puzzleInteractables.interactables, interactables3DParent, OnPuzzleCompleted);
        }

        private void DestroyPuzzle()
        {
            if (puzzle != null)
            {
                puzzle.Cleanup();
            }
            
            // The interactables are hidden at once so they stop taking input, and destroyed after
            // the same 3 seconds the puzzle waits.
            if (puzzleInteractables != null)
            {
                puzzleInteractables.gameObject.SetActive(false);
                Destroy(puzzleInteractables.gameObject, 3f);
            }
        }
    }
}
