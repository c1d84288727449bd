/*
 * Implements a stepped slider built from a row of increment sprites, whose value is how many are
 * filled, from minValue up to the sprite count. Plus and minus buttons step the value with
 * clamping and a shake at either limit, and clicking an increment jumps to that position. Every
 * change goes through ShowValue, which plays a blip and sets each sprite's animation direction,
 * and then valueChanged is invoked. Start reads the first and last sprites, so the list must hold
 * at least one.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class IncrementalSlider : ManagedBehaviour
	{
		public System.Action<int> valueChanged;

		public int Value
		{
			get
			{
				return value;
			}
		}

		private void Start()
		{
			plusButton.OnButtonDown += delegate(GenericUIButton b)
			{
				OnPlusPressed();
			};
			minusButton.OnButtonDown += delegate(GenericUIButton b)
			{
				OnMinusPressed();
			};
			// These rest positions are the centres for the shakes at each limit.
			firstIncrementPosition = incrementSprites[0].transform.localPosition;
			lastIncrementPosition = incrementSprites[incrementSprites.Count - 1].transform.localPosition;
			using (List<AnimatingSprite>.Enumerator enumerator = incrementSprites.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AnimatingSprite sprite = enumerator.Current;
					// Each delegate captures the sprite variable declared inside the loop body, so
					// a click reports the sprite that was clicked.
					sprite.GetComponent<GenericUIButton>().OnButtonDown += delegate(GenericUIButton b)
					{
						OnIncrementPressed(sprite);
					};
				}
			}
		}

		public void ShowValue(int value, bool immediate = false)
		{
			this.value = value;
			if (!immediate)
			{
				// Pitch rises 0.05 per step above minValue: with minValue 1 and value 4 it is
				// 0.95.
				AudioController.Instance.PlaySound2D("crushBlip2", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.8f + (float)(Value - minValue) * 0.05f), null, null, null, false);
			}
			for (int i = 0; i < incrementSprites.Count; i++)
			{
				// Sprites below the value play reversed and the rest play forward, and both are
				// re-enabled; value 3 reverses sprites 0 to 2.
				if (i < value)
				{
					incrementSprites[i].enabled = true;
					incrementSprites[i].Reversed = true;
				}
				else
				{
					incrementSprites[i].enabled = true;
					incrementSprites[i].Reversed = false;
				}
				if (immediate)
				{
					// Immediate updates jump each animation to its end so no transition is seen.
					incrementSprites[i].SkipToEnd();
				}
			}
		}

		public void SetSpriteOfIncrements(UnityEngine.Sprite sprite, bool onlyFaceUpIncrements)
		{
			for (int i = 0; i < incrementSprites.Count; i++)
			{
				// With onlyFaceUpIncrements set, only the first value sprites change, the same
				// ones ShowValue plays reversed.
				if (i < value || !onlyFaceUpIncrements)
				{
					incrementSprites[i].GetComponent<UnityEngine.SpriteRenderer>().sprite = sprite;
				}
			}
		}

		private void OnPlusPressed()
		{
			if (value == incrementSprites.Count)
			{
				Tween.Shake(incrementSprites[incrementSprites.Count - 1].transform, lastIncrementPosition, new Vector3(0.015f, 0f, 0f), 0.3f, 0f, Tween.LoopType.None, null, null, false);
			}
			// The clamp keeps the value at the sprite count at the top, but the blip and
			// valueChanged still fire.
			value = Mathf.Clamp(value + 1, minValue, incrementSprites.Count);
			ShowValue(value, false);
			ReportValueChanged();
		}

		private void OnMinusPressed()
		{
			if (value == minValue)
			{
				Tween.Shake(incrementSprites[0].transform, firstIncrementPosition, new Vector3(0.015f, 0f, 0f), 0.3f, 0f, Tween.LoopType.None, null, null, false);
			}
			value = Mathf.Clamp(value - 1, minValue, incrementSprites.Count);
			ShowValue(value, false);
			ReportValueChanged();
		}

		private void OnIncrementPressed(AnimatingSprite incrementSprite)
		{
			int clickedIndex = incrementSprites.IndexOf(incrementSprite);
			// Clicking the first increment while it is the only one above minValue drops to
			// minValue; otherwise the value becomes the clicked index plus one, so the third
			// sprite sets 3. This path does not apply the buttons' clamp.
			if (clickedIndex == 0 && value == minValue + 1)
			{
				value = minValue;
			}
			else
			{
				value = clickedIndex + 1;
			}
			ShowValue(value, false);
			ReportValueChanged();
		}

		private void ReportValueChanged()
		{
			if (valueChanged != null)
			{
				valueChanged(value);
			}
		}

		private int value = 0;

		[SerializeField]
		private List<AnimatingSprite> incrementSprites;

		[SerializeField]
		private GenericUIButton minusButton;

		[SerializeField]
		private GenericUIButton plusButton;

		[SerializeField]
		private int minValue;

		private Vector3 firstIncrementPosition;

		private Vector3 lastIncrementPosition;
	}
}
