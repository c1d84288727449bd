/*
 * Plays the smelter NPC's death. It freezes the player, hides the default body, detaches the body
 * rider and bounces it onto the conveyor marker, then adds it to the belt and restores control.
 * Once the belt carries the body above the NPC, the nearest other rider is removed and destroyed,
 * and the body takes its position. On load, a defeated smelter hides its body and disables its
 * battle volume.
 */
using Pixelplacement;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class SmelterNPC : ManagedBehaviour
    {
        [SerializeField]
        private CardBattleNPC npcVolume;

        [SerializeField]
        private GameObject defaultBody;

        [SerializeField]
        private ConveyorBeltRider bodyRider;

        [SerializeField]
        private ConveyorBeltMover mover;

        [SerializeField]
        private Transform conveyorMarker;

        private void Start()
        {
            if (npcVolume.Defeated)
            {
                defaultBody.SetActive(false);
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
            defaultBody.SetActive(false);

            // The body rider is activated and unparented so it moves in world space apart from the
            // NPC.
            bodyRider.gameObject.SetActive(true);
            bodyRider.transform.parent = null;

            AudioController.Instance.PlaySound2D("plainBlip4", MixerGroup.None, 1f);

            Tween.Position(bodyRider.transform, bodyRider.transform.position + (Vector3.up * 0.05f), 0.1f, 0f, Tween.EaseOut);

            yield return new WaitForSeconds(0.1f);

            Tween.Position(bodyRider.transform, conveyorMarker.position, 0.25f, 0f, Tween.EaseIn);
            yield return new WaitForSeconds(0.25f);
            AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.6f);
            Tween.Position(bodyRider.transform, bodyRider.transform.position + (Vector3.up * 0.05f), 0.05f, 0f, Tween.EaseOut);
            yield return new WaitForSeconds(0.05f);
            AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.2f);
            Tween.Position(bodyRider.transform, conveyorMarker.position, 0.05f, 0f, Tween.EaseIn);

            mover.AddRider(bodyRider);
            bodyRider.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
            Singleton < PlayerMovementController >.Instance.SetEnabled(true);

            // Control is already back at this point, so the player can move while the belt carries
            // the body up past the NPC's y position.
            yield return new WaitUntil(() => bodyRider.transform.position.y > npcVolume.transform.position.y);

            // This is a linear search for the nearest rider other than the body: riders 0.3 and
            // 0.1 units away pick the 0.1 one.
            ConveyorBeltRider closestToBody = null;
            float dist = float.MaxValue;
            foreach (ConveyorBeltRider r in mover.Riders)
            {
                float d = Vector2.Distance(r.transform.position, bodyRider.transform.position);
                if (r != bodyRider && d < dist)
                {
                    dist = d;
                    closestToBody = r;
                }
            }

            // The body jumps to the chosen rider's spot, and that rider is then removed from the
            // list and destroyed.
            bodyRider.transform.position = closestToBody.transform.position;
            mover.Riders.Remove(closestToBody);
            Destroy(closestToBody.gameObject);
        }
    }
}
