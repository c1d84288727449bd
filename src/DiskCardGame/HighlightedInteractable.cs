/*
 * Keeps a current State and paints it onto the highlight renderers. GetStateColor turns each state
 * into one of three serialized colours, and ShowState applies that colour to every listed
 * renderer, either at once or as a tween. Cursor enter and exit switch between Highlighted and
 * Interactable. SetColors and ResetColors swap the colour set and repaint the current state at
 * once. Only the first of those two calls records the serialized colours as originals.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// An interactable whose renderers are tinted by state: the default colour when it cannot be
    /// used, the interactable colour when it can, the highlighted colour under the cursor, and
    /// fully transparent when hidden.
    /// </summary>
    public class HighlightedInteractable : MainInputInteractable
    {
        /// <summary>
        /// Ordered from least to most visible. GetStateColor has no case for NonInteractable, so it
        /// reaches the default colour through the fallback.
        /// </summary>
        public enum State
        {
            Hidden,
            NonInteractable,
            Interactable,
            Highlighted
        }

        [Header("Highlight")]
        [SerializeField]
        private List<Renderer> highlightRenderers = new List<Renderer>();

        [SerializeField]
        private CursorType highlightCursorType;

        [SerializeField]
        private Color defaultColor = Color.black;

        [SerializeField]
        private Color interactableColor = Color.gray;

        public Color highlightedColor = Color.white;

        /// <summary>
        /// Set by the first SetColors or ResetColors call. After that the saved originals are never
        /// overwritten.
        /// </summary>
        private bool originalColorsSaved;

        private Color originalDefaultColor;

        private Color originalInteractableColor;

        private Color originalHighlightedColor;

        /// <summary>
        /// Starting in this state paints nothing. The renderers keep their scene colours until
        /// ShowState is first called.
        /// </summary>
        private State currentState = State.NonInteractable;

        public CursorType HighlightCursorType
        {
            get
            {
                return this.highlightCursorType;
            }
            set
            {
                this.highlightCursorType = value;
            }
        }

        /// <summary>
        /// The cursor reads the same field as HighlightCursorType, so setting that property changes
        /// the cursor shown on hover.
        /// </summary>
        public override CursorType CursorType
        {
            get
            {
                return this.highlightCursorType;
            }
        }

        /// <summary>
        /// Shown slots start in the non-interactable look; callers pick another state afterwards.
        /// </summary>
        public void SetShown(bool shown, bool immediate = false)
        {
            this.ShowState(shown ? State.NonInteractable : State.Hidden, immediate, 0.15f);
        }

        /// <summary>
        /// The state is only a look: it neither enables nor disables interaction.
        /// </summary>
        public virtual void ShowState(State state, bool immediate = false, float transitionTime = 0.15f)
        {
            this.currentState = state;
            Color color = this.GetStateColor(state);
            foreach (Renderer renderer in this.highlightRenderers)
            {
                // Null entries in the serialized list are skipped, not treated as an error.
                if (renderer == null)
                {
                    continue;
                }
                // Sprite renderers take the colour directly; any other renderer gets it through
                // its material's _Color.
                SpriteRenderer spriteRenderer = renderer as SpriteRenderer;
                // A zero transition time counts as immediate, which is what SetColors and
                // ResetColors pass.
                if (immediate || transitionTime <= 0f)
                {
                    if (spriteRenderer != null)
                    {
                        spriteRenderer.color = color;
                    }
                    else
                    {
                        renderer.material.color = color;
                    }
                }
                else if (spriteRenderer != null)
                {
                    Tween.Color(spriteRenderer, color, transitionTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
                }
                else
                {
                    Tween.ShaderColor(renderer.material, "_Color", color, transitionTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
                }
            }
        }

        /// <summary>
        /// The serialized colours are kept the first time, so ResetColors can bring them back. The
        /// current state is shown again at once in the new colours.
        /// </summary>
        public void SetColors(Color defaultColor, Color interactableColor, Color highlightedColor)
        {
            this.SaveOriginalColors();
            this.defaultColor = defaultColor;
            this.interactableColor = interactableColor;
            this.highlightedColor = highlightedColor;
            // The current state is repainted at once, so the colour swap is not animated.
            this.ShowState(this.currentState, true, 0f);
        }

        public void ResetColors()
        {
            // Saving here first means that a reset with no earlier SetColors records the current
            // colours as the originals and changes nothing.
            this.SaveOriginalColors();
            this.defaultColor = this.originalDefaultColor;
            this.interactableColor = this.originalInteractableColor;
            this.highlightedColor = this.originalHighlightedColor;
            this.ShowState(this.currentState, true, 0f);
        }

        protected override void OnCursorEnter()
        {
            // Every visible state is highlighted on hover, NonInteractable included.
            if (this.currentState != State.Hidden)
            {
                this.ShowState(State.Highlighted, false, 0.1f);
            }
        }

        protected override void OnCursorExit()
        {
            // After a highlight, exit always lands on Interactable, whatever state came before the
            // hover. If the state was changed while hovered, exit leaves it alone.
            if (this.currentState == State.Highlighted)
            {
                this.ShowState(State.Interactable, false, 0.1f);
            }
        }

        private Color GetStateColor(State state)
        {
            switch (state)
            {
            case State.Hidden:
                // For example, a default of black (0,0,0,1) gives (0,0,0,0). The hue stays the
                // same, so a fade between Hidden and NonInteractable changes only alpha.
                return new Color(this.defaultColor.r, this.defaultColor.g, this.defaultColor.b, 0f);
            case State.Interactable:
                return this.interactableColor;
            case State.Highlighted:
                return this.highlightedColor;
            default:
                return this.defaultColor;
            }
        }

        private void SaveOriginalColors()
        {
            if (!this.originalColorsSaved)
            {
                this.originalColorsSaved = true;
                this.originalDefaultColor = this.defaultColor;
                this.originalInteractableColor = this.interactableColor;
                this.originalHighlightedColor = this.highlightedColor;
            }
        }
    }
}
