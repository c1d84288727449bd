/*
 * Hides the drone at start if the gems were already fetched. Otherwise, when the shelf item is
 * taken, it disables the shelf, floats the drone 10 units up over 3 s, then deactivates it.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class FactoryGemsDrone : ManagedBehaviour
{
	[SerializeField]
	private ShelfInteractable shelf;

	private void Start()
	{
		if (StoryEventsData.EventCompleted(StoryEvent.GemsModuleFetched))
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			shelf.HoldableTaken += OnGemsTaken;
		}
	}

	private void OnGemsTaken()
	{
		shelf.SetEnabled(enabled: false);
		Tween.Position(base.transform, base.transform.position + Vector3.up * 10f, 3f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate
		{
			base.gameObject.SetActive(value: false);
		});
	}
}
