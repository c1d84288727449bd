/*
 * Moves the 3D card's renderer toward a target local height each managed update. It also maps
 * negation and face-up or face-down flips onto Animator states.
 */
using UnityEngine;

namespace DiskCardGame
{
    public class CardAnimationController3D : CardAnimationController
    {
        private float intendedRendererYPos;

        private void Awake()
        {
            // The first target is the renderer's starting height, so nothing moves until
            // SetRendererYPos changes it.
            intendedRendererYPos = cardRenderer.transform.localPosition.y;
        }

        public override void ManagedUpdate()
        {
            if (cardRenderer != null)
            {
                // Closes a fraction of the remaining gap each frame, equal to deltaTime times 8.
                // At 60 fps that is about 13% per frame, so the motion slows as the renderer nears
                // the target.
                cardRenderer.transform.localPosition = new Vector3(cardRenderer.transform.localPosition.x, 
                    Mathf.Lerp(cardRenderer.transform.localPosition.y, intendedRendererYPos, Time.deltaTime * 8f), 
                    cardRenderer.transform.localPosition.z);
            }
        }

        public void SetRendererYPos(float yPos)
        {
            intendedRendererYPos = yPos;
        }

        protected override void NegationEffect(bool strong)
        {
            if (strong)
            {
                Anim.SetTrigger("shake");
            }
            else
            {
                Anim.Play("light_shake", 0, 0f);
            }
        }

        protected override void PlayFaceDownAnimation(bool faceDown, bool immediate)
        {
            // With immediate set, normalized time 1 jumps straight to the flip's end pose instead
            // of playing it from the start.
            Anim.Play((!faceDown) ? "card_flip_faceup" : "card_flip_facedown", 0, (!immediate) ? 0f : 1f);
        }
    }
}
