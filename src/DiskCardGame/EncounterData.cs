/*
 * Holds the setup for one battle: the blueprint and difficulty, opponent type, AI id and totem, a
 * planned list of cards for each opponent turn, and optional start conditions.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame
{
	public class EncounterData
	{
		public EncounterBlueprintData Blueprint { get; set; }

        public int Difficulty { get; set; }

		public List<EncounterData.StartCondition> startConditions = new List<EncounterData.StartCondition>();

		public List<List<CardInfo>> opponentTurnPlan = new List<List<CardInfo>>();

        public Opponent.Type opponentType;

		public const string DEFAULT_AI_ID = "AI";

		public string aiId = EncounterData.DEFAULT_AI_ID;

		public TotemItemData opponentTotem;

		/// <summary>
		/// Each array has four entries, one per board slot. A null entry leaves that slot empty.
		/// </summary>
		public class StartCondition
		{
			public CardInfo[] cardsInPlayerSlots = new CardInfo[4];

			public CardInfo[] cardsInOpponentSlots = new CardInfo[4];

			public CardInfo[] cardsInOpponentQueue = new CardInfo[4];
		}
	}
}
