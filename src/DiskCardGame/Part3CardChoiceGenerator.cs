/*
 * Builds three Tech choices. Up to two come without repeats from the current world's own card list
 * when a HoloMapAreaManager exists, and the rest are random Tech cards unique by name. All are
 * optionally gemified and then shuffled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part3CardChoiceGenerator : CardChoiceGenerator {
    public override List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed) {
        List<CardChoice> choices = new List<CardChoice>();
        if (Singleton<HoloMapAreaManager>.Instance != null) {
            List<CardInfo> worldCards = new List<CardInfo>(Singleton<HoloMapAreaManager>.Instance.CurrentWorld.worldSpecificCardChoices);
            // Stops at two world cards or when the list runs out; without a HoloMapAreaManager,
            // all three slots come from the general Tech pool.
            while (worldCards != null && worldCards.Count > 0 && choices.Count < 2) {
                CardInfo worldCard = worldCards[SeededRandom.Range(0, worldCards.Count, randomSeed++)];
                worldCards.Remove(worldCard);
                CardChoice worldChoice = new CardChoice {
                    CardInfo = worldCard.Clone() as CardInfo
                };
                choices.Add(worldChoice);
            }
        }

        while (choices.Count < 3) {
            CardInfo card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Tech);
            while (choices.Exists(x => x.CardInfo.name == card.name)) {
                card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Tech);
            }

            CardChoice techChoice = new CardChoice {
                CardInfo = card
            };
            choices.Add(techChoice);
        }

        // Each choice gets its own new gemify mod when the node asks for it.
        if (data.gemifyChoices) {
            foreach (CardChoice choice in choices) {
                CardModificationInfo gemifyMod = new CardModificationInfo {
                    gemify = true
                };
                choice.CardInfo.Mods.Add(gemifyMod);
            }
        }

        return new List<CardChoice>(choices.Randomize());
    }
}
