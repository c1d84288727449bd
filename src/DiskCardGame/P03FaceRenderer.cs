/*
 * Keeps one child object per face and shows exactly one at a time, plus a static overlay that
 * hides itself after a set time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class P03FaceRenderer : ManagedBehaviour
	{
		public GameObject DisplayFace(P03AnimationController.Face face)
		{
			// Hides every face object, then shows the one at the face's enum value, so faceObjects
			// must follow the Face enum order.
			this.faceObjects.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			this.faceObjects[(int)face].SetActive(true);
			return this.faceObjects[(int)face];
		}

		public void ShowStatic(float duration, float opacity = 1f)
		{
			this.staticMask.SetActive(true);
			// Stops a pending hide so the new duration counts from now; this also stops any other
			// coroutine on this component.
			base.StopAllCoroutines();
			base.StartCoroutine(this.WaitThenHideStatic(duration));
			Color color = this.staticMask.GetComponent<SpriteRenderer>().color;
			// Only the alpha changes; the colour keeps its RGB values.
			this.staticMask.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, opacity);
		}

		public void SetTVEffectsEnabled(bool effectsEnabled)
		{
			base.GetComponent<OLDTVScreen>().enabled = effectsEnabled;
		}

		private IEnumerator WaitThenHideStatic(float duration)
		{
			yield return new WaitForSeconds(duration);
			this.staticMask.SetActive(false);
			yield break;
		}

		[SerializeField]
		private List<GameObject> faceObjects;

		[SerializeField]
		private GameObject staticMask;
	}
}
