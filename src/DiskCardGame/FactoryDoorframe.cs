/*
 * Each managed update checks the door story event. Once that event is complete, it hides the door
 * and swaps the closed light for the open one. Nothing in this code switches them back.
 */
using UnityEngine;

namespace DiskCardGame;

public class FactoryDoorframe : ManagedBehaviour
{
	[SerializeField]
	private StoryEvent openDoorStoryEvent;

	[Header("References")]
	[SerializeField]
	private GameObject door;

	[SerializeField]
	private Light doorClosedLight;

	[SerializeField]
	private Light doorOpenLight;

	public override void ManagedUpdate()
	{
		if (StoryEventsData.EventCompleted(openDoorStoryEvent))
		{
			door.SetActive(value: false);
			doorClosedLight.gameObject.SetActive(value: false);
			doorOpenLight.gameObject.SetActive(value: true);
		}
	}
}
