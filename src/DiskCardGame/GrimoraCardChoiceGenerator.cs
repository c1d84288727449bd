/*
 * Offers the same three named cards on every call, shuffled with CustomList.Randomize and copied
 * into a new list; each choice sets only its CardInfo, so the other CardChoice fields keep their
 * defaults.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class GrimoraCardChoiceGenerator : CardChoiceGenerator
	{
		public override List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed)
		{
			List<CardChoice> list = new List<CardChoice>();
			CardChoice cardChoice = new CardChoice();
			cardChoice.CardInfo = CardLoader.GetCardByName("Revenant");
			list.Add(cardChoice);
			CardChoice cardChoice2 = new CardChoice();
			cardChoice2.CardInfo = CardLoader.GetCardByName("Bonehound");
			list.Add(cardChoice2);
			CardChoice cardChoice3 = new CardChoice();
			cardChoice3.CardInfo = CardLoader.GetCardByName("Banshee");
			list.Add(cardChoice3);
			return new List<CardChoice>(CustomList.Randomize<CardChoice>(list));
		}
	}
}
