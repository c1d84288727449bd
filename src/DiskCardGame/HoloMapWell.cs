/*
 * A cranked well that gives up to two items in a fixed order: the quill first, then the coin. The
 * handle starts down, and each crank flips it. Only a flip to up checks the saved flags and spawns
 * the next undredged item. Once both flags are set, cranking only moves the handle.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapWell : ManagedBehaviour
	{
		[SerializeField] private Animator anim;
		[SerializeField] private Transform itemStartMarker;
		[SerializeField] private Transform[] itemEndMarkers;
        [SerializeField] private MapNode[] itemNodes;

        private bool handleDown = true;

		private void Start()
		{
			ShowHandleDown(this.handleDown, true);
			// This overwrites the saved quill flag on every start: it becomes true exactly when
			// the temple quill was found, so the well skips straight to the coin in that case.
			Part3SaveData.Data.wellDredgedQuill = Part3SaveData.Data.foundUndeadTempleQuill;
		}

		public void OnHandleCranked()
		{
			this.handleDown = !this.handleDown;
			ShowHandleDown(this.handleDown);
			AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(true));

			// spawn an item if available
			if (!this.handleDown)
			{
				if (!Part3SaveData.Data.wellDredgedQuill)
				{
					Part3SaveData.Data.wellDredgedQuill = true;
					// Index 0 of itemNodes and itemEndMarkers is the quill and index 1 is the
					// coin. Each flag is set before the spawn, so the next up stroke moves on to
					// the next item.
					DredgeItem(this.itemNodes[0], this.itemEndMarkers[0]);
				}
				else if (!Part3SaveData.Data.wellDredgedCoin)
				{
					Part3SaveData.Data.wellDredgedCoin = true;
					DredgeItem(this.itemNodes[1], this.itemEndMarkers[1]);
				}
			}
		}

        private void DredgeItem(MapNode item, Transform endMarker)
        {
			// delay slightly so the player can see the handle animate first
			CustomCoroutine.WaitThenExecute(0.1f, () =>
			{
                (item as HoloMapNode).PlaySpawnAnimation(this.itemStartMarker.position, endMarker.position);
            });
		}

		private void ShowHandleDown(bool down, bool immediate = false)
        {
			// With immediate, the state starts at normalized time 1, snapping to the final pose;
			// otherwise it plays from the beginning.
			anim.Play(down? "down" : "up", 0, immediate? 1f : 0f);
		}
	}
}
