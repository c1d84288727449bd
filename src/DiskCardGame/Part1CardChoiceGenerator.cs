using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part1CardChoiceGenerator : CardChoiceGenerator {
    private const float MIN_DEATHCARD_PROBABILITY = 0.1f;

    private const float MAX_DEATHCARD_PROBABILITY = 0.26f;

    private const float DEATHCARD_PROBABILITY_INCREMENT = 0.02f;

    private const float RECENT_DEATHCARD_PROBABILITY = 0.5f;

    /// <summary>
    /// Unknown choice types fall back to direct choices.
    /// </summary>
    public override List<CardChoice> GenerateChoices(CardChoicesNodeData data, int randomSeed) {
        switch (data.choicesType) {
            case CardChoicesType.Cost:
                return this.GenerateCostChoices(randomSeed);
            case CardChoicesType.Tribe:
                return this.GenerateTribeChoices(randomSeed);
            case CardChoicesType.Deathcard:
                return this.GenerateDeathcardChoices(randomSeed);
            default:
                return this.GenerateDirectChoices(randomSeed);
        }
    }

    public CardInfo RollRandomDeathCardOfCost(bool isBloodCost, int cost, int randomSeed) {
        List<CardModificationInfo> choosableDeathcardMods = SaveManager.SaveFile.GetChoosableDeathcardMods();
        // The roll uses the pre-increment seed, and the pick below uses the next one, so the two
        // draws differ.
        if (SeededRandom.Value(randomSeed++) < GetDeathCardProbability(choosableDeathcardMods.Count)) {
            // Blood mods must match the cost exactly. Bone mods qualify for any cost as long as
            // their bone adjustment is positive.
            List<CardModificationInfo> list = choosableDeathcardMods.FindAll(x => (isBloodCost && x.bloodCostAdjustment == cost) || (!isBloodCost && x.bonesCostAdjustment > 0));
            if (list.Count > 0) {
                return CardLoader.CreateDeathCard(list[SeededRandom.Range(0, list.Count, randomSeed)]);
            }
        }

        return null;
    }

    /// <summary>
    /// Worked example: 3 choosable mods give 0.1 + 3 * 0.02 = 0.16. From 8 mods upward the result
    /// stays capped at 0.26.
    /// </summary>
    private float GetDeathCardProbability(int numPossible) {
        return Mathf.Min(0.1f + (float)numPossible * 0.02f, 0.26f);
    }

    private List<CardChoice> GenerateDirectChoices(int randomSeed) {
        List<CardChoice> list = new List<CardChoice>();
        // An empty dominantTribes list makes this index throw.
        Tribe tribe = RunState.CurrentMapRegion.dominantTribes[SeededRandom.Range(0, RunState.CurrentMapRegion.dominantTribes.Count, randomSeed++)];
        CardInfo cardInfo = CardLoader.GetRandomChoosableCardOfTribe(randomSeed++, tribe);
        if (cardInfo != null) {
            CardChoice item = new CardChoice {
                CardInfo = cardInfo
            };
            list.Add(item);
        }

        // Only unlocked Nature choice cards the region lists as likely. The tribe card is removed
        // below so the same card is not offered twice.
        List<CardInfo> list2 = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature).FindAll((CardInfo x) => RunState.CurrentMapRegion.likelyCards.Contains(x));
        if (cardInfo != null) {
            list2.RemoveAll((CardInfo x) => x.name == cardInfo.name);
        }

        if (list2.Count > 0) {
            CardChoice item2 = new CardChoice {
                CardInfo = list2[SeededRandom.Range(0, list2.Count, randomSeed++)]
            };
            list.Add(item2);
        }

        if (ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardCreation)) {
            List<CardModificationInfo> choosableDeathcardMods = SaveManager.SaveFile.GetChoosableDeathcardMods();
            // The last choosable mod is treated as the most recent one. It is null when none
            // exist.
            CardModificationInfo cardModificationInfo = choosableDeathcardMods.Count > 0 ? choosableDeathcardMods[^1] : null;
            // Before DeathCardSelection is learned, this branch is always taken so the newest mod
            // is guaranteed to be offered once.
            if (SeededRandom.Value(randomSeed++) < GetDeathCardProbability(choosableDeathcardMods.Count) || !ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardSelection)) {
                CardModificationInfo cardModificationInfo2 = null;
                if (!ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardSelection)) {
                    cardModificationInfo2 = cardModificationInfo;
                    // Generating choices marks the mechanic learned, so every later call goes
                    // through the random roll instead.
                    ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardSelection);
                }
                else if (SeededRandom.Value(randomSeed++) < 0.5f && choosableDeathcardMods.Contains(cardModificationInfo)) {
                    cardModificationInfo2 = cardModificationInfo;
                }
                else if (choosableDeathcardMods.Count > 0) {
                    cardModificationInfo2 = choosableDeathcardMods[SeededRandom.Range(0, choosableDeathcardMods.Count, randomSeed++)];
                }

                if (cardModificationInfo2 != null) {
                    CardChoice item3 = new CardChoice {
                        CardInfo = CardLoader.CreateDeathCard(cardModificationInfo2)
                    };
                    list.Add(item3);
                }
            }
        }

        // Pads the offer to three cards with random Nature cards, rerolling on a name clash. Every
        // roll advances the seed, so the same seed still gives the same cards.
        while (list.Count < 3) {
            CardInfo card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Nature);
            while (list.Exists(x => x.CardInfo.name == card.name)) {
                card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Nature);
            }

            CardChoice item4 = new CardChoice {
                CardInfo = card
            };
            list.Add(item4);
        }

        // Shuffled so the tribe, region and death card choices do not always sit in the same
        // slots.
        return new List<CardChoice>(list.Randomize());
    }

    private List<CardChoice> GenerateDeathcardChoices(int randomSeed) {
        List<CardChoice> list = new List<CardChoice>();
        List<CardModificationInfo> choosableDeathcardMods = SaveManager.SaveFile.GetChoosableDeathcardMods();
        if (choosableDeathcardMods.Count > 0) {
            // Each picked mod is removed from the list, so up to three distinct death cards come
            // out, fewer if fewer mods exist.
            while (list.Count < 3 && choosableDeathcardMods.Count > 0) {
                CardModificationInfo cardModificationInfo = choosableDeathcardMods[SeededRandom.Range(0, choosableDeathcardMods.Count, randomSeed)];
                choosableDeathcardMods.Remove(cardModificationInfo);
                CardChoice item = new CardChoice {
                    isDeathcardChoice = true,
                    CardInfo = CardLoader.CreateDeathCard(cardModificationInfo)
                };
                list.Add(item);
            }

            return list;
        }

        // With no saved mods there is a single fixed 4/4 choice.
        CardModificationInfo cardModificationInfo2 = new CardModificationInfo();
        cardModificationInfo2.nameReplacement = "Jordan Sleeve";
        cardModificationInfo2.deathCardInfo = new DeathCardInfo(CompositeFigurine.FigurineType.Gravedigger, 0, 0);
        cardModificationInfo2.attackAdjustment = 4;
        cardModificationInfo2.healthAdjustment = 4;
        CardModificationInfo modInfo = cardModificationInfo2;
        CardChoice item2 = new CardChoice {
            isDeathcardChoice = true,
            CardInfo = CardLoader.CreateDeathCard(modInfo)
        };
        list.Add(item2);
        return list;
    }

    private List<CardChoice> GenerateCostChoices(int randomSeed) {
        List<CardChoice> list = new List<CardChoice>();
        // Four candidates are built: blood costs 1 to 3 and one bone option. One of them is
        // removed below, leaving three.
        for (int i = 1; i <= 3; i++) {
            CardChoice item = new CardChoice {
                resourceType = ResourceType.Blood,
                resourceAmount = i
            };
            list.Add(item);
        }

        CardChoice cardChoice = new CardChoice();
        cardChoice.resourceType = ResourceType.Bone;
        CardChoice cardChoice2 = cardChoice;
        list.Add(cardChoice2);
        CardChoice item2 = null;
        // Until Bones is learned, the bone option is always the one dropped, leaving the three
        // blood costs.
        if (!ProgressionData.LearnedMechanic(MechanicsConcept.Bones)) {
            item2 = cardChoice2;
        }
        else {
            item2 = list[SeededRandom.Range(0, list.Count, randomSeed++)];
        }

        list.Remove(item2);
        return list;
    }

    private List<CardChoice> GenerateTribeChoices(int randomSeed) {
        List<Tribe> obj = new List<Tribe>
        {
            Tribe.Bird,
            Tribe.Canine,
            Tribe.Hooved,
            Tribe.Insect,
            Tribe.Reptile
        };
        // Dominant tribes are always kept first. Random tribes from the rest of the five fill up
        // to three, and extra dominant tribes are dropped at random down to three.
        List<Tribe> tribes = new List<Tribe>(RunState.CurrentMapRegion.dominantTribes);
        obj.RemoveAll((Tribe x) => tribes.Contains(x));
        while (tribes.Count < 3) {
            Tribe tribe = obj[SeededRandom.Range(0, obj.Count, randomSeed++)];
            tribes.Add(tribe);
            obj.Remove(tribe);
        }

        while (tribes.Count > 3) {
            tribes.RemoveAt(SeededRandom.Range(0, tribes.Count, randomSeed++));
        }

        List<CardChoice> list = new List<CardChoice>();
        foreach (Tribe item2 in tribes.Randomize()) {
            CardChoice item = new CardChoice {
                tribe = item2
            };
            list.Add(item);
        }

        return list;
    }
}
