/*
 * Defines a serializable card choice that looks up its card lazily, and the base type for choice
 * generators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	[Serializable]
	public class CardChoice
	{
		/// <summary>
		/// On a read with no stored info but a non-empty cardId, looks the card up by name and
		/// caches it; otherwise returns the stored info, which may be null. Setting it skips the
		/// lookup.
		/// </summary>
		public CardInfo CardInfo
		{
			get
			{
				if (this.info == null && !string.IsNullOrEmpty(this.cardId))
				{
					this.info = CardLoader.GetCardByName(this.cardId);
				}
				return this.info;
			}
			set
			{
				this.info = value;
			}
		}

		public Tribe tribe;

		public ResourceType resourceType;

		public int resourceAmount;

		public bool isDeathcardChoice;

		[SerializeField]
		private string cardId;

		private CardInfo info;
	}

	public abstract class CardChoiceGenerator : ManagedBehaviour
	{
		/// <summary>
		/// Passes null data, so overrides must accept a null CardChoicesNodeData.
		/// </summary>
		public List<CardChoice> GenerateChoices(int randomSeed)
		{
			return this.GenerateChoices(null, randomSeed);
		}

		public abstract List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed);
	}
}
