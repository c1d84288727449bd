/*
 * Text volume for picking up a monocle. Once its message finishes, it marks the save state, hides
 * the sprite and collision, completes the GBCMonocleFound story event and shows the monocle effect
 * layer. Start hides it again if the saved flag is already set.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class GainMonocleVolume : DisplayTextVolume
    {
        [SerializeField]
        private SpriteRenderer monocleRenderer;

        private SaveData.ObjectStateData SaveState
        {
            get
            {
                return GetComponent<ObjectSaveState>().State;
            }
        }

        private void Start()
        {
            if (SaveState.boolVal)
            {
                Hide();
            }
        }

        protected override void OnPostMessage()
        {
            SaveState.boolVal = true;
            Hide();

            StoryEventsData.SetEventCompleted(StoryEvent.GBCMonocleFound, false, true);
            Singleton<WizardMonocleEffect>.Instance.ShowLayer();
        }

        private void Hide()
        {
            monocleRenderer.enabled = false;
            SetCollisionEnabled(false);
        }
    }
}
