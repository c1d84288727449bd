using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Owns the board: the player's row, the opponent's row and the opponent's queue. It places
    /// cards in slots, lets the player choose sacrifices, slots and targets, and clears the board
    /// when the battle ends. Subclasses give the look for the 3D table or the pixel board.
    /// </summary>
    public abstract class BoardManager : Singleton<BoardManager>
    {
        public const float DEFAULT_TRANSITION_DURATION = 0.15f;

        public View BoardView
        {
            get
            {
                return this.boardView;
            }
        }

        public View QueueView
        {
            get
            {
                return this.queueView;
            }
        }

        public View DefaultView
        {
            get
            {
                return this.defaultView;
            }
        }

        public ViewController.ControlMode DefaultViewMode
        {
            get
            {
                return this.defaultViewMode;
            }
        }

        /// <summary>
        /// The player's row first, then the opponent's; a new list on every read.
        /// </summary>
        public List<CardSlot> AllSlots
        {
            get
            {
                this.LinkSlots();
                List<CardSlot> allSlots = new List<CardSlot>(this.playerSlots);
                allSlots.AddRange(this.opponentSlots);
                return allSlots;
            }
        }

        public List<CardSlot> AllSlotsCopy
        {
            get
            {
                return this.AllSlots;
            }
        }

        public List<CardSlot> PlayerSlotsCopy
        {
            get
            {
                return this.GetSlots(true);
            }
        }

        public List<CardSlot> OpponentSlotsCopy
        {
            get
            {
                return this.GetSlots(false);
            }
        }

        /// <summary>
        /// Queue slot i sits behind opponent slot i.
        /// </summary>
        public List<HighlightedInteractable> OpponentQueueSlots
        {
            get
            {
                return this.opponentQueueSlots;
            }
        }

        /// <summary>
        /// Every card in a slot, the player's row first, in slot order.
        /// </summary>
        public List<PlayableCard> CardsOnBoard
        {
            get
            {
                List<PlayableCard> cardsOnBoard = new List<PlayableCard>();
                foreach (CardSlot slot in this.AllSlots)
                {
                    if (slot.Card != null)
                    {
                        cardsOnBoard.Add(slot.Card);
                    }
                }
                return cardsOnBoard;
            }
        }

        public List<PlayableCard> PlayerCardsPlayedThisRound
        {
            get
            {
                return this.playerCardsPlayedThisRound;
            }
        }

        public Vector3 SlotCenterPosition
        {
            get
            {
                List<CardSlot> slots = this.AllSlots;
                Vector3 sum = Vector3.zero;
                foreach (CardSlot slot in slots)
                {
                    sum += slot.transform.position;
                }
                return (slots.Count > 0) ? (sum / (float)slots.Count) : base.transform.position;
            }
        }

        public bool ChoosingSacrifices { get; private set; }

        public bool ChoosingSlot { get; private set; }

        public bool CancelledSacrifice { get; set; }

        /// <summary>
        /// The slot picked by the last ChooseSlot, or null when it was cancelled.
        /// </summary>
        public CardSlot LastSelectedSlot { get; private set; }

        /// <summary>
        /// Blood the player's sacrificable cards could pay: 3 for a TripleBlood card, 1 for any
        /// other.
        /// </summary>
        public int AvailableSacrificeValue
        {
            get
            {
                int value = 0;
                foreach (CardSlot slot in this.PlayerSlotsCopy)
                {
                    if (slot.Card != null && slot.Card.CanBeSacrificed)
                    {
                        value += this.GetSacrificeValue(slot.Card);
                    }
                }
                return value;
            }
        }

        protected virtual float SlotHeightOffset
        {
            get
            {
                return 0f;
            }
        }

        public List<CardSlot> GetSlots(bool playerSlots)
        {
            this.LinkSlots();
            return new List<CardSlot>(playerSlots ? this.playerSlots : this.opponentSlots);
        }

        /// <summary>
        /// The neighbour on the same row, or null at the row's end.
        /// </summary>
        public CardSlot GetAdjacent(CardSlot slot, bool adjacentLeft)
        {
            List<CardSlot> row = this.GetSlots(slot.IsPlayerSlot);
            int index = row.IndexOf(slot) + (adjacentLeft ? -1 : 1);
            if (row.Contains(slot) && index >= 0 && index < row.Count)
            {
                return row[index];
            }
            return null;
        }

        /// <summary>
        /// The left neighbour, then the right one; one slot at a row's end.
        /// </summary>
        public List<CardSlot> GetAdjacentSlots(CardSlot slot)
        {
            List<CardSlot> adjacentSlots = new List<CardSlot>();
            CardSlot left = this.GetAdjacent(slot, true);
            if (left != null)
            {
                adjacentSlots.Add(left);
            }
            CardSlot right = this.GetAdjacent(slot, false);
            if (right != null)
            {
                adjacentSlots.Add(right);
            }
            return adjacentSlots;
        }

        /// <summary>
        /// Room exists when a slot is free, or when the card needs blood and a sacrifice that does
        /// not survive (no Sacrificial sigil) would free one.
        /// </summary>
        public bool SacrificesCreateRoomForCard(PlayableCard card, List<CardSlot> slots)
        {
            if (slots.Exists((CardSlot x) => x.Card == null))
            {
                return true;
            }
            return card.Info.BloodCost > 0 && slots.Exists((CardSlot x) => x.Card != null && x.Card.CanBeSacrificed && !x.Card.HasAbility(Ability.Sacrificial));
        }

        public virtual IEnumerator Initialize()
        {
            foreach (CardSlot slot in this.AllSlots)
            {
                slot.SetShown(true, false);
            }
            yield break;
        }

        /// <summary>
        /// Cards left on the board leave it, and a conduit circuit manager from this battle is
        /// removed.
        /// </summary>
        public virtual IEnumerator CleanUp()
        {
            this.playerCardsPlayedThisRound.Clear();
            yield return this.ClearBoard();
            ConduitCircuitManager circuits = base.GetComponent<ConduitCircuitManager>();
            if (circuits != null)
            {
                UnityEngine.Object.Destroy(circuits);
            }
        }

        public IEnumerator ClearBoard()
        {
            foreach (CardSlot slot in this.AllSlots)
            {
                if (slot.Card != null)
                {
                    slot.Card.ExitBoard(0.4f, Vector3.up * 2f);
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }

        public virtual void ShowCardNearBoard(PlayableCard card, bool shown)
        {
        }

        /// <summary>
        /// The player marks cards in validSlots until their blood covers the card's cost and a slot
        /// will be free, then the marked cards are sacrificed. Leaving the board cancels and sets
        /// CancelledSacrifice.
        /// </summary>
        public IEnumerator ChooseSacrificesForCard(List<CardSlot> validSlots, PlayableCard card)
        {
            this.ChoosingSacrifices = true;
            this.CancelledSacrifice = false;
            this.cancelledPlacementWithInput = false;
            this.currentSacrificeDemandingCard = card;
            this.currentSacrifices.Clear();
            Singleton<ViewManager>.Instance.SwitchToView(this.BoardView, false, false);
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(this.choosingSlotViewMode, false);
            List<CardSlot> playerSlots = this.PlayerSlotsCopy;
            this.ShowSlotStates(playerSlots, validSlots, CursorType.Point);
            yield return this.SetSacrificeMarkersShown(card.Info.BloodCost);
            this.SetSacrificeMarkersValue(0);
            Action<MainInputInteractable> hoverEnter = delegate(MainInputInteractable i)
            {
                CardSlot slot = i as CardSlot;
                if (slot != null && slot.Card != null && !this.currentSacrifices.Contains(slot))
                {
                    slot.Card.Anim.SetSacrificeHoverMarkerShown(true);
                }
            };
            Action<MainInputInteractable> hoverExit = delegate(MainInputInteractable i)
            {
                CardSlot slot = i as CardSlot;
                if (slot != null && slot.Card != null)
                {
                    slot.Card.Anim.SetSacrificeHoverMarkerShown(false);
                }
            };
            foreach (CardSlot slot in validSlots)
            {
                slot.CursorEntered += hoverEnter;
                slot.CursorExited += hoverExit;
            }
            this.slotSelectedCallback = delegate(CardSlot slot)
            {
                this.OnSacrificeSlotSelected(slot, validSlots);
            };
            yield return new WaitUntil(() => this.cancelledPlacementWithInput || this.SacrificesMet(card, playerSlots));
            this.slotSelectedCallback = null;
            foreach (CardSlot slot in validSlots)
            {
                slot.CursorEntered -= hoverEnter;
                slot.CursorExited -= hoverExit;
            }
            List<CardSlot> sacrifices = new List<CardSlot>(this.currentSacrifices);
            if (this.cancelledPlacementWithInput)
            {
                this.CancelledSacrifice = true;
                foreach (CardSlot slot in sacrifices)
                {
                    if (slot.Card != null)
                    {
                        slot.Card.Anim.SetMarkedForSacrifice(false);
                    }
                }
            }
            else
            {
                foreach (CardSlot slot in sacrifices)
                {
                    if (slot.Card != null)
                    {
                        yield return slot.Card.Sacrifice();
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            this.HideSacrificeMarkers();
            this.ShowSlotStates(playerSlots, new List<CardSlot>(), CursorType.Default);
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(this.DefaultViewMode, false);
            this.currentSacrifices.Clear();
            this.currentSacrificeDemandingCard = null;
            this.cancelledPlacementWithInput = false;
            this.ChoosingSacrifices = false;
        }

        /// <summary>
        /// Waits for the player to pick one of validSlots. Leaving the board cancels only when
        /// canCancel is set; otherwise the view returns to the board.
        /// </summary>
        public IEnumerator ChooseSlot(List<CardSlot> validSlots, bool canCancel)
        {
            this.ChoosingSlot = true;
            this.LastSelectedSlot = null;
            this.cancelledPlacementWithInput = false;
            Singleton<ViewManager>.Instance.SwitchToView(this.BoardView, false, false);
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(this.choosingSlotViewMode, false);
            List<CardSlot> playerSlots = this.PlayerSlotsCopy;
            this.ShowSlotStates(playerSlots, validSlots, CursorType.Place);
            CardSlot chosenSlot = null;
            this.slotSelectedCallback = delegate(CardSlot slot)
            {
                if (validSlots.Contains(slot))
                {
                    chosenSlot = slot;
                }
            };
            while (chosenSlot == null)
            {
                if (this.cancelledPlacementWithInput)
                {
                    if (canCancel)
                    {
                        break;
                    }
                    this.cancelledPlacementWithInput = false;
                    Singleton<ViewManager>.Instance.SwitchToView(this.BoardView, false, false);
                }
                yield return null;
            }
            this.slotSelectedCallback = null;
            this.LastSelectedSlot = chosenSlot;
            this.ShowSlotStates(playerSlots, new List<CardSlot>(), CursorType.Default);
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(this.DefaultViewMode, false);
            this.cancelledPlacementWithInput = false;
            this.ChoosingSlot = false;
        }

        /// <summary>
        /// Waits until a slot of validTargets is picked or cancelCondition holds. Picking one of
        /// allTargets that is not valid calls invalidTargetCallback; hovering one calls
        /// slotCursorEnterCallback.
        /// </summary>
        public IEnumerator ChooseTarget(List<CardSlot> allTargets, List<CardSlot> validTargets, Action<CardSlot> targetSelectedCallback, Action<CardSlot> invalidTargetCallback, Action<CardSlot> slotCursorEnterCallback, Func<bool> cancelCondition, CursorType targetCursor)
        {
            this.ShowSlotStates(allTargets, validTargets, targetCursor);
            Action<MainInputInteractable> hoverEnter = delegate(MainInputInteractable i)
            {
                if (slotCursorEnterCallback != null && i is CardSlot)
                {
                    slotCursorEnterCallback(i as CardSlot);
                }
            };
            foreach (CardSlot slot in allTargets)
            {
                slot.CursorEntered += hoverEnter;
            }
            CardSlot chosenSlot = null;
            this.slotSelectedCallback = delegate(CardSlot slot)
            {
                if (validTargets.Contains(slot))
                {
                    chosenSlot = slot;
                }
                else if (allTargets.Contains(slot) && invalidTargetCallback != null)
                {
                    invalidTargetCallback(slot);
                }
            };
            yield return new WaitUntil(() => chosenSlot != null || (cancelCondition != null && cancelCondition()));
            this.slotSelectedCallback = null;
            foreach (CardSlot slot in allTargets)
            {
                slot.CursorEntered -= hoverEnter;
            }
            this.ShowSlotStates(allTargets, new List<CardSlot>(), CursorType.Default);
            if (chosenSlot != null && targetSelectedCallback != null)
            {
                targetSelectedCallback(chosenSlot);
            }
        }

        /// <summary>
        /// Called by a slot when it is clicked; only a running choice listens.
        /// </summary>
        public void OnSlotSelected(CardSlot slot)
        {
            if (this.slotSelectedCallback != null)
            {
                this.slotSelectedCallback(slot);
            }
        }

        /// <summary>
        /// Spawns a new card for info straight into the slot, on the slot's side of the board.
        /// </summary>
        public IEnumerator CreateCardInSlot(CardInfo info, CardSlot slot, float transitionLength = 0.1f, bool resolveTriggers = true)
        {
            this.LinkSlots();
            PlayableCard card = CardSpawner.SpawnPlayableCard(info);
            card.SetIsOpponentCard(!slot.IsPlayerSlot);
            yield return this.TransitionAndResolveCreatedCard(card, slot, transitionLength, resolveTriggers);
        }

        /// <summary>
        /// Puts the card in the slot, marks it played, then runs its ResolveOnBoard trigger and
        /// everyone's OtherCardResolve.
        /// </summary>
        public IEnumerator ResolveCardOnBoard(PlayableCard card, CardSlot slot, float tweenLength = 0.1f, Action landOnBoardCallback = null, bool resolveTriggers = true)
        {
            yield return this.AssignCardToSlot(card, slot, tweenLength, landOnBoardCallback, resolveTriggers);
            card.OnPlayed();
            if (slot.IsPlayerSlot)
            {
                this.playerCardsPlayedThisRound.Add(card);
            }
            if (resolveTriggers)
            {
                if (card.TriggerHandler.RespondsToTrigger(Trigger.ResolveOnBoard, Array.Empty<object>()))
                {
                    yield return card.TriggerHandler.OnTrigger(Trigger.ResolveOnBoard, Array.Empty<object>());
                }
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerAll(Trigger.OtherCardResolve, false, new object[]
                {
                    card
                });
            }
        }

        /// <summary>
        /// Moves the card into the slot, freeing the slot it held before. The card is parented to
        /// the slot and rests SlotHeightOffset above it.
        /// </summary>
        public IEnumerator AssignCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, Action tweenCompleteCallback = null, bool resolveTriggers = true)
        {
            this.LinkSlots();
            if (card.OnBoard && card.Slot.Card == card)
            {
                card.Slot.Card = null;
            }
            // A dying card still in the slot lets go of it, so its death does not empty the slot.
            if (slot.Card != null && slot.Card != card)
            {
                slot.Card.Slot = null;
            }
            card.Slot = slot;
            slot.Card = card;
            card.transform.SetParent(slot.transform, true);
            Vector3 position = slot.transform.position + Vector3.up * (this.SlotHeightOffset + card.SlotHeightOffset);
            Quaternion rotation = (slot.transform.childCount > 0) ? slot.transform.GetChild(0).rotation : slot.transform.rotation;
            if (transitionDuration > 0f)
            {
                Tween.Position(card.transform, position, transitionDuration, 0f, Tween.EaseOut);
                Tween.Rotation(card.transform, rotation, transitionDuration, 0f, Tween.EaseOut);
                yield return new WaitForSeconds(transitionDuration);
            }
            card.transform.position = position;
            card.transform.rotation = rotation;
            card.Anim.PlayLandOnBoardEffects();
            if (tweenCompleteCallback != null)
            {
                tweenCompleteCallback();
            }
            if (resolveTriggers)
            {
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardAssignedToSlot, false, new object[]
                {
                    card
                });
            }
        }

        /// <summary>
        /// The card waits in the opponent's queue behind the slot until the opponent plays it.
        /// </summary>
        public void QueueCardForSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, bool doTween = true, bool setStartPosition = true)
        {
            card.QueuedSlot = slot;
            card.transform.SetParent(base.transform, true);
            this.MoveQueuedCardToSlot(card, slot, transitionDuration, doTween, setStartPosition);
        }

        /// <summary>
        /// Sends a card from the board back to the queue behind its slot.
        /// </summary>
        public void ReturnCardToQueue(PlayableCard card, float transitionDuration)
        {
            CardSlot slot = card.Slot;
            card.UnassignFromSlot();
            card.Slot = null;
            card.QueuedSlot = slot;
            card.transform.SetParent(base.transform, true);
            this.MoveQueuedCardToSlot(card, slot, transitionDuration, true, false);
        }

        protected virtual IEnumerator TransitionAndResolveCreatedCard(PlayableCard card, CardSlot slot, float transitionLength, bool resolveTriggers = true)
        {
            yield return this.ResolveCardOnBoard(card, slot, transitionLength, null, resolveTriggers);
        }

        /// <summary>
        /// The card drops onto the queue slot behind the given board slot.
        /// </summary>
        protected virtual void MoveQueuedCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, bool doTween = true, bool setStartPosition = true)
        {
            Transform queueTransform = (slot.Index < this.opponentQueueSlots.Count) ? this.opponentQueueSlots[slot.Index].transform : slot.transform;
            if (setStartPosition)
            {
                card.transform.position = queueTransform.position + Vector3.up * 2f;
            }
            if (doTween)
            {
                Tween.Position(card.transform, queueTransform.position, transitionDuration, 0f, Tween.EaseInOut);
            }
            else
            {
                card.transform.position = queueTransform.position;
            }
        }

        protected virtual IEnumerator SetSacrificeMarkersShown(int numMarkers)
        {
            yield break;
        }

        protected virtual void SetSacrificeMarkersValue(int value)
        {
        }

        protected virtual void HideSacrificeMarkers()
        {
        }

        private int GetSacrificeValue(PlayableCard card)
        {
            return card.HasAbility(Ability.TripleBlood) ? 3 : 1;
        }

        private int GetCurrentSacrificesValue()
        {
            int value = 0;
            foreach (CardSlot sacrifice in this.currentSacrifices)
            {
                value += this.GetSacrificeValue(sacrifice.Card);
            }
            return value;
        }

        /// <summary>
        /// Clicking a marked card unmarks it; a card that cannot be sacrificed only shakes.
        /// </summary>
        private void OnSacrificeSlotSelected(CardSlot slot, List<CardSlot> validSlots)
        {
            if (!validSlots.Contains(slot) || slot.Card == null)
            {
                return;
            }
            if (this.currentSacrifices.Contains(slot))
            {
                this.currentSacrifices.Remove(slot);
                slot.Card.Anim.SetMarkedForSacrifice(false);
            }
            else if (!slot.Card.CanBeSacrificed)
            {
                slot.Card.Anim.NonsacrificableAttemptSacrifice();
            }
            else
            {
                this.currentSacrifices.Add(slot);
                slot.Card.Anim.SetSacrificeHoverMarkerShown(false);
                slot.Card.Anim.SetMarkedForSacrifice(true);
            }
            this.SetSacrificeMarkersValue(this.GetCurrentSacrificesValue());
        }

        /// <summary>
        /// Enough blood is marked, and a slot is free now or will be once a marked card without
        /// Sacrificial dies.
        /// </summary>
        private bool SacrificesMet(PlayableCard card, List<CardSlot> playerSlots)
        {
            this.currentSacrifices.RemoveAll((CardSlot x) => x.Card == null);
            int value = this.GetCurrentSacrificesValue();
            bool room = playerSlots.Exists((CardSlot x) => x.Card == null) || this.currentSacrifices.Exists((CardSlot x) => !x.Card.HasAbility(Ability.Sacrificial));
            return value >= card.Info.BloodCost && room;
        }

        /// <summary>
        /// Offered slots look interactable with the given cursor; the rest look inactive.
        /// </summary>
        private void ShowSlotStates(List<CardSlot> slots, List<CardSlot> offeredSlots, CursorType cursor)
        {
            foreach (CardSlot slot in slots)
            {
                bool offered = offeredSlots.Contains(slot);
                slot.HighlightCursorType = offered ? cursor : CursorType.Default;
                slot.ShowState(offered ? HighlightedInteractable.State.Interactable : HighlightedInteractable.State.NonInteractable, false, 0.15f);
            }
        }

        /// <summary>
        /// Each slot learns its row, its index and the slot across from it from the two row lists.
        /// </summary>
        private void LinkSlots()
        {
            for (int i = 0; i < this.playerSlots.Count; i++)
            {
                this.playerSlots[i].Index = i;
                this.playerSlots[i].IsPlayerSlot = true;
                if (this.playerSlots[i].opposingSlot == null && i < this.opponentSlots.Count)
                {
                    this.playerSlots[i].opposingSlot = this.opponentSlots[i];
                }
            }
            for (int i = 0; i < this.opponentSlots.Count; i++)
            {
                this.opponentSlots[i].Index = i;
                this.opponentSlots[i].IsPlayerSlot = false;
                if (this.opponentSlots[i].opposingSlot == null && i < this.playerSlots.Count)
                {
                    this.opponentSlots[i].opposingSlot = this.playerSlots[i];
                }
            }
        }

        protected bool cancelledPlacementWithInput;

        protected PlayableCard currentSacrificeDemandingCard;

        protected List<CardSlot> currentSacrifices = new List<CardSlot>();

        [Header("Slots")]
        [SerializeField]
        protected List<CardSlot> playerSlots = new List<CardSlot>();

        [SerializeField]
        protected List<CardSlot> opponentSlots = new List<CardSlot>();

        [SerializeField]
        protected List<HighlightedInteractable> opponentQueueSlots = new List<HighlightedInteractable>();

        [Header("Views")]
        [SerializeField]
        private View boardView = View.Board;

        [SerializeField]
        private View queueView = View.OpponentQueue;

        [SerializeField]
        private View defaultView = View.Default;

        [SerializeField]
        private ViewController.ControlMode defaultViewMode = ViewController.ControlMode.CardGameDefault;

        [SerializeField]
        private ViewController.ControlMode choosingSlotViewMode = ViewController.ControlMode.CardGameChoosingSlot;

        private List<PlayableCard> playerCardsPlayedThisRound = new List<PlayableCard>();

        private Action<CardSlot> slotSelectedCallback;
    }
}
