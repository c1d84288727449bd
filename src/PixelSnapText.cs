/*
 * During OnGUI, shifts a UI text's local position to cancel whatever part of its parent's world
 * position lies below a hundredth of a unit. The base class's TryAdjustPositionsForHierarchy calls
 * this SnapToPixelGrid override, which first records the local position.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PixelSnapText : PixelSnapElement
{
	// Constants
	private const int PPU = 100;

	// Methods
	private void OnGUI()
	{
		this.TryAdjustPositionsForHierarchy();
	}

	protected override void SnapToPixelGrid()
	{
		if (base.transform.parent != null)
		{
			this.shouldRestorePosition = true;
			this.cachedLocalPos = base.transform.localPosition;
			Vector3 offset = Vector3.zero;
			// This is the parent's x rounded to 0.01 minus its actual x; for example, 1.234 gives
			// 1.23 - 1.234 = -0.004.
			offset.x = Mathf.Round(base.transform.parent.position.x * 100f) / 100f - base.transform.parent.position.x;
			offset.y = Mathf.Round(base.transform.parent.position.y * 100f) / 100f - base.transform.parent.position.y;
			offset.z = base.transform.localPosition.z;
			// Dividing by 0.01 scales the world offset by 100, so -0.004 becomes a local x of
			// -0.4.
			offset.x /= 0.01f;
			offset.y /= 0.01f;
			base.transform.localPosition = offset;
		}
	}
}
