/*
 * Keeps a serialized list of card ids next to a lazily built list of CardInfo objects. The first
 * access to Cards loads each id through CardLoader. Adding and removing update both lists so they
 * stay in step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class CardCollectionInfo
	{
		[SerializeField]
		protected List<string> cardIds = new List<string>();

		public List<CardInfo> Cards
		{
			get
			{
				if (CardInfos == null)
				{
					LoadCards();
				}
				return CardInfos;
			}
		}

		protected List<CardInfo> CardInfos { get; private set; }

		public virtual CardInfo AddCard(CardInfo card)
		{
			// The collection stores a clone and returns it, so callers get the collection's own
			// copy; the id comes from the original's name.
			CardInfo cardInfo = card.Clone() as CardInfo;
			Cards.Add(cardInfo);
			cardIds.Add(card.name);
			return cardInfo;
		}

		public void RemoveCard(CardInfo card)
		{
			if (Cards.Contains(card))
			{
				Cards.Remove(card);
				// List.Remove drops only the first id with this name, so duplicate cards keep
				// their other entries.
				cardIds.Remove(card.name);
				OnCardRemoved(card);
			}
		}

		public void RemoveCardByName(string name)
		{
			// Only the first card with a matching name is removed.
			CardInfo cardInfo = Cards.Find((CardInfo x) => x.name == name);
			if (cardInfo != null)
			{
				RemoveCard(cardInfo);
			}
		}

		protected virtual void OnCardRemoved(CardInfo card)
		{
		}

		protected virtual void LoadCards()
		{
			CardInfos = new List<CardInfo>();
			foreach (string cardId in cardIds)
			{
				CardInfos.Add(CardLoader.GetCardByName(cardId));
			}
		}
	}
}
