/*
 * Each frame ManagedUpdate polls Pressable and compares it with the cached wasPressable, so the
 * highlight updates only when the answer changes. A press passes through OnCursorSelectStart,
 * which runs the OnBellPressed hook before notifying TurnManager. Subclasses can override the
 * hooks to add effects or veto a press.
 */
namespace DiskCardGame
{
    /// <summary>
    /// The bell that ends the player's turn. It can be rung only in the player's main phase while
    /// nothing else is being chosen or resolved; ringing it starts combat.
    /// </summary>
    public abstract class CombatBell : HighlightedInteractable
    {
        /// <summary>
        /// A missing TurnManager blocks pressing, but a missing board, hand or trigger handler does
        /// not. The trigger stack must also be empty.
        /// </summary>
        public bool Pressable
        {
            get
            {
                TurnManager turnManager = Singleton<TurnManager>.Instance;
                BoardManager boardManager = Singleton<BoardManager>.Instance;
                return turnManager != null && turnManager.IsPlayerMainPhase && turnManager.PlayerCanInitiateCombat
                    && (boardManager == null || (!boardManager.ChoosingSlot && !boardManager.ChoosingSacrifices))
                    && (Singleton<PlayerHand>.Instance == null || !Singleton<PlayerHand>.Instance.ChoosingSlot)
                    && (Singleton<GlobalTriggerHandler>.Instance == null || Singleton<GlobalTriggerHandler>.Instance.StackSize == 0);
            }
        }

        /// <summary>
        /// OnPressableChanged runs only when Pressable flips.
        /// </summary>
        public override void ManagedUpdate()
        {
            base.ManagedUpdate();
            bool pressable = this.Pressable;
            if (pressable != this.wasPressable)
            {
                // The new value is stored first, so the hook runs once per flip.
                this.wasPressable = pressable;
                this.OnPressableChanged();
            }
        }

        protected virtual void OnPressableChanged()
        {
            this.ShowState(this.Pressable ? HighlightedInteractable.State.Interactable : HighlightedInteractable.State.NonInteractable, false, 0.15f);
        }

        protected virtual bool PressingAllowed()
        {
            return true;
        }

        protected virtual void OnBellPressed()
        {
        }

        protected override void OnCursorEnter()
        {
            // Hover highlighting is suppressed while the bell cannot be pressed.
            if (this.Pressable)
            {
                base.OnCursorEnter();
            }
        }

        protected override void OnCursorSelectStart()
        {
            // Both Pressable and PressingAllowed must hold.
            if (this.Pressable && this.PressingAllowed())
            {
                this.OnBellPressed();
                Singleton<TurnManager>.Instance.OnCombatBellRang();
            }
        }

        /// <summary>
        /// This starts false, so a bell that is pressable on its first update gets
        /// OnPressableChanged then. One that starts unpressable gets no initial call.
        /// </summary>
        private bool wasPressable;
    }
}
