/*
 * Shows a floating holographic text label joined to its anchor by a two-point line whose far end
 * eases toward the text each frame, and reveals new text with a short garble-then-settle
 * animation. SetShown resets the line so it grows out from the anchor once the label is shown.
 * SetText restarts the reveal coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloFloatingLabel : ManagedBehaviour
	{
		private Vector3 LineStartPos
		{
			get
			{
				return base.transform.position + this.lineStartOffset;
			}
		}

		private Vector3 LineEndPos
		{
			get
			{
				return this.text.transform.position + this.lineEndOffset;
			}
		}

		/// <summary>
		/// Re-enabling the line every frame undoes the hide in SetShown one frame later, after the
		/// end point has been reset. The end point moves a deltaTime*15 fraction of the remaining
		/// distance, about a quarter per frame at 60 fps, so it trails the text smoothly.
		/// </summary>
		public override void ManagedUpdate()
		{
			this.line.gameObject.SetActive(true);
			this.linePositions[0] = this.LineStartPos;
			this.linePositions[1] = Vector3.Lerp(this.linePositions[1], this.LineEndPos, Time.deltaTime * 15f);
			this.line.SetPositions(this.linePositions);
		}

		/// <summary>
		/// Showing hides the line and collapses its end onto the start, so ManagedUpdate draws it
		/// growing outward instead of snapping from an old position.
		/// </summary>
		public void SetShown(bool shown)
		{
			base.gameObject.SetActive(shown);
			if (shown)
			{
				this.line.gameObject.SetActive(false);
				this.linePositions[1] = this.LineStartPos;
			}
		}

		/// <summary>
		/// Does nothing while the object is inactive, where no coroutine can be started; otherwise
		/// any reveal still running is stopped first.
		/// </summary>
		public void SetText(string newText)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			base.StopAllCoroutines();
			base.StartCoroutine(this.DegarbleText(newText));
		}

		private IEnumerator DegarbleText(string finalText)
		{
			AudioController.Instance.PlaySound3D("holomap_node_text", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			// For "NODE" (length 4), pass 0 replaces 4 random positions, pass 1 replaces 3, and so
			// on down to 1, so the text grows readable. Positions can repeat, so fewer characters
			// may actually change.
			for (int degarbleProgress = 0; degarbleProgress < finalText.Length; degarbleProgress++)
			{
				string tempText = "";
				tempText = finalText;
				for (int j = 0; j < finalText.Length - degarbleProgress; j++)
				{
					int garbleIndex = UnityEngine.Random.Range(0, tempText.Length);
					tempText = tempText.Remove(garbleIndex, 1);
					tempText = tempText.Insert(garbleIndex, this.GARBLED_CHARS[UnityEngine.Random.Range(0, this.GARBLED_CHARS.Count)].ToString());
				}
				this.text.text = tempText;
				yield return new WaitForSeconds(0.01f);
			}
			this.text.text = finalText;
			yield break;
		}

		[SerializeField]
		private Vector3 lineStartOffset = new Vector3(0.3f, 0.3f, 0f);

		[SerializeField]
		private Vector3 lineEndOffset = new Vector3(-0.05f, 0f, 0f);

		[SerializeField]
		private LineRenderer line;

		[SerializeField]
		private TextMeshPro text;

		private readonly List<char> GARBLED_CHARS = new List<char>
		{
			'!',
			'#',
			'&',
			'*',
			'?',
			'1',
			'0'
		};

		private Vector3[] linePositions = new Vector3[2];
	}
}
