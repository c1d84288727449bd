/*
 * Implements a two-sided card toggle: a press flips the stored value at once, plays a flip
 * animation and sound, and reports the new value through valueChanged, while the visible side
 * changes only when the animation calls OnFlippedKeyframe.
 */
using System;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class LargeToggle : ManagedBehaviour
	{
		public System.Action<bool> valueChanged;

		public bool Value
		{
			get
			{
				return value;
			}
		}

		private void Start()
		{
			toggleButton.OnButtonDown += delegate(GenericUIButton b)
			{
				OnTogglePressed();
			};
			// A title that wraps onto more than one line moves the whole toggle up by
			// titleOverflowPositionYAdjust.
			if (titleText.GetNumRenderedLines() > 1)
			{
				base.transform.localPosition += Vector3.up * titleOverflowPositionYAdjust;
			}
		}

		/// <summary>
		/// Sets both sides and the value without invoking valueChanged.
		/// </summary>
		public void ShowToggled(bool on)
		{
			onCardSide.SetActive(on);
			offCardSide.SetActive(!on);
			value = on;
		}

		private void OnTogglePressed()
		{
			flipAnim.Play("flip", 0, 0f);
			MenuController.PlayMenuCrunchSound(true);
			value = !Value;
			if (valueChanged != null)
			{
				valueChanged(Value);
			}
		}

		private void OnFlippedKeyframe()
		{
			ShowToggled(value);
		}

		private bool value = true;

		[SerializeField]
		private GenericUIButton toggleButton;

		[SerializeField]
		private Animator flipAnim;

		[SerializeField]
		private GameObject onCardSide;

		[SerializeField]
		private GameObject offCardSide;

		[SerializeField]
		private PixelText titleText;

		[SerializeField]
		private float titleOverflowPositionYAdjust;
	}
}
