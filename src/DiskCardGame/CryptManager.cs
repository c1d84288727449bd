/*
 * Crypt area manager that uses inspector-set zone light colors. It starts in exploration mode
 * until the GrimoraReachedTable story event is completed.
 */
using UnityEngine;

namespace DiskCardGame;

public class CryptManager : ExplorableAreaManager
{
	[Header("Crypt")]
	[SerializeField]
	private Color mainLightColor;

	[SerializeField]
	private Color cardLightColor;

	public override Color MapZoneMainLightColor => mainLightColor;

	public override Color MapZoneCardLightColor => cardLightColor;

	protected override bool StartInExplorationMode => !StoryEventsData.EventCompleted(StoryEvent.GrimoraReachedTable);
}
