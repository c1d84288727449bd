/*
 * Shelf slot for crypt epitaph pieces. The first two pieces placed are glitched out and
 * OnHoldableTaken is called. The third piece instead sinks the tombstone 11 units over 6 seconds,
 * shakes it on a loop and starts the Grimora reveal.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class CryptEpitaphSlotInteractable : ShelfInteractable
{
	[SerializeField]
	private Transform tombstoneParent;

	[SerializeField]
	private Transform tombstoneAnim;

	private int numPiecesDestroyed;

	protected override void OnCursorSelectStart()
	{
		base.OnCursorSelectStart();
		// Only continues when the slot holds something after the base handling.
		if (!(CurrentHoldable != null))
		{
			return;
		}
		CurrentHoldable.SetEnabled(enabled: false);
		CurrentHoldable.transform.localPosition = (CurrentHoldable.transform.localEulerAngles = Vector3.zero);
		// The counter is 0 or 1 here for the first two placements, so the third placement reaches
		// the sinking branch.
		if (numPiecesDestroyed < 2)
		{
			numPiecesDestroyed++;
			GlitchOutAssetEffect.GlitchModel(CurrentHoldable.transform);
			OnHoldableTaken();
			return;
		}
		AudioController.Instance.PlaySound3D("giant_stones_falling", MixerGroup.ExplorationSFX, base.transform.position);
		Tween.Position(tombstoneParent, tombstoneParent.position + Vector3.down * 11f, 6f, 0f, Tween.EaseIn);
		Tween.Shake(tombstoneAnim, tombstoneAnim.localPosition, new Vector3(0.05f, 0.05f, 0.05f), 0.1f, 0f, Tween.LoopType.Loop);
		StartCoroutine(((GrimoraGameFlowManager)GameFlowManager.Instance).RevealGrimoraSequence());
	}
}
