/*
 * Holds save state for one mode, stored as the save file's grimoraData: a grid position, a list of
 * removed piece ids and a deck. Initialize resets these to position (1, 6), an empty removed list
 * and a five-card deck of three Gravedigger and two FrankNStein cards.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class GrimoraSaveData
	{
		public static GrimoraSaveData Data
		{
			get
			{
				return SaveManager.SaveFile.grimoraData;
			}
		}

		public void Initialize()
		{
			this.gridX = 1;
			this.gridY = 6;
			this.removedPieces = new List<int>();
			this.deck = new DeckInfo();
			this.deck.Cards.Clear();
			this.deck.AddCard(CardLoader.GetCardByName("Gravedigger"));
			this.deck.AddCard(CardLoader.GetCardByName("Gravedigger"));
			this.deck.AddCard(CardLoader.GetCardByName("Gravedigger"));
			this.deck.AddCard(CardLoader.GetCardByName("FrankNStein"));
			this.deck.AddCard(CardLoader.GetCardByName("FrankNStein"));
		}

		public int gridX;

		public int gridY;

		public List<int> removedPieces;

		public DeckInfo deck;
	}
}
