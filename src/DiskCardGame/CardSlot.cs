using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// One place on the board for a card. The board manager fills in the row, the index and the
    /// slot across the board; clicks on the slot are passed on to the board manager.
    /// </summary>
    public class CardSlot : HighlightedInteractable
    {
        /// <summary>
        /// Conduit circuits depend on which cards sit where, so they are rebuilt whenever a card
        /// enters or leaves the slot.
        /// </summary>
        public PlayableCard Card
        {
            get
            {
                return this.card;
            }
            set
            {
                this.card = value;
                if (Singleton<ConduitCircuitManager>.Instance != null)
                {
                    Singleton<ConduitCircuitManager>.Instance.UpdateCircuits();
                }
            }
        }

        /// <summary>
        /// Position in its row, counted from 0.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        public bool IsPlayerSlot
        {
            get
            {
                return this.isPlayerSlot;
            }
            set
            {
                this.isPlayerSlot = value;
            }
        }

        public bool WithinConduitCircuit
        {
            get
            {
                return Singleton<ConduitCircuitManager>.Instance != null && Singleton<ConduitCircuitManager>.Instance.SlotIsWithinCircuit(this);
            }
        }

        /// <summary>
        /// The circuit look changes only when the slot enters or leaves a circuit.
        /// </summary>
        public override void ManagedUpdate()
        {
            base.ManagedUpdate();
            bool inCircuit = this.WithinConduitCircuit;
            if (inCircuit != this.shownInCircuit)
            {
                this.shownInCircuit = inCircuit;
                this.DisplayInConduitCircuit(inCircuit);
            }
        }

        protected virtual void DisplayInConduitCircuit(bool inCircuit)
        {
        }

        protected override void OnCursorEnter()
        {
            if (this.Card != null)
            {
                this.OnCursorEnterWithCard();
            }
            base.OnCursorEnter();
        }

        protected virtual void OnCursorEnterWithCard()
        {
        }

        protected override void OnCursorSelectStart()
        {
            if (Singleton<BoardManager>.Instance != null)
            {
                Singleton<BoardManager>.Instance.OnSlotSelected(this);
            }
            base.OnCursorSelectStart();
        }

        public CardSlot opposingSlot;

        [SerializeField]
        private int index;

        [SerializeField]
        private bool isPlayerSlot;

        private PlayableCard card;

        private bool shownInCircuit;
    }
}
