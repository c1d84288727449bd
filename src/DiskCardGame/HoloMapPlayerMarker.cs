/*
 * The holo map player marker. It moves only across the map plane, at its current height. Drone
 * pick-up and drop-off animations hide the bounty icons and bring them back, and a short flicker
 * turns the marker's renderers off and on twice. Instance is the shared PlayerMarker cast to this
 * type, so it is null when the shared marker is another kind of PlayerMarker.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapPlayerMarker : PlayerMarker
	{
		public static HoloMapPlayerMarker Instance
		{
			get
			{
				return PlayerMarker.Instance as HoloMapPlayerMarker;
			}
		}

		public override IEnumerator MoveToPoint(Vector3 point, bool facePoint = true)
		{
			// The target's height is replaced with the marker's current height, so the move is
			// horizontal only.
			point = new Vector3(point.x, base.transform.position.y, point.z);
			if (facePoint)
			{
				this.TurnToFacePoint(point, 0.1f);
			}
			// The 0.25s tween and the 0.25s wait are the same length, so the coroutine ends when
			// the move finishes.
			Tween.Position(base.transform, point, 0.25f, 0f, null, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.25f);
			yield break;
		}

		public void SetHeightOffset(float offset)
		{
			// Only the local height changes; local x and z stay the same.
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, offset, base.transform.localPosition.z);
		}

		public void DronePickUp()
		{
			this.bountyIcons.gameObject.SetActive(false);
			AudioController.Instance.PlaySound3D("holomap_drone_pickup", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			this.anim.Play("drone_pickup", 0, 0f);
		}

		public void DroneDropOff()
		{
			AudioController.Instance.PlaySound3D("holomap_drone_dropoff", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			this.anim.Play("drone_dropoff", 0, 0f);
			// The bounty icons reappear 0.75s after the drop-off animation starts.
			CustomCoroutine.WaitThenExecute(0.75f, delegate
			{
				this.bountyIcons.gameObject.SetActive(true);
			}, false);
		}

		public void Flicker()
		{
			base.StartCoroutine(this.FlickerSequence());
		}

		protected override void OnShownChanged(bool shown)
		{
			this.bountyIcons.gameObject.SetActive(shown);
		}

		/// <summary>
		/// Two off-and-on cycles of 0.075s per step, 0.3s in total, ending with all renderers
		/// enabled.
		/// </summary>
		private IEnumerator FlickerSequence()
		{
			this.renderers.ForEach(delegate(Renderer x)
			{
				x.enabled = false;
			});
			yield return new WaitForSeconds(0.075f);
			this.renderers.ForEach(delegate(Renderer x)
			{
				x.enabled = true;
			});
			yield return new WaitForSeconds(0.075f);
			this.renderers.ForEach(delegate(Renderer x)
			{
				x.enabled = false;
			});
			yield return new WaitForSeconds(0.075f);
			this.renderers.ForEach(delegate(Renderer x)
			{
				x.enabled = true;
			});
			yield return new WaitForSeconds(0.075f);
			yield break;
		}

		[SerializeField]
		private List<Renderer> renderers;

		[SerializeField]
		private HoloBountyIcons bountyIcons;
	}
}
