/*
 * Shows a modification on the face: the mod's first ability, if there is one, becomes the face's
 * ability icon, and the card is drawn with the mod's changes blinking.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class P03AddModFace : P03AbilityFace
	{
		public void DisplayCardWithMod(CardInfo info, CardModificationInfo mod)
		{
			if (mod.abilities.Count > 0)
			{
				base.SetAbility(mod.abilities[0]);
			}
			this.cardDisplayer.DisplayCard(info, mod, true);
		}

		[SerializeField]
		private P03FaceCardDisplayer cardDisplayer;

		private List<CardModificationInfo> mods = new List<CardModificationInfo>
		{
			new CardModificationInfo()
		};
	}
}
