/*
 * Receives animation keyframe events and thumps the table through the visual effects manager,
 * lightly at 0.1 or heavily at 0.2. Nothing happens when no manager exists.
 */
namespace DiskCardGame
{
	public class TableAnimationKeyframeEvents : ManagedBehaviour
	{
		public void ThumpTableLight()
		{
			if (Singleton<TableVisualEffectsManager>.Instance != null)
			{
				Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.1f);
			}
		}

		public void ThumpTableHeavy()
		{
			if (Singleton<TableVisualEffectsManager>.Instance != null)
			{
				Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.2f);
			}
		}
	}
}
