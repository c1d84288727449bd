using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part3CardChoiceGenerator : CardChoiceGenerator {
    public override List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed) {
        List<CardChoice> list = new List<CardChoice>();
        // At most two choices come from the current world's own list, drawn without repeats, and
        // the rest from random Tech cards.
        if (Singleton<HoloMapAreaManager>.Instance != null) {
            List<CardInfo> list2 = new List<CardInfo>(Singleton<HoloMapAreaManager>.Instance.CurrentWorld.worldSpecificCardChoices);
            while (list2 != null && list2.Count > 0 && list.Count < 2) {
                CardInfo worldCard = list2[SeededRandom.Range(0, list2.Count, randomSeed++)];
                list2.Remove(worldCard);
                CardChoice item = new CardChoice {
                    CardInfo = worldCard.Clone() as CardInfo
                };
                list.Add(item);
            }
        }

        while (list.Count < 3) {
            CardInfo card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Tech);
            while (list.Exists(x => x.CardInfo.name == card.name)) {
                card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Tech);
            }

            CardChoice item2 = new CardChoice {
                CardInfo = card
            };
            list.Add(item2);
        }

        // Gemify is added as a mod on every offered card, including the world cards.
        if (data.gemifyChoices) {
            foreach (CardChoice item4 in list) {
                CardModificationInfo item3 = new CardModificationInfo {
                    gemify = true
                };
                item4.CardInfo.Mods.Add(item3);
            }
        }

        return new List<CardChoice>(list.Randomize());
    }
}
