/*
 * Supplies the main deck from Grimora save data and a side deck of ten Skeleton cards, which is
 * built fresh on each read.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class GrimoraCardDrawPiles : CardDrawPiles3D
	{
		protected override List<CardInfo> DeckData => GrimoraSaveData.Data.deck.Cards;

		protected override List<CardInfo> SideDeckData
		{
			get
			{
				List<CardInfo> list = new List<CardInfo>();
				for (int i = 0; i < 10; i++)
				{
					list.Add(CardLoader.GetCardByName("Skeleton"));
				}
				return list;
			}
		}
	}
}
