/*
 * A one-time pickup. The saved flag in ObjectSaveState is true while the item is still available,
 * and Start shows or hides the object and collider from it. Reading the message hides the item in
 * OnPreMessage. OnPostMessage then fires the pickup event, clears the flag, optionally completes a
 * story event and saves.
 */
using UnityEngine;


using Sirenix.OdinInspector;

using DiskCardGame;

using UnityEngine.EventSystems;

namespace GBC
{
    public class PickupObjectVolume : DisplayTextVolume
    {
        [Header("Pickup Object")]
        [SerializeField]
        private ObjectSaveState saveState;

        [SerializeField]
        private GameObject pickupObject;

        [SerializeField]
        private EventTrigger.TriggerEvent pickupEvent;

        [SerializeField]
        private bool unlockStoryEvent;

        [ShowIf("unlockStoryEvent", true)]
        [SerializeField]
        private StoryEvent storyEventToUnlock;

        private void Start()
        {
            // Here true means not yet picked up.
            SetPickupEnabled(saveState.State.boolVal);
        }

        protected override void OnPreMessage()
        {
            SetPickupEnabled(false);
        }

        protected override void OnPostMessage()
        {
            pickupEvent?.Invoke(null);

            // Cleared only after the message ends, so the pickup event runs before the item is
            // marked as taken.
            saveState.State.boolVal = false;

            if (unlockStoryEvent)
            {
                StoryEventsData.SetEventCompleted(storyEventToUnlock);
            }

            // Saves so the cleared flag and any story event persist.
            SaveManager.SaveToFile();
        }

        private void SetPickupEnabled(bool pickupEnabled)
        {
            if (pickupObject != null)
            {
                pickupObject.SetActive(pickupEnabled);
            }
            // The collider follows the same flag as the object, so a picked-up item can no longer
            // be interacted with.
            GetComponent<Collider2D>().enabled = pickupEnabled;
        }
    }
}
