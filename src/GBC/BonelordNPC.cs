/*
 * Drives the bonelord NPC. On load it shows the rewards and the hornless head if the rewards story
 * event is done. After a dialogue completes, it grants the rewards when that dialogue has been
 * repeated exactly twice, with a glitch sound and a screen effect. It also plays a one-time
 * voice-over guarded by its own story flag.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class BonelordNPC : ManagedBehaviour
    {
        [SerializeField]
        private SpriteRenderer bonelordHead;

        [SerializeField]
        private Sprite hornlessHeadSprite;

        [SerializeField]
        private GameObject bonelordRewardsParent;

        private const string DIALOGUE_ID = "BonelordDomain1";

        private void Start()
        {
            SetRewardsGiven(StoryEventsData.EventCompleted(StoryEvent.GBCBonelordRewardsGiven));
        }

        public void TriggerLukeVO()
        {
            if (!StoryEventsData.EventCompleted(StoryEvent.LukeVOPart2Bonelord))
            {
                CustomCoroutine.WaitThenExecute(1f, () =>
                {
                    Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("What the fuck is this?", "VO_wtfisthis");
                    Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
                });

                // The flag is set at once, before the 1 second delay fires, so another trigger
                // within that second does not queue a second voice-over.
                StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart2Bonelord, false);
            }
        }

        public void OnDialogueEventCompleted()
        {
            // Equality means the reward fires only on the completion whose count is exactly 2;
            // completions with counts of 3 or more skip it.
            if (DialogueEventsData.GetEventRepeatCount(DIALOGUE_ID) == 2)
            {
                AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 1f);
                Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.3f);

                SetRewardsGiven(true);
            }
        }

        private void SetRewardsGiven(bool given)
        {
            // With false the rewards object is hidden and the head sprite is left as it is.
            bonelordRewardsParent.SetActive(given);
            if (given)
            {
                // When Start passes an already-completed flag, this sets the same event again.
                StoryEventsData.SetEventCompleted(StoryEvent.GBCBonelordRewardsGiven, false);
                bonelordHead.sprite = hornlessHeadSprite;
            }
        }
    }
}
