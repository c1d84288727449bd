/*
 * Builds the third act's side deck of ten vessel cards. Each card gets one mod per side deck
 * ability stored in the save data. GetAnyVessel builds a whole deck and picks one card at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part3CardDrawPiles : CardDrawPiles3D
{
	protected override List<CardInfo> SideDeckData => CreateVesselDeck();

	public static CardInfo GetAnyVessel()
	{
		List<CardInfo> list = CreateVesselDeck();
		// The integer Range excludes its upper bound, so any index from 0 to the last card can be
		// picked.
		return list[Random.Range(0, list.Count)];
	}

	protected override IEnumerator PlayExhaustedDialogue()
	{
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03CardsExhausted");
	}

	private static List<CardInfo> CreateVesselDeck()
	{
		List<CardInfo> list = new List<CardInfo>();
		for (int i = 0; i < 10; i++)
		{
			string name = "EmptyVessel";
			// Once the gems module is fetched, the saved distribution splits the ten cards. With
			// counts 3 and 4, cards 0–2 are green, 3–6 orange and 7–9 blue. Blue takes the rest,
			// so a third count is never read.
			if (StoryEventsData.EventCompleted(StoryEvent.GemsModuleFetched))
			{
				if (i < Part3SaveData.Data.deckGemsDistribution[0])
				{
					name = "EmptyVessel_GreenGem";
				}
				else if (i < Part3SaveData.Data.deckGemsDistribution[0] + Part3SaveData.Data.deckGemsDistribution[1])
				{
					name = "EmptyVessel_OrangeGem";
				}
				else
				{
					name = "EmptyVessel_BlueGem";
				}
			}
			CardInfo cardInfo = CardLoader.GetCardByName(name);
			AddModsToVessel(cardInfo);
			list.Add(cardInfo);
		}
		return list;
	}

	private static void AddModsToVessel(CardInfo info)
	{
		if (info != null)
		{
			foreach (Ability sideDeckAbility in Part3SaveData.Data.sideDeckAbilities)
			{
				CardModificationInfo cardModificationInfo = new CardModificationInfo(sideDeckAbility);
				// Each card gets a new mod for every ability, flagged as a side deck mod.
				cardModificationInfo.sideDeckMod = true;
				info.Mods.Add(cardModificationInfo);
			}
		}
	}
}
