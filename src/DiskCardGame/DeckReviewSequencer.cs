/*
 * Shows and hides the deck review on the map. Showing slides the map to a fixed depth, brings up
 * the currency bowl when allowed and lays out the current deck. Hiding locks the view, slides the
 * map back and unlocks once that tween ends. ArrayDeck keeps the view locked while the card array
 * is displayed and unlocks when the view leaves MapDeckReview; subclasses change what is shown
 * through OnEnterDeckView and OnExitDeckView.
 */
using UnityEngine;
using GBC;
using Pixelplacement;
using System.Collections.Generic;

namespace DiskCardGame
{
    public class DeckReviewSequencer : Singleton<DeckReviewSequencer>
    {
        /// <summary>
        /// Only the z of the caller's map position is replaced with this depth.
        /// </summary>
        private const float DECK_REVIEW_POSITION_Z = -6.75f;

        [SerializeField]
        private SelectableCardArray cardArray;

        Vector3 defaultPosition;

        public void SetDeckReviewShown(bool shown)
        {
            // This overload passes no map, so nothing is tweened and the DeckReview mechanic is
            // not marked learned.
            SetDeckReviewShown(shown, null, Singleton<GameMap>.Instance.DefaultPosition);
        }

        public void SetDeckReviewShown(bool shown, Transform map, Vector3 mapPosition, bool lockViewAfter = true)
        {
            if (shown)
            {
                if (ShowCurrencyBowl())
                {
                    Singleton<CurrencyBowl>.Instance.ShowInDeckReview();
                }

                // mapPosition is a value copy, so this keeps the caller's x and y and leaves the
                // caller's vector unchanged.
                mapPosition.z = DECK_REVIEW_POSITION_Z;
                if (map != null)
                {
                    Tween.Position(map, mapPosition, 0.2f, 0f, Tween.EaseInOut);
                }

                OnEnterDeckView();

                if (map != null && !ProgressionData.LearnedMechanic(MechanicsConcept.DeckReview))
                {
                    ProgressionData.SetMechanicLearned(MechanicsConcept.DeckReview);
                }
            }
            else
            {
                // With lockViewAfter true and no map, nothing in this method unlocks the view
                // again.
                if (lockViewAfter)
                {
                    Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
                }

                if (ShowCurrencyBowl())
                {
                    Singleton<CurrencyBowl>.Instance.HideFromDeckReview();
                }

                OnExitDeckView();

                if (map != null)
                {
                    // The unlock runs on tween completion, 0.15 s delay plus 0.2 s of movement
                    // after hiding starts.
                    Tween.Position(map, mapPosition, 0.2f, 0.15f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
                    {
                        Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
                    });
                }

                // Goes through a zero-delay CustomCoroutine and is skipped when no TableRuleBook
                // instance exists.
                CustomCoroutine.WaitThenExecute(0f, delegate
                {
                    if (Singleton<TableRuleBook>.Instance != null)
                    {
                        Singleton<TableRuleBook>.Instance.SetOnBoard(false);
                    }
                });
            }
        }

        protected virtual void OnEnterDeckView()
        {
            ArrayDeck(SaveManager.SaveFile.CurrentDeck.Cards);
        }

        protected virtual void OnExitDeckView()
        {
            
        }

        /// <summary>
        /// The display ends once the current view is anything other than MapDeckReview, then
        /// unlocks the view; selectedCallback is passed on for clicks on the arrayed cards.
        /// </summary>
        protected void ArrayDeck(List<CardInfo> cards, System.Action<SelectableCard> selectedCallback = null)
        {
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            // we lock the view, which prevents the player from scrolling in and out using the scroll wheel,
            // but don't switch it over just yet, since we first want to designate the custom card positions
            // when the DisplayUntilCancelled coroutine starts being processed
            StartCoroutine(cardArray.DisplayUntilCancelled(cards, null, () => Singleton<ViewManager>.Instance.CurrentView != View.MapDeckReview, delegate
            {
                Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            }, selectedCallback));
        }

        /// <summary>
        /// True only in part 1 once the tutorial run has been completed.
        /// </summary>
        private bool ShowCurrencyBowl()
        {
            return SaveManager.SaveFile.IsPart1 && StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted);
        }
    }
}
