/*
 * Offers three rare Nature cards, each drawn with its own seed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part1RareChoiceGenerator : CardChoiceGenerator {
    private int NUM_CHOICES = 3;

    public override List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed) {
        List<CardChoice> list = new List<CardChoice>();
        for (int i = 0; i < NUM_CHOICES; i++) {
            CardInfo card = CardLoader.GetRandomUnlockedRareCard(randomSeed++);
            // Duplicates by name are re-rolled only when at least three rare Nature cards are
            // unlocked; with fewer, the same card may be offered more than once.
            if (CardLoader.GetUnlockedCards(CardMetaCategory.Rare, CardTemple.Nature).Count >= NUM_CHOICES) {
                while (list.Exists(x => x.CardInfo.name == card.name)) {
                    card = CardLoader.GetRandomUnlockedRareCard(randomSeed++);
                }
            }

            CardChoice item = new CardChoice {
                CardInfo = card
            };
            list.Add(item);
        }

        return list;
    }
}
