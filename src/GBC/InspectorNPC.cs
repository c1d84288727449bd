/*
 * Plays the inspector NPC's death. It freezes the player and plays the die animation. It then
 * waits until a conveyor rider sits just right of a head marker, knocks that rider off the belt
 * and drops the detached head onto the belt in its place. On load, a defeated inspector jumps to
 * the end of the die animation with its head hidden and its battle volume disabled, so the
 * sequence does not replay.
 */
using Pixelplacement;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class InspectorNPC : ManagedBehaviour
    {
        [SerializeField]
        private CardBattleNPC npcVolume;

        [SerializeField]
        private Animator anim;

        [SerializeField]
        private ConveyorBeltRider headRider;

        [SerializeField]
        private ConveyorBeltMover mover;

        [SerializeField]
        private Transform headConveyorMarker;

        private void Start()
        {
            if (npcVolume.Defeated)
            {
                // A normalized time of 1 starts the state at its last frame.
                anim.Play("die", 0, 1f);
                headRider.gameObject.SetActive(false);
                npcVolume.enabled = false;
            }
        }

        public void Suicide()
        {
            StartCoroutine(SuicideSequence());
        }

        private IEnumerator SuicideSequence()
        {
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            npcVolume.enabled = false;
            anim.Play("die", 0, 0f);

            CustomCoroutine.WaitThenExecute(0.25f, () =>
            {
                AudioController.Instance.PlaySound2D("ghosty_fade", MixerGroup.None, 0.75f);
            });

            yield return new WaitForSeconds(1f);

            // The loop polls every frame for a rider in a 0.075 unit window right of the marker.
            // With the marker at x = 1.0, a rider at 1.05 matches, but riders at 1.0 or 1.08 do
            // not. There is no timeout, so the loop waits as long as the belt takes to bring a
            // rider there.
            ConveyorBeltRider knockedOffRider = null;
            while (knockedOffRider == null)
            {
                // Null entries in the rider list are skipped before their positions are read.
                knockedOffRider = mover.Riders.Find((x) => x != null && x.transform.position.x > headConveyorMarker.position.x && x.transform.position.x < headConveyorMarker.position.x + 0.075f);
                yield return new WaitForEndOfFrame();
            }

            AudioController.Instance.PlaySound2D("intense_low_2", MixerGroup.None, 0.75f);

            // Unparenting lets the head move in world space apart from the inspector.
            headRider.transform.parent = null;
            Tween.Position(headRider.transform, headRider.transform.position + (Vector3.up * 0.05f), 0.1f, 0f, Tween.EaseOut);
            yield return new WaitForSeconds(0.1f);
            Tween.Position(headRider.transform, headConveyorMarker.position, 0.1f, 0f, Tween.EaseIn);
            yield return new WaitForSeconds(0.1f);
            Tween.Position(headRider.transform, headRider.transform.position + (Vector3.up * 0.05f), 0.05f, 0f, Tween.EaseOut);
            // The knocked-off rider leaves the mover's list, is tweened 4 units down over 1.25
            // seconds and is destroyed after 1 second, while the head takes its slot.
            mover.Riders.Remove(knockedOffRider);
            Tween.Position(knockedOffRider.transform, knockedOffRider.transform.position + (Vector3.up * 0.05f), 0.05f, 0f, Tween.EaseOut);
            yield return new WaitForSeconds(0.05f);
            Tween.Position(headRider.transform, headConveyorMarker.position, 0.1f, 0f, Tween.EaseIn);
            Tween.Position(knockedOffRider.transform, knockedOffRider.transform.position + (Vector3.down * 4), 1.25f, 0f, Tween.EaseOut);
            Destroy(knockedOffRider.gameObject, 1f);

            // The head joins the belt as soon as its last drop tween starts, not when the tween
            // ends.
            mover.AddRider(headRider);
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);
        }
    }
}
