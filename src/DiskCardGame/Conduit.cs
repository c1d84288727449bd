/*
 * Base for conduit abilities. When a conduit card resolves, it makes sure a ConduitCircuitManager
 * component exists on the board manager's object.
 */
using System.Collections;

namespace DiskCardGame;

public abstract class Conduit : AbilityBehaviour
{
	public override bool RespondsToResolveOnBoard()
	{
		return Singleton<ConduitCircuitManager>.Instance == null;
	}

	public override IEnumerator OnResolveOnBoard()
	{
		TryCreateConduitManager();
		yield break;
	}

	protected void TryCreateConduitManager()
	{
		// Prevents a second manager component from being added.
		if (Singleton<ConduitCircuitManager>.Instance == null)
		{
			Singleton<BoardManager>.Instance.gameObject.AddComponent<ConduitCircuitManager>();
		}
	}
}
