/*
 * Runs one conduit-panel puzzle: cards go into a row of slots, and each empty slot draws power
 * from the slotted cards on both sides of it, stopping at the nearest breaker card in each
 * direction. After any change, UpdateCircuits recomputes every slot's power and powered flag, the
 * cards' powered icons, the solve button's look and the numerals, using GetConduitsForSlot and
 * UpdatePowerInSlot for each slot. Pressing the solve button once every card is slotted runs
 * TotallingSequence. It replays the count with sound and a battery fill, then either sets Solved
 * or re-enables the board.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
    public class ConduitPanelPuzzle : ManagedBehaviour
    {
        /// <summary>
        /// Set only by TotallingSequence and never cleared in this class; ConduitPanelUI polls it
        /// each frame to start its solved sequence.
        /// </summary>
        public bool Solved { get; private set; } = false;

        /// <summary>
        /// Power the empty slots must reach or exceed; also the divisor for the battery fill steps.
        /// </summary>
        [SerializeField]
        private int goalPower;

        [SerializeField]
        private PixelNumeral totalPowerNumeral;

        [SerializeField]
        private PixelNumeral goalPowerNumeral;

        [SerializeField]
        private GenericUIButton solveButton;

        [SerializeField]
        private List<ConduitPanelUISlot> slots;

        [SerializeField]
        private List<ConduitPanelUICard> cards;

        [SerializeField]
        private List<SpriteRenderer> buttonWires;

        [SerializeField]
        private List<SpriteRenderer> batteryWires;

        [SerializeField]
        private Transform batteryFill;

        [SerializeField]
        private Color solvedWireColor;

        [SerializeField]
        private Color defaultWireColor;

        [Header("Button Sprites")]
        [SerializeField]
        private Sprite buttonEnabledUp;

        [SerializeField]
        private Sprite buttonEnabledDown;

        [SerializeField]
        private Sprite buttonDisabledUp;

        [SerializeField]
        private Sprite buttonDisabledDown;

        /// <summary>
        /// Shared result buffer of GetConduitsForSlot, refilled on every call, so callers must
        /// finish with the returned list before asking about another slot.
        /// </summary>
        private List<ConduitPanelUICard> slotConduits = new List<ConduitPanelUICard>();

        private List<ConduitPanelUICard> leftSideConduits = new List<ConduitPanelUICard>();

        private List<ConduitPanelUICard> rightSideConduits = new List<ConduitPanelUICard>();

        private bool allCardsSlotted;

        /// <summary>
        /// Sum over empty slots from the last UpdateCircuits; TotallingSequence judges success on
        /// this, not on its animated count.
        /// </summary>
        private int totalPower;

        private void Start()
        {
            solveButton.OnButtonDown += (b) => OnButtonPressed();
        }

        public void SetElementsEnabled(bool elementsEnabled)
        {
            slots.ForEach(x => x.SetEnabled(elementsEnabled));

            // Slotted cards stay disabled even when enabling, so they can only be taken out
            // through their slot.
            cards.ForEach(x => x.SetEnabled(elementsEnabled && !x.Slotted));

            solveButton.enabled = elementsEnabled;
            solveButton.SetEnabled(elementsEnabled);
            // Rebuilt because the set of unslotted cards in gamepad row 1 may have changed.
            UpdateGamepadGrid();
        }

        /// <summary>
        /// Only true has an effect, a low sound; passing false does nothing.
        /// </summary>
        public void ShowSolved(bool solved)
        {
            if (solved)
            {
                AudioController.Instance.PlaySound2D("intense_low", MixerGroup.None, 0.5f);
            }
        }

        public void UpdateCircuits()
        {
            totalPower = 0;
            foreach (var slot in slots)
            {
                UpdatePowerInSlot(slot, false);
                if (slot.Card == null)
                {
                    // Only empty slots add to the total; a slot holding a card adds nothing,
                    // though its powered flag is still set.
                    totalPower += slot.PowerValue;
                }
            }

            // Clears every card's icons, unslotted ones included, so icons from an earlier layout
            // don't linger.
            cards.ForEach(x => x.ShowPowered(false, false));

            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                if (slot.Card != null && !slot.Card.IsBreaker)
                {
                    // A side lights when the neighbouring slot is powered or holds a non-breaker
                    // card; the first slot has no left side and the last no right. Example: in
                    // [card, empty, card], the first card lights its right icon and the last card
                    // its left icon.
                    bool left = i > 0 && (slots[i - 1].Powered || slots[i - 1].HasNonBreakerCard);
                    bool right = i < slots.Count - 1 && (slots[i + 1].Powered || slots[i + 1].HasNonBreakerCard);
                    slot.Card.ShowPowered(left, right);
                }
            }

            // True when no card is unslotted, which also holds for an empty card list.
            allCardsSlotted = !cards.Exists(x => !x.Slotted);

            solveButton.defaultSprite = allCardsSlotted ? buttonEnabledUp : buttonDisabledUp;
            // The disabled and pressed states share one down sprite, picked by whether all cards
            // are slotted.
            solveButton.disabledSprite = solveButton.downSprite = allCardsSlotted ? buttonEnabledDown : buttonDisabledDown;
            solveButton.ResetSprite();

            totalPowerNumeral.DisplayValue(totalPower);
            goalPowerNumeral.DisplayValue(goalPower);

            UpdateGamepadGrid();
            // Snaps wires and battery to idle without tweening, since the board has changed.
            ResetTotallingAnimation(true);
        }

        /// <summary>
        /// For an empty slot, stores the summed power of the cards feeding it; for every slot, sets
        /// the powered flag.
        /// </summary>
        private void UpdatePowerInSlot(ConduitPanelUISlot slot, bool litNumeral)
        {
            var conduits = GetConduitsForSlot(slot);

            if (slot.Card == null)
            {
                int power = 0;
                conduits.ForEach(x => power += x.PowerValue);
                slot.UpdatePowerValue(power, litNumeral);
            }

            // Two or more conduits means both sides contributed, because GetConduitsForSlot
            // returns nothing otherwise; a slot holding a breaker is never powered.
            if (conduits.Count >= 2 && !(slot.Card != null && slot.Card.IsBreaker))
            {
                slot.SetPoweredOn(true);
            }
            else
            {
                slot.SetPoweredOn(false);
            }
        }

        /// <summary>
        /// Starts the totalling only when every card is slotted; otherwise plays a refusal sound
        /// and shakes the enabled cards still waiting to be placed.
        /// </summary>
        private void OnButtonPressed()
        {
            if (allCardsSlotted)
            {
                StartCoroutine(TotallingSequence());
            }
            else
            {
                AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.GBCSFX, 0.35f);
                foreach (var card in cards)
                {
                    if (!card.Slotted && card.enabled)
                    {
                        card.Shake();
                    }
                }
            }
        }

        private IEnumerator TotallingSequence()
        {
            AudioController.Instance.PlaySound2D("toneless_ring", MixerGroup.GBCSFX, 0.75f);
            SetElementsEnabled(false);
            yield return new WaitForSeconds(0.1f);

            buttonWires.ForEach(x => x.color = solvedWireColor);
            yield return new WaitForSeconds(0.1f);

            // Counted again from 0 so the numeral climbs one unit at a time.
            int displayedPower = 0;
            totalPowerNumeral.DisplayValue(0);
            foreach (var slot in slots)
            {
                UpdatePowerInSlot(slot, true);
                int power = 0;
                if (slot.Card == null)
                {
                    power += slot.PowerValue;
                    AudioController.Instance.PlaySound2D("plainBlip6", MixerGroup.GBCSFX, 1f);
                }

                yield return new WaitForSeconds(0.15f);

                for (int i = 0; i < power; i++)
                {
                    displayedPower++;
                    totalPowerNumeral.DisplayValue(displayedPower);
                    // Pitch rises 0.05 per unit; the fourth unit plays at 0.8 + 4 × 0.05 = 1.0.
                    AudioController.Instance.PlaySound2D("chipBlip6", MixerGroup.GBCSFX, 0.5f, 0f, new AudioParams.Pitch(0.8f + (float)displayedPower * 0.05f));
                    yield return new WaitForSeconds(0.1f);
                }
            }

            batteryWires.ForEach(x => x.color = solvedWireColor);
            yield return new WaitForSeconds(0.1f);

            // Each counted unit fills 1/goalPower of the battery; with goalPower 5, each step adds
            // 0.2 to the height, reaching 1 after five units.
            float fillIncrement = 1f / goalPower;
            for (int i = 0; i < displayedPower; i++)
            {
                AudioController.Instance.PlaySound2D("plainBlip5", MixerGroup.GBCSFX, 0.5f, 0f, new AudioParams.Pitch(1.3f + (float)i * 0.05f));
                Tween.LocalScale(batteryFill, new Vector2(1f, fillIncrement * ((float)i + 1)), 0.075f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.2f);

            if (totalPower >= goalPower)
            {
                Solved = true;
            }
            else
            {
                SetElementsEnabled(true);
                ResetTotallingAnimation();
            }
        }

        /// <summary>
        /// Restores the default wire colour and unlights slot numerals; immediate snaps the battery
        /// empty, otherwise it tweens down over 0.2 seconds.
        /// </summary>
        private void ResetTotallingAnimation(bool immediate = false)
        {
            buttonWires.ForEach(x => x.color = defaultWireColor);
            batteryWires.ForEach(x => x.color = defaultWireColor);
            slots.ForEach(x => x.SetNumeralLit(false));

            if (immediate)
            {
                batteryFill.localScale = new Vector2(1, 0);
            }
            else
            {
                Tween.LocalScale(batteryFill, new Vector2(1, 0), 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
            }
        }

        /// <summary>
        /// Row 0 holds every slot and row 1 every unslotted card; needs a GamepadGridControl with
        /// at least two rows on this GameObject.
        /// </summary>
        private void UpdateGamepadGrid()
        {
            var grid = GetComponent<GamepadGridControl>();

            grid.Rows[0].interactables.Clear();
            grid.Rows[1].interactables.Clear();
            slots.ForEach(x => grid.Rows[0].interactables.Add(x));
            foreach (var card in cards)
            {
                if (!card.Slotted)
                {
                    grid.Rows[1].interactables.Add(card);
                }
            }
        }

        /// <summary>
        /// Collects the slotted cards on each side in slot order, excluding the slot's own card.
        /// Example: [A, breaker, C, target, D] gives left [A, breaker, C] trimmed to [C] and right
        /// [D], so the result is [C, D].
        /// </summary>
        private List<ConduitPanelUICard> GetConduitsForSlot(ConduitPanelUISlot slot)
        {
            int myIndex = slots.IndexOf(slot);

            leftSideConduits.Clear();
            rightSideConduits.Clear();
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].Card != null)
                {
                    if (i < myIndex)
                        leftSideConduits.Add(slots[i].Card);
                    if (i > myIndex)
                        rightSideConduits.Add(slots[i].Card);
                }
            }

            if (leftSideConduits.Exists(x => x.IsBreaker))
            {
                var breaker = leftSideConduits.FindLast(x => x.IsBreaker);
                // FindLast takes the breaker nearest the slot; it and everything before it are
                // cut.
                leftSideConduits.RemoveRange(0, leftSideConduits.IndexOf(breaker) + 1);
            }
            if (rightSideConduits.Exists(x => x.IsBreaker))
            {
                var breaker = rightSideConduits.Find(x => x.IsBreaker);
                int breakerIndex = rightSideConduits.IndexOf(breaker);
                // Find takes the first breaker on the right, nearest the slot; it and everything
                // after it are cut.
                rightSideConduits.RemoveRange(breakerIndex, rightSideConduits.Count - breakerIndex);
            }

            slotConduits.Clear();
            // A slot carries current only when fed from both sides; otherwise the list stays
            // empty.
            if (leftSideConduits.Count > 0 && rightSideConduits.Count > 0)
            {
                slotConduits.AddRange(leftSideConduits);
                slotConduits.AddRange(rightSideConduits);
            }

            return slotConduits;
        }
    }
}
