/*
 * A tentacle that emerges after timeUntilEmerge seconds of time counted outside dialogue; in the
 * wizard temple it counts only in the BathRoom room. Clicking it submerges it, marks it done in
 * ObjectSaveState and increments a save counter. The click that brings the counter to 2 plays a
 * give-card animation, enables a card pickup and waits for the player to take it. A tentacle
 * already marked done disables its component at Start.
 */
using System.Collections;
using UnityEngine;


using DiskCardGame;

namespace GBC
{
    public class TentacleInteractable : MainInputInteractable
    {
        [SerializeField]
        private float timeUntilEmerge = 10f;

        [SerializeField]
        private Animation tentacleAnim;

        [SerializeField]
        private GainSingleCards gainCards;

        [SerializeField]
        private GenericMainInputInteractable pickupCardsInteractable;

        [SerializeField]
        private bool isWizardTemple;

        private bool emerged;

        /// <summary>
        /// Accumulates only under the conditions in ManagedUpdate and is never reset.
        /// </summary>
        private float emergeTimer;

        public override CursorType CursorType => CursorType.Point;

        protected override bool CollisionIs2D => true;

        private void Start()
        {
            tentacleAnim.gameObject.SetActive(false);
            SetEnabled(false);

            if (GetComponent<ObjectSaveState>().State.boolVal)
            {
                enabled = false;
            }
        }

        public override void ManagedUpdate()
        {
            if (!emerged && !Singleton<DialogueHandler>.Instance.Playing)
            {
                if (!isWizardTemple || SaveData.Data.wizardTemple.roomId == "BathRoom") 
                {
                    emergeTimer += Time.deltaTime;
                    // Strictly greater: with the default 10 s, it emerges on the first frame past
                    // 10 s of counted time.
                    if (emergeTimer > timeUntilEmerge)
                    {
                        tentacleAnim.gameObject.SetActive(true);
                        SetEnabled(true);

                        AudioController.Instance.PlaySound2D("shark_hook_pull", MixerGroup.GBCSFX, 0.2f);

                        emerged = true;
                    }
                }
            }
        }

        protected override void OnCursorSelectStart()
        {
            SetEnabled(false);

            AudioController.Instance.PlaySound2D("tentacle_submerge", MixerGroup.GBCSFX, 0.25f, 0f, new AudioParams.Pitch(0.8f));
            tentacleAnim.Play("tentacle_submerge");

            // Saved below, so this tentacle stays marked done on reload.
            GetComponent<ObjectSaveState>().State.boolVal = true;
            SaveData.Data.tentacleIndex++;

            // Only the click that makes the counter exactly 2 gives the card; the first and second
            // clicks yield 1 then 2.
            if (SaveData.Data.tentacleIndex == 2)
            {
                StartCoroutine(GiveCardSequence());
            }

            SaveManager.SaveToFile();
        }

        private IEnumerator GiveCardSequence()
        {
            yield return new WaitForSeconds(0.5f);

            tentacleAnim.Play("tentacle_givecard");

            yield return new WaitForSeconds(0.25f);

            gainCards.gameObject.SetActive(true);
            bool cardTaken = false;
            // The handler records the pickup and starts the card gain; the coroutine resumes once
            // cardTaken is set.
            pickupCardsInteractable.CursorSelectEnded += delegate (MainInputInteractable i)
            {
                cardTaken = true;
                gainCards.TriggerCardsSequence();
            };

            yield return new WaitUntil(delegate ()
            {
                return cardTaken;
            });

            // Disabled after the first pickup so the card cannot be taken again.
            pickupCardsInteractable.SetEnabled(false);

            AudioController.Instance.PlaySound2D("tentacle_submerge", MixerGroup.GBCSFX, 0.25f, 0f, new AudioParams.Pitch(0.8f));
            tentacleAnim.Play("tentacle_submerge");
        }
    }
}
