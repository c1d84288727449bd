/*
 * Swaps the SpriteRenderer on this GameObject between two assigned mouth sprites, and tracks which
 * one is shown in a private flag.
 */
using UnityEngine;

public class CharacterMouth : ManagedBehaviour
{
	public Sprite MouthOpenSprite { private get; set; }

	public Sprite MouthClosedSprite { private get; set; }

	/// <summary>
	/// The flag starts false, so the first toggle always opens the mouth, whatever sprite is shown
	/// at first.
	/// </summary>
	public void ToggleMouthOpen()
	{
		if (this.mouthIsOpen)
		{
			this.CloseMouth();
			return;
		}
		this.OpenMouth();
	}

	public void OpenMouth()
	{
		base.GetComponent<SpriteRenderer>().sprite = this.MouthOpenSprite;
		this.mouthIsOpen = true;
	}

	public void CloseMouth()
	{
		base.GetComponent<SpriteRenderer>().sprite = this.MouthClosedSprite;
		this.mouthIsOpen = false;
	}

	private bool mouthIsOpen;
}
