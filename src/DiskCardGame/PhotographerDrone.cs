/*
 * Moves the Photographer's drone between serialized active and background poses using 0.2-second
 * eased tweens. It starts parked 5 units above the background position and flies back up there
 * before being destroyed.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class PhotographerDrone : ManagedBehaviour
{
	[SerializeField]
	private Vector3 activePosition;

	[SerializeField]
	private Vector3 activeEulers;

	[SerializeField]
	private Vector3 backgroundPosition;

	[SerializeField]
	private Vector3 backgroundEulers;

	private Vector3 OffscreenPosition => backgroundPosition + Vector3.up * 5f;

	private void Awake()
	{
		base.transform.position = OffscreenPosition;
	}

	public void FlyOff()
	{
		Tween.Position(base.transform, OffscreenPosition, 0.2f, 0f, Tween.EaseInOut);
		// The destroy is delayed to match the 0.2 s tween, so the flight is seen first.
		Object.Destroy(base.gameObject, 0.2f);
	}

	public void SetVisible(bool visible)
	{
		base.gameObject.SetActive(visible);
	}

	public void MoveToBackgroundPosition()
	{
		Tween.Position(base.transform, backgroundPosition, 0.2f, 0f, Tween.EaseInOut);
		Tween.Rotation(base.transform, backgroundEulers, 0.2f, 0f, Tween.EaseInOut);
	}

	public void MoveToActivePosition()
	{
		Tween.Position(base.transform, activePosition, 0.2f, 0f, Tween.EaseInOut);
		Tween.Rotation(base.transform, activeEulers, 0.2f, 0f, Tween.EaseInOut);
	}
}
