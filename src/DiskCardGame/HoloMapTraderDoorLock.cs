/*
 * A door lock for the factory shop room. Start removes the lock at once if the unlock event is
 * already recorded. OnActivated plays the open animation, hides the node and records the event.
 * One second later it plays the drawbridge sound and removes the lock.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapTraderDoorLock : ManagedBehaviour
	{
		[SerializeField] private Animator anim;

		[SerializeField] private HoloMapGenericInteractable node;

		private void Start()
		{
			// check if already opened
			if (StoryEventsData.EventCompleted(StoryEvent.FactoryShopRoomUnlocked))
			{
				this.CleanUp();
			}
		}

		public void OnActivated()
		{
			AudioController.Instance.PlaySound2D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, 0.75f);
			anim.Play("open", 0, 0f);
			this.node.gameObject.SetActive(false);
			StoryEventsData.SetEventCompleted(StoryEvent.FactoryShopRoomUnlocked);

			CustomCoroutine.WaitThenExecute(1f, () =>
			{
				// Unity's overloaded null check: the delayed callback can run after this component
				// has been destroyed, for example on a scene change.
				if (this == null)
				{
					return;
				}
				AudioController.Instance.PlaySound3D("factory_drawbridge", MixerGroup.TableObjectsSFX, this.transform.position + Vector3.left * 2f);

				if (this.node != null)
				{
					// delete
					this.CleanUp();
				}
			});
		}

		private void CleanUp()
		{
			this.node.gameObject.SetActive(false);
			// Destroying the animator's object removes the lock model; the node is only
			// deactivated.
			Destroy(anim.gameObject);
		}
	}
}
