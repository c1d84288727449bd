/*
 * Holds the boss's masks on a spinning ring of parent transforms. SpawnMasks puts one mask prefab
 * under each parent. RotateToMaskIndex stops the spin and turns the ring to face a mask.
 * DetachMask unparents that mask for the opponent to wear, and ReturnMaskToParent and
 * ResumeRotation put it back and restart the spin. Indices must match between these calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
    public class LeshyMaskOrbiter: ManagedBehaviour
    {
        [SerializeField]
        private List<Transform> maskParents;

        [SerializeField]
        private AutoRotate rotator;

        private float defaultRotateSpeed;

        private const float ROTATE_TO_MASK_DURATION = 0.5f;

        private void Start()
        {
            this.defaultRotateSpeed = this.rotator.rotateSpeed;
        }

        public IEnumerator RotateToMaskIndex(int index)
        {
            // The ring assumes three evenly spaced masks, 120 degrees apart, e.g. index 2 turns to
            // 240 degrees.
            float angle = 120f * index;

            // The auto-rotator is disabled so it does not fight the tween; ResumeRotation turns it
            // back on.
            rotator.enabled = false;
            Tween.LocalRotation(rotator.transform, new Vector3(0, angle, 0), ROTATE_TO_MASK_DURATION, 0f, Tween.EaseOut);
            // The wait matches the 0.5 second tween duration.
            yield return new WaitForSeconds(0.5f);
        }

        public Transform DetachMask(int index)
        {
            // Takes the first child, which SpawnMasks placed under that parent.
            Transform result = maskParents[index].GetChild(0);
            result.parent = null;

            return result;
        }

        public void ReturnMaskToParent(Transform mask, int index)
        {
            mask.transform.parent = maskParents[index];
            // The mask slides back to its holder's origin over 0.1 seconds.
            Tween.LocalPosition(mask, Vector3.zero, 0.1f, 0, Tween.EaseInOut);
        }

        public void ResumeRotation()
        {
            this.rotator.enabled = true;
        }

        public void SpawnMasks(List<Opponent.Type> bossTypes)
        {
            // Needs at least as many mask parents as boss types.
            for (int i = 0; i < bossTypes.Count; ++i)
            {
                LeshyAnimationController.Mask mask = BossToMask(bossTypes[i]);

                string maskPrefab = "Prefabs/Opponents/Leshy/Masks/Mask" + mask.ToString();
                GameObject.Instantiate(ResourceBank.Get<GameObject>(maskPrefab), maskParents[i]);
            }
        }

        private LeshyAnimationController.Mask BossToMask(Opponent.Type opponentType)
        {
            switch (opponentType)
            {
                case Opponent.Type.ProspectorBoss:
                    return LeshyAnimationController.Mask.Prospector;
                case Opponent.Type.AnglerBoss:
                    return LeshyAnimationController.Mask.Angler;
                case Opponent.Type.TrapperTraderBoss:
                    return LeshyAnimationController.Mask.Trader;
                case Opponent.Type.WoodcarverBoss:
                    return LeshyAnimationController.Mask.Woodcarver;
                default:
                    // Any unmapped type also gets the Woodcarver mask.
                    return LeshyAnimationController.Mask.Woodcarver;
            }
        }
    }
}
