/*
 * Mirrors the Morse code signal on a GameObject, firing the turn-on audio event only when the
 * object goes from inactive to active.
 */
using UnityEngine;

namespace DiskCardGame;

public class MorseCodeFlickerLight : MorseCodeTimedBehaviour
{
	[SerializeField]
	private GameObject flickerObject;

	[SerializeField]
	private AudioKeyframeEvents audioEvents;

	[SerializeField]
	private string turnOnKeyframeEvent;

	protected override void OnMessageAdvanced(bool on)
	{
		if (on && !this.flickerObject.activeSelf)
		{
			this.audioEvents.FireKeyframeEvent(this.turnOnKeyframeEvent);
		}
		this.flickerObject.SetActive(on);
	}
}
