/*
 * Starts the special node sequence for its inspector-set data as soon as the object starts.
 */
using Sirenix.OdinInspector;

namespace DiskCardGame
{
	public class DebugSpecialNode : SerializedMonoBehaviour
	{
		private void Start()
		{
			Singleton<SpecialNodeHandler>.Instance.StartSpecialNodeSequence(this.debugNodeData);
		}

		public SpecialNodeData debugNodeData;
	}
}
