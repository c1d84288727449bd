/*
 * Decides which camera views the player may move between, and turns look-button input into view
 * changes through ViewManager. SwitchToControlMode fills two pieces of per-mode state. One is an
 * ordered list of allowed views that LookDown and LookUp step through. The other is a list of
 * button-triggered jumps between specific views, some of which lead to views outside that list.
 * Awake applies the starting mode and snaps the camera, then ManagedLateUpdate reads input each
 * frame unless LockState is Locked. When a mode change leaves the current view outside the new
 * list, most modes move the camera to a fallback view, and the rest leave it where it is.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class ViewController : ManagedBehaviour
    {
        /// <summary>
        /// FirstPerson3D is the only value without a case in SwitchToControlMode, so switching to
        /// it clears the jump entries but keeps whatever allowed views the previous mode set.
        /// </summary>
        public enum ControlMode
        {
            CardGameDefault,
            CardGameChoosingSlot,
            CardGameChooseDraw,
            Map,
            FirstPerson3D,
            CardMerging,
            TotemBuilding,
            Trading,
            SanctumFloor,
            CardGame5Slots,
            PhotographerDrone,
            CardChoice,
            CardChoiceCloser,
            WizardBattleDefault,
            WizardBattleChoosingSlot,
            WizardBattleChooseDraw,
            MapNoDeckReview,
            TotemPieceSelection,
            TraderCardsForPeltsPhase,
            TradePelts,
        }

        /// <summary>
        /// One button-triggered jump: while the camera is on from, pressing input moves it to to.
        /// Entries are matched against the current view only, independently of the up/down list.
        /// </summary>
        private class ViewTransitionInput
        {
            public ViewTransitionInput(View from, View to, Button input)
            {
                this.from = from;
                this.to = to;
                this.input = input;
            }

            public View from;

            public View to;

            public Button input;
        }

        public override int ExecutionOrder
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// While Locked, ManagedLateUpdate returns at once, so no look button or jump entry changes
        /// the view, and LookUp does not close an open rule book.
        /// </summary>
        public ViewLockState LockState { get; set; }

        private void Awake()
        {
            // Applies whatever controlMode holds when the object wakes, then places the camera
            // with no transition: D3_EdgeView_CardBattle for FirstPerson3D, View.Default for every
            // other mode.
            this.SwitchToControlMode(this.controlMode, false);
            Singleton<ViewManager>.Instance.SwitchToView((this.controlMode != ViewController.ControlMode.FirstPerson3D) ? View.Default : View.D3_EdgeView_CardBattle, true, false);
        }

        /// <summary>
        /// Computes at most one target view per call. Up/down stepping applies only when the
        /// current view is in allowedViews, and a matching jump entry then overrides that result.
        /// </summary>
        public override void ManagedLateUpdate()
        {
            if (this.LockState == ViewLockState.Locked)
            {
                return;
            }
            ViewManager viewManager = Singleton<ViewManager>.Instance;
            View view = viewManager.CurrentView;
            // Views reached only through jumps, such as Consumables or Scales, are not in the
            // list, so from them the look buttons act only through jump entries.
            if (this.allowedViews.Contains(viewManager.CurrentView))
            {
                int viewIndex = this.allowedViews.IndexOf(viewManager.CurrentView);
                // Index 0 is the bottom, so LookDown moves toward it and LookUp toward the end,
                // both clamped. In CardGameDefault, from Default (index 1) LookDown gives Hand and
                // LookUp gives Board, while from OpponentQueue (index 3) LookUp stays put. Holding
                // both buttons cancels out unless the downward step was clamped at 0.
                if (InputButtons.GetButtonRepeating(Button.LookDown))
                {
                    viewIndex = Mathf.Max(0, viewIndex - 1);
                }
                if (InputButtons.GetButtonRepeating(Button.LookUp))
                {
                    // With the rule book open, LookUp only closes it and ends this frame's update,
                    // so neither the step nor any jump is applied.
                    if (Singleton<RuleBookController>.Instance != null && Singleton<RuleBookController>.Instance.Shown)
                    {
                        Singleton<RuleBookController>.Instance.SetShown(false, true);
                        return;
                    }
                    viewIndex = Mathf.Min(this.allowedViews.Count - 1, viewIndex + 1);
                }
                view = this.allowedViews[viewIndex];
            }
            // Jumps are skipped while the rule book is open, and also whenever no
            // RuleBookController instance exists.
            if (Singleton<RuleBookController>.Instance != null && !Singleton<RuleBookController>.Instance.Shown)
            {
                foreach (ViewController.ViewTransitionInput transInput in this.altTransitionInputs)
                {
                    // Each entry is compared against the view at the start of the frame, not the
                    // stepped one, and a later match overwrites both an earlier match and the
                    // up/down result.
                    if (transInput.from == Singleton<ViewManager>.Instance.CurrentView && InputButtons.GetButtonRepeating(transInput.input))
                    {
                        view = transInput.to;
                    }
                }
            }
            // Avoids re-requesting the view the camera is already on.
            if (viewManager.CurrentView != view)
            {
                viewManager.SwitchToView(view, false, false);
            }
        }

        /// <summary>
        /// Checks only membership in the up/down list, so views reached solely through jumps, like
        /// Consumables, return false even though the player can move to them.
        /// </summary>
        public bool CurrentControlModeAllowsView(View view)
        {
            return this.allowedViews.Contains(view);
        }

        /// <summary>
        /// Records the mode first, then replaces both per-mode lists. In most modes it moves the
        /// camera to a fallback view when the current one is not allowed, passing immediate through
        /// to ViewManager for that move.
        /// </summary>
        public void SwitchToControlMode(ViewController.ControlMode mode, bool immediate = false)
        {
            this.controlMode = mode;
            View currentView = Singleton<ViewManager>.Instance.CurrentView;
            // Cleared first so that modes which set no jumps, such as Trading or SanctumFloor, end
            // up with none instead of inheriting the previous mode's entries.
            this.altTransitionInputs.Clear();
            switch (mode)
            {
                case ViewController.ControlMode.CardGameDefault:
                    // Order is bottom to top: LookDown from Default reaches Hand, and LookUp
                    // climbs to Board and then OpponentQueue.
                    this.allowedViews = new List<View>
					{
						View.Hand,
						View.Default,
						View.Board,
						View.OpponentQueue
					};
                    // Copied rather than shared, because the Clear call on a later mode switch
                    // would otherwise empty the template built in the constructor.
                    this.altTransitionInputs = new List<ViewController.ViewTransitionInput>(this.CARDBATTLE_ALT_TRANSITION_INPUTS);
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.CardGame5Slots:
                    this.allowedViews = new List<View>
					{
						View.Hand,
						View.Default,
						View.BoardCentered,
						View.OpponentQueueCentered
					};
                    this.altTransitionInputs = new List<ViewController.ViewTransitionInput>(this.CARDBATTLE_ALT_TRANSITION_INPUTS);
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.CardGameChoosingSlot:
                    // No jumps are set here, so Scales and Consumables cannot be reached while a
                    // slot is chosen, and the camera falls back to Board.
                    this.allowedViews = new List<View>
					{
						View.Board,
						View.OpponentQueue
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.Board, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.TraderCardsForPeltsPhase:
                    this.allowedViews = new List<View>
					{
						View.Board,
						View.OpponentQueueTradePhase
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        // Falls back to OpponentQueueTradePhase, the last entry of the list rather
                        // than the first.
                        Singleton<ViewManager>.Instance.SwitchToView(View.OpponentQueueTradePhase, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.CardGameChooseDraw:
                    this.allowedViews = new List<View>
					{
						View.Hand,
						View.CardPiles,
						View.Board,
						View.OpponentQueue
					};
                    // This mode has its own jump table: CardPiles sits right of Hand, and Scales
                    // reaches CardPiles with LookRight or LookDown. Scales itself is not in the
                    // allowed list, so from there only these entries move the camera, and LookUp
                    // leads to OpponentQueue.
                    this.altTransitionInputs = new List<ViewController.ViewTransitionInput>
					{
						new ViewController.ViewTransitionInput(View.Hand, View.CardPiles, Button.LookRight),
						new ViewController.ViewTransitionInput(View.CardPiles, View.Hand, Button.LookLeft),
						new ViewController.ViewTransitionInput(View.Hand, View.Scales, Button.LookLeft),
						new ViewController.ViewTransitionInput(View.Board, View.Scales, Button.LookLeft),
						new ViewController.ViewTransitionInput(View.OpponentQueue, View.Scales, Button.LookLeft),
						new ViewController.ViewTransitionInput(View.Scales, View.CardPiles, Button.LookRight),
						new ViewController.ViewTransitionInput(View.Scales, View.CardPiles, Button.LookDown),
						new ViewController.ViewTransitionInput(View.Scales, View.OpponentQueue, Button.LookUp)
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.CardPiles, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.Map:
                    this.allowedViews = new List<View>
					{
						View.MapDefault
					};
                    // MapArial is offered only outside Part 3 and Grimora saves, and MapDeckReview
                    // only outside Grimora, so the list holds three views in a normal save, two in
                    // Part 3 and one in Grimora.
                    if (!SaveManager.SaveFile.IsPart3 && !SaveManager.SaveFile.IsGrimora)
                    {
                        this.allowedViews.Add(View.MapArial);
                    }
                    if (!SaveManager.SaveFile.IsGrimora)
                    {
                        this.allowedViews.Add(View.MapDeckReview);
                    }
                    // Consumable jumps exist only once GainConsumables is learned, and never in
                    // Grimora saves; otherwise the list stays empty after the earlier Clear.
                    if (ProgressionData.LearnedMechanic(
						MechanicsConcept.GainConsumables) && !SaveManager.SaveFile.IsGrimora)
                    {
                        this.altTransitionInputs = new List<ViewController.ViewTransitionInput>
						{
							new ViewController.ViewTransitionInput(View.MapDefault, View.Consumables, Button.LookRight),
							new ViewController.ViewTransitionInput(View.MapArial, View.Consumables, Button.LookRight),
							new ViewController.ViewTransitionInput(View.Consumables, View.MapDefault, Button.LookLeft),
							new ViewController.ViewTransitionInput(View.Consumables, View.MapDefault, Button.LookDown)
						};
                        // In Part 3 MapArial is never in the allowed list, so LookUp from
                        // Consumables returns to MapDefault instead.
                        if (SaveManager.SaveFile.IsPart3)
                        {
                            this.altTransitionInputs.Add(new ViewController.ViewTransitionInput(View.Consumables, View.MapDefault, Button.LookUp));
                        }
                        else
                        {
                            this.altTransitionInputs.Add(new ViewController.ViewTransitionInput(View.Consumables, View.MapArial, Button.LookUp));
                        }
                    }
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.MapNoDeckReview:
                    this.allowedViews = new List<View>
					{
						View.MapDefault
					};
                    if (!SaveManager.SaveFile.IsPart3 && !SaveManager.SaveFile.IsGrimora)
                    {
                        this.allowedViews.Add(View.MapArial);
                    }
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.CardMerging:
                    this.allowedViews = new List<View>
					{
						View.DeckSelection,
						View.CardMergeSlots
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.TotemPieceSelection:
                    this.allowedViews = new List<View>
					{
						View.Default,
						View.TotemInventory,
						View.MapDeckReview
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.TotemBuilding:
                    // TotemBuilding, SanctumFloor, PhotographerDrone, CardChoice,
                    // CardChoiceCloser, TradePelts and WizardBattleDefault move no camera here. If
                    // the current view is outside the new list, it stays on screen, and only jump
                    // entries can lead away from it.
                    this.allowedViews = new List<View>
					{
						View.TotemInventory,
						View.MapDeckReview
					};
                    break;
                case ViewController.ControlMode.Trading:
                    this.allowedViews = new List<View>
					{
						View.Default,
						View.TradingTopDown
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate, false);
                        break;
                    }
                    break;
                case ViewController.ControlMode.SanctumFloor:
                    this.allowedViews = new List<View>
					{
						View.SanctumFloorDown,
						View.SanctumFloorUp
					};
                    break;
                case ViewController.ControlMode.PhotographerDrone:
                    // A single entry makes both look buttons clamp to it, so up/down stepping
                    // never changes the view in this mode.
                    this.allowedViews = new List<View>
					{
						View.Board
					};
                    break;
                case ViewController.ControlMode.CardChoice:
                    this.allowedViews = new List<View>
					{
						View.Choices,
						View.MapDeckReview
					};
                    break;
                case ViewController.ControlMode.CardChoiceCloser:
                    this.allowedViews = new List<View>
					{
						View.ChoicesCloser,
						View.MapDeckReview
					};
                    break;
                case ViewController.ControlMode.TradePelts:
                    this.allowedViews = new List<View>
					{
						View.TradingTopDown,
						View.MapDeckReview
					};
                    break;
                case ViewController.ControlMode.WizardBattleDefault:
                    this.allowedViews = new List<View>
					{
						View.WizardBattleHand,
						View.WizardBattleSlots,
						View.WizardBattleUnits,
						View.Default
					};
                    // WizardBattlePiles is reachable only through these entries; from it, LookLeft
                    // and LookDown both return to WizardBattleSlots.
                    this.altTransitionInputs = new List<ViewController.ViewTransitionInput>
					{
						new ViewController.ViewTransitionInput(View.WizardBattleSlots, View.WizardBattlePiles, Button.LookRight),
						new ViewController.ViewTransitionInput(View.WizardBattleHand, View.WizardBattlePiles, Button.LookRight),
						new ViewController.ViewTransitionInput(View.WizardBattlePiles, View.WizardBattleSlots, Button.LookLeft),
						new ViewController.ViewTransitionInput(View.WizardBattlePiles, View.WizardBattleSlots, Button.LookDown)
					};
                    break;
                // Both modes share one two-view list with no jumps, and both fall back to
                // WizardBattleSlots.
                case ViewController.ControlMode.WizardBattleChoosingSlot:
                case ViewController.ControlMode.WizardBattleChooseDraw:
                    this.allowedViews = new List<View>
					{
						View.WizardBattleSlots,
						View.WizardBattleUnits
					};
                    if (!this.allowedViews.Contains(currentView))
                    {
                        Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleSlots, immediate, false);
                        break;
                    }
                    break;
            }
        }

        public ViewController()
        {
            // Builds the card-battle jump template once per instance. Consumables sits right of
            // Default, Board and OpponentQueue, and Scales sits left of them. From either side
            // view, the opposite side button or LookDown returns to Default and LookUp goes to
            // OpponentQueue, while Hand has no side entries.
            List<ViewController.ViewTransitionInput> cardBattleTransitions = new List<ViewController.ViewTransitionInput>();
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Default, View.Consumables, Button.LookRight));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Board, View.Consumables, Button.LookRight));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.OpponentQueue, View.Consumables, Button.LookRight));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Consumables, View.Default, Button.LookLeft));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Consumables, View.Default, Button.LookDown));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Consumables, View.OpponentQueue, Button.LookUp));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Default, View.Scales, Button.LookLeft));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Board, View.Scales, Button.LookLeft));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.OpponentQueue, View.Scales, Button.LookLeft));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Scales, View.Default, Button.LookRight));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Scales, View.Default, Button.LookDown));
            cardBattleTransitions.Add(new ViewController.ViewTransitionInput(View.Scales, View.OpponentQueue, Button.LookUp));
            this.CARDBATTLE_ALT_TRANSITION_INPUTS = cardBattleTransitions;
        }

        /// <summary>
        /// Last mode passed to SwitchToControlMode; Awake reads it to pick the starting mode.
        /// </summary>
        private ViewController.ControlMode controlMode;

        /// <summary>
        /// Ordered bottom to top; ManagedLateUpdate uses positions in this list for LookDown and
        /// LookUp.
        /// </summary>
        private List<View> allowedViews = new List<View>();

        /// <summary>
        /// Jump entries for the current mode, replaced or cleared by every SwitchToControlMode
        /// call.
        /// </summary>
        private List<ViewController.ViewTransitionInput> altTransitionInputs = new List<ViewController.ViewTransitionInput>();

        /// <summary>
        /// Shared card-battle template; modes take a copy of it, so it is never cleared.
        /// </summary>
        private readonly List<ViewController.ViewTransitionInput> CARDBATTLE_ALT_TRANSITION_INPUTS;
    }
}
