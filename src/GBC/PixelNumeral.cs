/*
 * Draws an integer with one sprite renderer per digit, most significant first, with an optional
 * colour overlay for each digit and a minus sign for negative values.
 */
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
	public class PixelNumeral : ManagedBehaviour
	{
		/// <summary>
		/// Values above 999 show as 999, and 0 shows a single zero. Otherwise ToDigitArray returns
		/// the digits most significant first, e.g. 123 gives 1, 2, 3. Negative values give negative
		/// digits, so Abs is taken: -45 shows 4 and 5 with the minus sign. Only as many digits as
		/// there are renderers are drawn, and the rest are hidden. The first digit uses its own
		/// sprite set, and every sprite array is indexed by the digit, so each needs ten entries.
		/// </summary>
		public void DisplayValue(int value)
		{
			int[] digits;
			if (value > 999)
			{
				digits = new int[] { 9, 9, 9 };
			}
			else if (value == 0)
			{
				digits = new int[1];
			}
			else
			{
				digits = this.ToDigitArray(value);
			}
			for (int i = 0; i < this.digitRenderers.Length; i++)
			{
				if (i < digits.Length)
				{
					this.digitRenderers[i].enabled = true;
					int digit = Mathf.Abs(digits[i]);
					this.digitRenderers[i].sprite = ((i == 0) ? this.firstDigitSprites[digit] : this.nthDigitSprites[digit]);
					if (this.colorOverlayRenderers != null && i < this.colorOverlayRenderers.Length)
					{
						this.colorOverlayRenderers[i].sprite = this.colorOverlaySprites[digit];
						this.colorOverlayRenderers[i].enabled = true;
					}
				}
				else
				{
					this.digitRenderers[i].enabled = false;
					if (this.colorOverlayRenderers != null && i < this.colorOverlayRenderers.Length)
					{
						this.colorOverlayRenderers[i].enabled = false;
					}
				}
			}
			if (this.negativeRenderer != null)
			{
				this.negativeRenderer.enabled = (value < 0);
				if (this.colorOverlayNegativeRenderer != null)
				{
					this.colorOverlayNegativeRenderer.enabled = this.negativeRenderer.enabled;
				}
			}
		}

		/// <summary>
		/// Only the overlay renderers are tinted; the digit sprites keep their own colour.
		/// </summary>
		public void SetColor(Color c)
		{
			if (this.colorOverlayRenderers != null)
			{
				for (int i = 0; i < this.colorOverlayRenderers.Length; i++)
				{
					this.colorOverlayRenderers[i].color = c;
				}
			}
			if (this.colorOverlayNegativeRenderer != null)
			{
				this.colorOverlayNegativeRenderer.color = c;
			}
		}

		private int[] ToDigitArray(int value)
		{
			Stack<int> stack = new Stack<int>();
			while (value != 0)
			{
				stack.Push(value % 10);
				value /= 10;
			}
			return stack.ToArray();
		}

		[SerializeField]
		private Sprite[] firstDigitSprites;

		[SerializeField]
		private Sprite[] nthDigitSprites;

		[SerializeField]
		private Sprite[] colorOverlaySprites;

		[SerializeField]
		private SpriteRenderer[] digitRenderers;

		[SerializeField]
		private SpriteRenderer[] colorOverlayRenderers;

		[SerializeField]
		private SpriteRenderer negativeRenderer;

		[SerializeField]
		private SpriteRenderer colorOverlayNegativeRenderer;
	}
}
