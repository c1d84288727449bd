/*
 * Draws a vertical scroll bar whose handle stands for a 0–1 scroll value, with 0 at the top bound
 * and 1 at the bottom. Selecting the handle sets grabbingBar. Each ManagedUpdate then turns the
 * cursor's height into a clamped value, reports it through MovedToScrollWhileGrabbing and moves
 * the handle, until Select is released.
 */
using System;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelScrollBar : ManagedBehaviour
{
	public Action<float> MovedToScrollWhileGrabbing;

	[SerializeField]
	private GenericMainInputInteractable handle;

	[SerializeField]
	private Transform barBottom;

	[SerializeField]
	private Transform barTop;

	[SerializeField]
	private Transform mainBar;

	[SerializeField]
	private GameObject barParent;

	private float originalBarBottomPos;

	private float originalMainBarScale;

	private bool grabbingBar;

	public override bool UpdateWhenPaused => true;

	public bool Shown => barParent.gameObject.activeSelf;

	/// <summary>
	/// The bounds are inset slightly from the end caps, so the handle stays between them.
	/// </summary>
	private float TopBound => barTop.transform.localPosition.y - 0.1f;

	private float BottomBound => barBottom.transform.localPosition.y + 0.09f;

	private void Start()
	{
		handle.CursorSelectStarted += delegate
		{
			grabbingBar = true;
		};
	}

	public void SetShown(bool shown)
	{
		handle.gameObject.SetActive(shown);
		barParent.SetActive(shown);
	}

	public void OffsetBottomBound(float amount)
	{
		InitializeOriginalBarParams();
		// Offsets are applied to the positions first recorded, so repeated calls replace each
		// other rather than add up. The main bar's scale shrinks by 4 for each unit the bottom
		// moves.
		barBottom.transform.localPosition = new Vector2(barBottom.transform.localPosition.x, originalBarBottomPos + amount);
		mainBar.transform.localScale = new Vector2(mainBar.transform.localScale.x, originalMainBarScale - amount * 4f);
	}

	public void MoveHandleToNormalizedScroll(float scroll)
	{
		// Scroll 0 puts the handle on TopBound and 1 on BottomBound. For example, 0.25 places it a
		// quarter of the way down.
		float y = BottomBound + (TopBound - BottomBound) * (1f - scroll);
		handle.transform.localPosition = new Vector2(handle.transform.localPosition.x, y);
	}

	public override void ManagedUpdate()
	{
		if (grabbingBar)
		{
			Vector2 cursorLocalPos = barParent.transform.InverseTransformPoint(Singleton<InteractionCursor>.Instance.transform.position);
			// This inverts MoveHandleToNormalizedScroll. A cursor on TopBound gives 0, and one on
			// BottomBound gives 1.
			float scroll = (TopBound - cursorLocalPos.y) / (TopBound - BottomBound);
			scroll = Mathf.Clamp(scroll, 0f, 1f);
			this.MovedToScrollWhileGrabbing?.Invoke(scroll);
			MoveHandleToNormalizedScroll(scroll);
			if (InputButtons.GetButtonUp(Button.Select))
			{
				grabbingBar = false;
			}
		}
	}

	private void InitializeOriginalBarParams()
	{
		// A main bar scale of 0 means not yet recorded, so the originals are captured on the first
		// call only.
		if (originalMainBarScale == 0f)
		{
			originalBarBottomPos = barBottom.transform.localPosition.y;
			originalMainBarScale = mainBar.transform.localScale.y;
		}
	}
}
