/*
 * Implements a left/right selector that shows one string from an assigned list at a time and
 * reports the chosen index. The left and right buttons step the index, wrapping around when
 * cycleValue is set or else clamping at the ends with a shake of the text frame. Each step goes
 * through ShowValue, which plays a blip and updates the text, and then valueChanged is invoked.
 * AssignTextItems must run before any press, because the step logic reads items.Count.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class IncrementalField : ManagedBehaviour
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
			leftButton.OnButtonDown += delegate(GenericUIButton b)
			{
				OnLeftPressed();
			};
			rightButton.OnButtonDown += delegate(GenericUIButton b)
			{
				OnRightPressed();
			};
			// The resting position is recorded so ShakeFrame always shakes around it rather than
			// around a mid-shake offset.
			defaultFramePos = textFrame.transform.localPosition;
		}

		public void AssignTextItems(List<string> items)
		{
			this.items = items;
			// New items reset the selection to index 0 without a sound and without invoking
			// valueChanged.
			ShowValue(0, true);
		}

		public void ShowValue(int value, bool immediate = false)
		{
			this.value = value;
			if (!immediate)
			{
				// Cycling fields get a random pitch from 0.8 to 1.0; clamped ones rise 0.05 per
				// index, so index 3 plays at 0.95.
				float pitch = 0.8f + (cycleValue ? (UnityEngine.Random.value * 0.2f) : ((float)Value * 0.05f));
				AudioController.Instance.PlaySound2D("crushBlip2", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(pitch), null, null, null, false);
			}
			UpdateShownItem();
		}

		private void UpdateShownItem()
		{
			// An index past the list leaves the previous text showing.
			if (items.Count > 0 && items.Count > value)
			{
				text.SetText(items[value], false);
			}
		}

		private void OnLeftPressed()
		{
			if (cycleValue)
			{
				value--;
				if (value < 0)
				{
					// Wraps from the first item to the last: with 4 items, index -1 becomes 3.
					value = items.Count - 1;
				}
				ShowValue(value, false);
			}
			else
			{
				if (value == 0)
				{
					ShakeFrame();
				}
				// At index 0 the shake plays and the clamp keeps the index at 0, yet the blip and
				// valueChanged still fire.
				ShowValue(Mathf.Clamp(value - 1, 0, items.Count - 1), false);
			}
			ReportValueChanged();
		}

		private void OnRightPressed()
		{
			if (cycleValue)
			{
				value++;
				if (value > items.Count - 1)
				{
					value = 0;
				}
				ShowValue(value, false);
			}
			else
			{
				if (value == items.Count - 1)
				{
					ShakeFrame();
				}
				ShowValue(Mathf.Clamp(value + 1, 0, items.Count - 1), false);
			}
			ReportValueChanged();
		}

		private void ShakeFrame()
		{
			Tween.Shake(textFrame, defaultFramePos, new Vector3(0.015f, 0f, 0f), 0.3f, 0f, Tween.LoopType.None, null, null, false);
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
		private bool cycleValue;

		[SerializeField]
		private GenericUIButton leftButton;

		[SerializeField]
		private GenericUIButton rightButton;

		[SerializeField]
		private Transform textFrame;

		[SerializeField]
		private PixelText text;

		private List<string> items;

		private Vector3 defaultFramePos;
	}
}
