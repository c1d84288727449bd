/*
 * Drives one sigil slot with two arrow buttons. Start wires each arrow's release to Step, and
 * Initialize must supply the sigil lists before any arrow is used. Each step rebuilds the choices
 * from those lists, moves the current sigil with wrap-around, redraws the icon, plays a sound and
 * reports the new value through ValueChanged, so the owner can update the shared chosen list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// One sigil choice on the build-a-card screen. Its arrows step through no sigil and the valid
    /// sigils, skipping those already chosen on the other buttons.
    /// </summary>
    public class AbilityScreenButton : ManagedBehaviour
    {
        public Action<Ability> ValueChanged;

        [SerializeField]
        private GenericMainInputInteractable upButton;

        [SerializeField]
        private GenericMainInputInteractable downButton;

        [SerializeField]
        private Renderer iconRenderer;

        private List<Ability> validAbilities = new List<Ability>();

        private List<Ability> chosenAbilities = new List<Ability>();

        public Ability Ability { get; private set; }

        private void Start()
        {
            this.upButton.CursorSelectEnded += delegate
            {
                this.Step(1);
            };
            this.downButton.CursorSelectEnded += delegate
            {
                this.Step(-1);
            };
        }

        /// <summary>
        /// chosenAbilities is the live list of sigils picked so far; it is read, not changed.
        /// </summary>
        public void Initialize(List<Ability> validAbilities, List<Ability> chosenAbilities)
        {
            this.validAbilities = validAbilities;
            // Both lists are kept by reference and re-read on every step, so picks made on other
            // buttons count from the next arrow press.
            this.chosenAbilities = chosenAbilities;
        }

        public void ResetButton()
        {
            this.Ability = Ability.None;
            this.ShowAbility();
        }

        private void Step(int direction)
        {
            List<Ability> options = new List<Ability> { Ability.None };
            // The current sigil stays in the options even though it is in the chosen list, so
            // IndexOf below finds it and the step starts from the right place.
            options.AddRange(this.validAbilities.FindAll((Ability x) => x == this.Ability || !this.chosenAbilities.Contains(x)));
            int index = options.IndexOf(this.Ability);
            // Adding Count keeps a step back from index 0 non-negative: with None, A, B and C, (0
            // - 1 + 4) % 4 = 3 wraps to C.
            index = (index + direction + options.Count) % options.Count;
            this.Ability = options[index];
            this.ShowAbility();
            AudioController.Instance.PlaySound3D("holomap_change_areas", MixerGroup.TableObjectsSFX, base.transform.position, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, null, null, false);
            if (this.ValueChanged != null)
            {
                // Raised after Ability and the icon are updated, so listeners see the new value.
                this.ValueChanged(this.Ability);
            }
        }

        private void ShowAbility()
        {
            // A None choice hides the renderer, so no earlier sigil texture stays visible.
            this.iconRenderer.enabled = this.Ability != Ability.None;
            if (this.Ability != Ability.None)
            {
                this.iconRenderer.material.mainTexture = AbilitiesUtil.LoadAbilityIcon(this.Ability.ToString(), false, false);
            }
        }
    }
}
