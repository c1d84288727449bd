/*
 * Drives a sprite-swap blink loop: each frame a timer grows, closing the eyes once it passes
 * blinkRate and reopening them after BLINK_LENGTH, with a 25% chance of an immediate second blink.
 * Open and closed sprites, plus optional emission sprites, are assigned from outside before use.
 */
using System;
using UnityEngine;

namespace DiskCardGame;

public class CharacterEyes : ManagedBehaviour
{
	public Sprite EyesOpenSprite { private get; set; }

	public Sprite EyesClosedSprite { private get; set; }

	public Sprite EyesOpenEmissionSprite { private get; set; }

	public Sprite EyesClosedEmissionSprite { private get; set; }

	public override void ManagedUpdate()
	{
		this.blinkTimer += Time.deltaTime;
		if (this.blinking)
		{
			if (this.blinkTimer > BLINK_LENGTH)
			{
				this.SetBlinking(false);
				this.blinkTimer = 0f;
				// At most two blinks chain: after the second blink the flag is cleared instead of
				// rolling again.
				if (!this.doubleBlinked)
				{
					this.TryDoubleBlink();
				}
				else
				{
					this.doubleBlinked = false;
				}
				return;
			}
		}
		else if (this.blinkTimer > this.blinkRate)
		{
			this.SetBlinking(true);
			this.blinkTimer = 0f;
		}
	}

	public void SetEyesClosed(bool closed)
	{
		this.SetBlinking(closed);
		base.enabled = !closed;
	}

	private void SetBlinking(bool isBlinking)
	{
		this.blinking = isBlinking;
		base.GetComponent<SpriteRenderer>().sprite = (isBlinking ? this.EyesClosedSprite : this.EyesOpenSprite);
		if (this.emissionRenderer != null)
		{
			this.emissionRenderer.sprite = (isBlinking ? this.EyesClosedEmissionSprite : this.EyesOpenEmissionSprite);
		}
	}

	private void TryDoubleBlink()
	{
		if (UnityEngine.Random.value < DOUBLE_BLINK_CHANCE)
		{
			// Example: with blinkRate 3 the timer restarts at 2.75, so the next blink comes 0.25 s
			// after the eyes reopen.
			this.blinkTimer = this.blinkRate - 0.25f;
			this.doubleBlinked = true;
		}
	}

	[SerializeField]
	private float blinkRate;

	[SerializeField]
	private SpriteRenderer emissionRenderer;

	private float blinkTimer;

	private bool blinking;

	private bool doubleBlinked;

	private const float DOUBLE_BLINK_CHANCE = 0.25f;

	private const float BLINK_LENGTH = 0.25f;
}
