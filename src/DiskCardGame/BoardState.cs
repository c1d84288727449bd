/*
 * Builds a detached copy of the board that the AI can simulate on. Each side is a list of
 * SlotState, and each slot may hold a CardState with its own health, mods and status.
 * GenerateFromCurrentBoard copies the live board and damage totals. ConfigureNewBoardStateSlots
 * then links each slot to the slot at the same index on the other side; attack buffs and target
 * searches follow those links, so they must be set before a state is used. Attack is never stored
 * as a total: GetAttack recomputes passive buffs from the card's current surroundings on each
 * call, so moving or removing a card changes its neighbours' attack at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class BoardState
    {
        /// <summary>
        /// One board position. opposingSlot is set by ConfigureNewBoardStateSlots, not by the
        /// constructor, and stays null until then.
        /// </summary>
        public class SlotState
        {
            public SlotState opposingSlot;
            public CardState card;

            /// <summary>
            /// A null slot or an empty real slot leaves card null. Otherwise the live card's info,
            /// attack, health, temporary mods and status go into a new CardState that points back
            /// at this slot.
            /// </summary>
            public SlotState(CardSlot slot)
            {
                if (slot != null && slot.Card != null)
                    card = new CardState(slot.Card.Info, slot.Card.Attack, slot.Card.Health, slot.Card.TemporaryMods, slot.Card.Status, this);
            }
        }

        /// <summary>
        /// Simulated card whose health and status the simulator changes freely. _baseAttack holds
        /// the attack passed in, and GetAttack adds passive buffs on top of it.
        /// </summary>
        public class CardState
        {
            public CardInfo info;
            public int health;
            public List<CardModificationInfo> temporaryMods;
            public PlayableCardStatus status;

            private int _baseAttack;
            private SlotState _slot;

            public bool Dead { get { return health <= 0; } }

            public CardState(CardInfo card, int attack, int health, List<CardModificationInfo> temporaryMods, PlayableCardStatus status, SlotState slot)
            {
                info = card;
                _baseAttack = attack;
                this.health = health;

                // The mods go into a new list holding the same modification objects, so adding or
                // removing mods here leaves the caller's list unchanged; a null list stays null.
                if (temporaryMods != null)
                    this.temporaryMods = new List<CardModificationInfo>(temporaryMods);

                // Status is built as a new object from the given one, and the simulator later sets
                // lostTail and lostShield on this object when it is present.
                if (status != null)
                    this.status = new PlayableCardStatus(status);

                SetSlot(slot);
            }

            public void SetSlot(SlotState slot)
            {
                _slot = slot;
            }

            public bool HasAbility(Ability ability)
            {
                // Checks both the base info and every temporary mod, whereas the neighbour and
                // enemy checks in GetPassiveAttackBuffs read only the other cards' info.
                return info.HasAbility(ability) || (temporaryMods != null && temporaryMods.Exists(m => m.HasAbility(ability)));
            }

            public int GetAttack(BoardState boardState)
            {
                return _baseAttack + GetPassiveAttackBuffs(boardState);
            }

            /// <summary>
            /// Sums passive attack changes from the current board. For example, a card between two
            /// BuffNeighbours cards and facing a DebuffEnemy card gets +1 +1 -1 = +1. The sum can
            /// be negative.
            /// </summary>
            private int GetPassiveAttackBuffs(BoardState boardState)
            {
                int attack = 0;

                // A card with no slot gets no buffs.
                if (_slot == null)
                    return attack;

                // Check neighbours for BuffNeighbours
                List<SlotState> adjacentSlots = boardState.GetAdjacentSlots(_slot);
                foreach (var adjacentSlot in adjacentSlots)
                {
                    if (adjacentSlot.card != null && adjacentSlot.card.info.HasAbility(Ability.BuffNeighbours))
                        attack++;
                }

                // Check opposing slot for BuffEnemy or DebuffEnemy
                if (_slot.opposingSlot.card != null)
                {
                    if (_slot.opposingSlot.card.info.HasAbility(Ability.BuffEnemy))
                        attack++;
                    if (_slot.opposingSlot.card.info.HasAbility(Ability.DebuffEnemy))
                        attack--;
                }

                // Check for Conduits on either side of me
                bool isPlayerSide = boardState.playerSlots.Contains(_slot);
                // A slot not found in playerSlots is treated as an opponent slot.
                var sameSideSlots = isPlayerSide ? boardState.playerSlots : boardState.opponentSlots;

                var validConduits = sameSideSlots.FindAll(x => x.card != null && x.card.info.HasConduitAbility());
                // Conduits only count when this card sits between them, with at least one conduit
                // at a lower index and one at a higher index on the same side. Every
                // ConduitBuffAttack conduit on that side then adds 1, not only the two nearest,
                // and CellBuffSelf adds 2 more.
                if (validConduits.Count >= 2)
                {
                    bool leftExists = validConduits.Exists(x => sameSideSlots.IndexOf(x) < sameSideSlots.IndexOf(_slot));
                    bool rightExists = validConduits.Exists(x => sameSideSlots.IndexOf(x) > sameSideSlots.IndexOf(_slot));

                    if (leftExists && rightExists)
                    {
                        List<SlotState> buffConduits = validConduits.FindAll(x => x.card.info.HasAbility(Ability.ConduitBuffAttack));
                        attack += buffConduits.Count;

                        if (HasAbility(Ability.CellBuffSelf))
                            attack += 2;
                    }
                }

                // Ants
                if (info.SpecialStatIcon == SpecialStatIcon.Ants)
                {
                    // Counts every Ant card on this side, including this card if it has the Ant
                    // trait, so three Ant cards give +3.
                    List<SlotState> antSlots = sameSideSlots.FindAll(x => x.card != null && x.card.info.HasTrait(Trait.Ant));
                    attack += antSlots.Count;
                }

                return attack;
            }
        }

        public List<SlotState> playerSlots = new List<SlotState>();
        public List<SlotState> opponentSlots = new List<SlotState>();

        public int playerDamage, opponentDamage;

        /// <summary>
        /// Four empty slots per side, paired by index, with both damage totals at zero.
        /// </summary>
        public static BoardState GenerateEmptyBoardState()
        {
            BoardState state = new BoardState();
            for (int i = 0; i < 4; i++)
            {
                state.playerSlots.Add(new SlotState(null));
                state.opponentSlots.Add(new SlotState(null));
            }

            ConfigureNewBoardStateSlots(state);

            return state;
        }

        /// <summary>
        /// Copies the live board and current damage totals. Slot i is paired with slot i, so the
        /// opponent side needs at least as many slots as the player side.
        /// </summary>
        public static BoardState GenerateFromCurrentBoard()
        {
            BoardState state = new BoardState();

            // Get the cards in each state from the real board
            foreach (var slot in Singleton<BoardManager>.Instance.PlayerSlotsCopy)
                state.playerSlots.Add(new SlotState(slot));

            foreach (var slot in Singleton<BoardManager>.Instance.OpponentSlotsCopy)
                state.opponentSlots.Add(new SlotState(slot));

            ConfigureNewBoardStateSlots(state);

            state.playerDamage = Singleton<LifeManager>.Instance.PlayerDamage;
            state.opponentDamage = Singleton<LifeManager>.Instance.OpponentDamage;

            return state;
        }

        /// <summary>
        /// Finds the slot's side by checking playerSlots first and falling back to opponentSlots.
        /// Returns the slots whose index differs by exactly one: index 0 of four gives [1], and
        /// index 2 gives [1, 3]. A null slot gives an empty list.
        /// </summary>
        public List<SlotState> GetAdjacentSlots(SlotState slot)
        {
            if (slot == null)
                return new List<SlotState>();

            List<SlotState> slotsToCheck = opponentSlots;
            if (playerSlots.Contains(slot))
                slotsToCheck = playerSlots;

            List<SlotState> adjacentSlots = slotsToCheck.FindAll(x => Mathf.Abs(slotsToCheck.IndexOf(x) - slotsToCheck.IndexOf(slot)) < 2
                                                                        && x != slot);
            return adjacentSlots;
        }

        // For debugging
        public void Print()
        {
            string stateString = "";
            // The opponent row prints above the player row, with each slot shown as attack/health,
            // followed by the two damage totals.
            stateString += GetSlotsString(opponentSlots, this) + "\n";
            stateString += GetSlotsString(playerSlots, this) + "\n";
            stateString += "( " + playerDamage + " ) | ( " + opponentDamage + " )\n";

            Debug.Log(stateString);
        }

        private string GetSlotsString(List<SlotState> slots, BoardState board)
        {
            string stateString = "";
            foreach (var slotState in slots)
            {
                stateString += "[ ";
                if (slotState.card != null)
                    stateString += slotState.card.GetAttack(board) + "/" + slotState.card.health;
                else
                    stateString += "   ";
                stateString += " ]";
            }

            return stateString;
        }

        private static void ConfigureNewBoardStateSlots(BoardState state)
        {  
            // Pairs slots by index in both directions; opponentSlots is indexed by the player slot
            // count.
            for (int i = 0; i < state.playerSlots.Count; i++)
            {
                state.playerSlots[i].opposingSlot = state.opponentSlots[i];
                state.opponentSlots[i].opposingSlot = state.playerSlots[i];
            }
        }
    }
}
