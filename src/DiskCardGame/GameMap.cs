/*
 * The base map singleton. ShowMapSequence runs the subclass unroll sequence and then shows the
 * player marker, and FullyUnrolled becomes true only after both. HideMapSequence locks the view,
 * switches to the default map view, runs the subclass reroll and then unlocks the view.
 * HideMapImmediate hides the dynamic elements without waiting and lets subclasses snap their
 * animation.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class GameMap : Singleton<GameMap>
	{
		public bool FullyUnrolled { get; private set; }

		public Vector3 DefaultPosition
		{
			get
			{
				// The position is cached on first access. If the map sits at the origin, it is
				// read again each time, which still returns the same value.
				if (this.defaultPosition == Vector3.zero)
				{
					this.defaultPosition = base.transform.position;
				}
				return this.defaultPosition;
			}
		}

		public IEnumerator ShowMapSequence(float unrollSpeed = 1f)
		{
			this.FullyUnrolled = false;
			yield return this.UnrollingSequence(unrollSpeed);
			PlayerMarker.Instance.Show();
			this.FullyUnrolled = true;
			yield break;
		}

		public IEnumerator HideMapSequence()
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, false);
			yield return this.RerollingSequence();
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			yield break;
		}

		public void HideMapImmediate()
		{
			this.dynamicElementsParent.gameObject.SetActive(false);
			this.OnHideMapImmediate();
		}

		protected virtual void OnHideMapImmediate()
		{
		}

		protected virtual IEnumerator UnrollingSequence(float unrollSpeed)
		{
			yield break;
		}

		protected virtual IEnumerator RerollingSequence()
		{
			yield break;
		}

		private Vector3 defaultPosition;

		[SerializeField]
		protected Transform dynamicElementsParent;

		[SerializeField]
		protected Animator mapAnim;
	}
}
