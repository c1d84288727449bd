/*
 * Turns the left or right active sprite of a pixel conduit icon on or off.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelConduitIcon : ConduitIcon
{
	[SerializeField]
	private SpriteRenderer leftActive;

	[SerializeField]
	private SpriteRenderer rightActive;

	protected override void ShowActive(bool left, bool on)
	{
		(left ? leftActive : rightActive).enabled = on;
	}
}
