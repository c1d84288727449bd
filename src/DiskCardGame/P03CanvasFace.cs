/*
 * Builds an editable blank face from eye and mouth sprites whose chosen indices live in
 * Part3SaveData, so the choice persists. The increment and decrement methods step an index with
 * wraparound and then call UpdateFace, which sets the sprites and rebuilds the blink animation's
 * frames; Start applies the saved choice once. SetRotated gives a quick tilt-and-shrink tween.
 */
using System;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class P03CanvasFace : ManagedBehaviour
	{
		private void Start()
		{
			this.UpdateFace();
		}

		public void SetRotated(bool rotated)
		{
			// Stops tweens already running on this transform so rapid toggles don't fight each
			// other.
			Tween.Stop(base.transform.GetInstanceID());
			Vector3 endRotation = new Vector3(0f, 0f, rotated ? -5f : 0f);
			Vector3 endScale = Vector3.one * (rotated ? 0.9f : 1f);
			Tween.LocalRotation(base.transform, endRotation, 0.075f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.LocalScale(base.transform, endScale, 0.075f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		public void IncrementEyes()
		{
			int index = Part3SaveData.Data.canvasBossEyeIndex + 1;
			Part3SaveData.Data.canvasBossEyeIndex = index;
			// Wraps by the closed-eye list's count: with 4 sprites, index 3 steps to 4 and becomes
			// 0; eyeOpenSprites needs at least as many entries.
			if (index >= this.eyeClosedSprites.Count)
			{
				Part3SaveData.Data.canvasBossEyeIndex = 0;
			}
			this.UpdateFace();
		}

		public void DecrementEyes()
		{
			int index = Part3SaveData.Data.canvasBossEyeIndex - 1;
			Part3SaveData.Data.canvasBossEyeIndex = index;
			// Stepping below 0 wraps to the last sprite, so with 4 sprites 0 turns into 3.
			if (index < 0)
			{
				Part3SaveData.Data.canvasBossEyeIndex = this.eyeClosedSprites.Count - 1;
			}
			this.UpdateFace();
		}

		public void IncrementMouth()
		{
			int index = Part3SaveData.Data.canvasBossMouthIndex + 1;
			Part3SaveData.Data.canvasBossMouthIndex = index;
			if (index >= this.mouthSprites.Count)
			{
				Part3SaveData.Data.canvasBossMouthIndex = 0;
			}
			this.UpdateFace();
		}

		public void DecrementMouth()
		{
			int index = Part3SaveData.Data.canvasBossMouthIndex - 1;
			Part3SaveData.Data.canvasBossMouthIndex = index;
			if (index < 0)
			{
				Part3SaveData.Data.canvasBossMouthIndex = this.mouthSprites.Count - 1;
			}
			this.UpdateFace();
		}

		private void UpdateFace()
		{
			// Both frame lists are rebuilt from scratch on each call, so the blink animation holds
			// only the current eyes.
			this.blinkAnim.frames.Clear();
			this.blinkAnim.blinkFrames.Clear();
			// A negative index means no eyes: the renderer and both frame lists get null.
			if (Part3SaveData.Data.canvasBossEyeIndex >= 0)
			{
				this.eyes.sprite = this.eyeOpenSprites[Part3SaveData.Data.canvasBossEyeIndex];
				this.blinkAnim.frames.Add(this.eyes.sprite);
				// Blink frames are the open sprite followed by the closed sprite at the same
				// index.
				this.blinkAnim.blinkFrames.Add(this.eyes.sprite);
				this.blinkAnim.blinkFrames.Add(this.eyeClosedSprites[Part3SaveData.Data.canvasBossEyeIndex]);
			}
			else
			{
				this.eyes.sprite = null;
				this.blinkAnim.frames.Add(null);
				this.blinkAnim.blinkFrames.Add(null);
			}
			if (Part3SaveData.Data.canvasBossMouthIndex >= 0)
			{
				this.mouth.sprite = this.mouthSprites[Part3SaveData.Data.canvasBossMouthIndex];
				return;
			}
			this.mouth.sprite = null;
		}

		[SerializeField]
		private SpriteRenderer eyes;

		[SerializeField]
		private AnimatingSprite blinkAnim;

		[SerializeField]
		private SpriteRenderer mouth;

		[Header("Sprites")]
		[SerializeField]
		private List<Sprite> eyeOpenSprites;

		[SerializeField]
		private List<Sprite> eyeClosedSprites;

		[SerializeField]
		private List<Sprite> mouthSprites;
	}
}
