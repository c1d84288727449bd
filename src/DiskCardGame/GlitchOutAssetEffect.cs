/*
 * The effects run on timed callbacks through CustomCoroutine, so each callback checks that its
 * target still exists before touching it. GlitchModel plays a sound, swaps every renderer under
 * the model to copies of the glitch material, and shakes it for GLITCH_TIME. It then hides the
 * renderers and either finishes at once or, with reappear, restores the saved materials
 * REAPPEAR_TIME later. GlitchSprite flickers sprite renderers instead of swapping materials. Both
 * end in FinishGlitch, which destroys or deactivates the object.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Glitches objects out of the scene: models turn to the glitch material, shake and vanish;
    /// sprites flicker and vanish.
    /// </summary>
    public static class GlitchOutAssetEffect
    {
        private const string GLITCH_MATERIAL_PATH = "Art/Materials/Glitch";

        /// <summary>
        /// Length of the shake in GlitchModel before its renderers are hidden.
        /// </summary>
        private const float GLITCH_TIME = 0.2f;

        /// <summary>
        /// Time spent hidden before reappearing, and again before a reappeared model is destroyed:
        /// with reappear and destroy the model is gone about 0.4 seconds after the call (0.2 + 0.1
        /// + 0.1).
        /// </summary>
        private const float REAPPEAR_TIME = 0.1f;

        /// <summary>
        /// After the glitch the model is hidden (deactivated), or destroyed with destroy. With
        /// reappear it first comes back once with its own materials, and stays unless destroy is
        /// set.
        /// </summary>
        public static void GlitchModel(Transform model, bool reappear = false, bool destroy = false)
        {
            PlayGlitchSound(model.position);
            // Gathered before the swap, so the restore writes to the same renderers, in the same
            // order as originalMaterials.
            List<Renderer> renderers = new List<Renderer>(model.GetComponentsInChildren<Renderer>());
            // Saved before the swap so the reappear step can put the model's own materials back.
            List<Material[]> originalMaterials = renderers.ConvertAll((Renderer x) => x.sharedMaterials);
            SwitchModelToGlitchMaterial(model, false);
            Tween.Shake(model, model.localPosition, Vector3.one * 0.05f, GLITCH_TIME, 0f, Tween.LoopType.None, null, null, true);
            CustomCoroutine.WaitThenExecute(GLITCH_TIME, delegate
            {
                // The model may have been destroyed during the wait; Unity's null comparison
                // catches that.
                if (model == null)
                {
                    return;
                }
                renderers.ForEach(delegate(Renderer x)
                {
                    if (x != null)
                    {
                        x.enabled = false;
                    }
                });
                if (!reappear)
                {
                    FinishGlitch(model, destroy);
                    return;
                }
                CustomCoroutine.WaitThenExecute(REAPPEAR_TIME, delegate
                {
                    if (model == null)
                    {
                        return;
                    }
                    for (int i = 0; i < renderers.Count; i++)
                    {
                        if (renderers[i] != null)
                        {
                            // Assigning the saved arrays drops the glitch copies from the
                            // renderer.
                            renderers[i].sharedMaterials = originalMaterials[i];
                            renderers[i].enabled = true;
                        }
                    }
                    if (destroy)
                    {
                        // With reappear and destroy, the model shows again for REAPPEAR_TIME and
                        // is then destroyed.
                        CustomCoroutine.WaitThenExecute(REAPPEAR_TIME, delegate
                        {
                            FinishGlitch(model, true);
                        }, true);
                    }
                }, true);
            }, true);
        }

        /// <summary>
        /// The sprite flickers three times, then is destroyed, or deactivated without destroy.
        /// </summary>
        public static void GlitchSprite(Transform sprite, bool destroy)
        {
            // A 2D sound on the GBC mixer group, unlike the positioned table sound used for
            // models.
            AudioController.Instance.PlaySound2D("glitch", MixerGroup.GBCSFX, 1f, 0f, null, null, null, null, false);
            List<SpriteRenderer> renderers = new List<SpriteRenderer>(sprite.GetComponentsInChildren<SpriteRenderer>());
            CustomCoroutine.FlickerSequence(delegate
            {
                SetSpritesShown(renderers, true);
            }, delegate
            {
                SetSpritesShown(renderers, false);
            }, true, false, 0.05f, 3, delegate
            {
                if (sprite != null)
                {
                    FinishGlitch(sprite, destroy);
                }
            });
        }

        public static void PlayGlitchSound(Vector3 position)
        {
            AudioController.Instance.PlaySound3D("glitch", MixerGroup.TableObjectsSFX, position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
        }

        /// <summary>
        /// Every renderer under the model gets the glitch material in all its slots. With
        /// copyTexture each copy keeps the main texture of the material it replaces.
        /// </summary>
        public static void SwitchModelToGlitchMaterial(Transform model, bool copyTexture)
        {
            Material glitchMaterial = ResourceBank.Get<Material>(GLITCH_MATERIAL_PATH);
            foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>())
            {
                Material[] originals = renderer.sharedMaterials;
                // At least one slot, so a renderer with no materials still turns into the glitch
                // material.
                Material[] glitched = new Material[Mathf.Max(1, originals.Length)];
                for (int i = 0; i < glitched.Length; i++)
                {
                    // Each slot gets its own copy, so setting a texture on one changes neither the
                    // glitch asset nor the other slots.
                    glitched[i] = new Material(glitchMaterial);
                    if (copyTexture && i < originals.Length && originals[i] != null)
                    {
                        glitched[i].mainTexture = originals[i].mainTexture;
                    }
                }
                renderer.materials = glitched;
            }
        }

        private static void FinishGlitch(Transform target, bool destroy)
        {
            if (destroy)
            {
                Object.Destroy(target.gameObject);
            }
            else
            {
                target.gameObject.SetActive(false);
            }
        }

        private static void SetSpritesShown(List<SpriteRenderer> renderers, bool shown)
        {
            // Skips renderers destroyed during the flicker.
            renderers.ForEach(delegate(SpriteRenderer x)
            {
                if (x != null)
                {
                    x.enabled = shown;
                }
            });
        }
    }
}
