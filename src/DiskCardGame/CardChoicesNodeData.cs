using System.Collections.Generic;

namespace DiskCardGame
{
	/// <summary>
	/// A node where the player takes one of several cards. overrideChoices, when set, replaces the
	/// generated choices; gemifyChoices adds the gemify mod to every offered card.
	/// </summary>
	public class CardChoicesNodeData : SpecialNodeData
	{
		public CardChoicesType choicesType;

		public bool gemifyChoices;

		public List<CardChoice> overrideChoices;

		/// <summary>
		/// One prefab per choice type, for example MapNode_CardChoiceCost.
		/// </summary>
		public override string PrefabPath
		{
			get
			{
				return "Prefabs/Map/MapNodesPart1/MapNode_CardChoice" + this.choicesType.ToString();
			}
		}
	}
}
