/*
 * Gives a map node ink splatter visuals. At Start each splatter gets a random scale, spin and
 * offset; the splatters then play forward while the node is hovered and rewind when it is not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class MapNode2D : MapNode
    {
        [SerializeField]
        private List<AnimatingSprite> inkSplatters = new List<AnimatingSprite>();

        private void Start()
        {
            ArrangeSplatters();
        }

        protected override void OnSetActive(bool active)
        {
            // Only the first AnimatingSprite found on this object or its children is toggled.
            GetComponentInChildren<AnimatingSprite>().enabled = active;
        }

        protected override void SetHoveringEffectsShown(bool shown)
        {
            ShowSplatters(shown);
            if (shown)
            {
                // The pen sound plays only when the hover effects turn on.
                AudioController.Instance.PlaySound2D("map_pen", MixerGroup.TableObjectsSFX, 0.3f, 0.5f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(true));
            }
        }
        
        private void ArrangeSplatters()
        {
            foreach (AnimatingSprite anim in inkSplatters)
            {
                Component splatterSequence = anim;
                // Random.value lies between 0 and 1, so the scale ranges from 0.6 to 1.0, the
                // rotation covers a full turn and the offset is at most 0.1 units.
                float s = 0.6f + Random.value * 0.4f;
                splatterSequence.transform.localScale = new Vector2(s, s);
                splatterSequence.transform.localEulerAngles = new Vector3(0f, 0f, Random.value * 360f);
                splatterSequence.transform.localPosition += (Vector3)(Random.insideUnitCircle * 0.1f);
            }

            return;
        }
        
        private void ShowSplatters(bool shown)
        {
            foreach (AnimatingSprite anim in inkSplatters)
            {
                // Hiding rewinds at a quarter of the showing speed: 0.005 against 0.02.
                anim.AnimSpeed = ((!shown) ? 0.005f : 0.02f);
                anim.Reversed = !shown;
                anim.StartAnimating();
            }

            return;
        }
    }
}
