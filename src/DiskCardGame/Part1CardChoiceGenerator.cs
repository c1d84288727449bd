/*
 * Builds the choices for Nature card-choice nodes, with GenerateChoices routing by node type to
 * the direct-card, tribe, cost or death-card generator. Most generators advance the seed after
 * each SeededRandom draw, so that every draw uses a different seed. Death cards come from the save
 * file's choosable mods, and their chance rises with how many of those mods exist, through
 * GetDeathCardProbability.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part1CardChoiceGenerator : CardChoiceGenerator {
    /// <summary>
    /// The death-card chance is 0.1 plus 0.02 per choosable mod, capped at 0.26 from eight mods on.
    /// </summary>
    private const float MIN_DEATHCARD_PROBABILITY = 0.1f;

    private const float MAX_DEATHCARD_PROBABILITY = 0.26f;

    private const float DEATHCARD_PROBABILITY_INCREMENT = 0.02f;

    private const float RECENT_DEATHCARD_PROBABILITY = 0.5f;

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
        // The roll uses the seed and the index draw uses the next one. A blood cost must match the
        // mod's blood adjustment exactly; for bones, any mod with a positive bones adjustment
        // matches, whatever the cost. Returns null when the roll fails or nothing matches.
        if (SeededRandom.Value(randomSeed++) < GetDeathCardProbability(choosableDeathcardMods.Count)) {
            List<CardModificationInfo> matchingMods = choosableDeathcardMods.FindAll(x => (isBloodCost && x.bloodCostAdjustment == cost) || (!isBloodCost && x.bonesCostAdjustment > 0));
            if (matchingMods.Count > 0) {
                return CardLoader.CreateDeathCard(matchingMods[SeededRandom.Range(0, matchingMods.Count, randomSeed)]);
            }
        }

        return null;
    }

    private float GetDeathCardProbability(int numPossible) {
        // Example: 5 mods gives 0.1 + 5 × 0.02 = 0.2; 10 mods gives 0.3, which is held at 0.26.
        return Mathf.Min(MIN_DEATHCARD_PROBABILITY + (float)numPossible * DEATHCARD_PROBABILITY_INCREMENT, MAX_DEATHCARD_PROBABILITY);
    }

    private List<CardChoice> GenerateDirectChoices(int randomSeed) {
        List<CardChoice> choices = new List<CardChoice>();
        // First slot: a random choosable card of one of the region's dominant tribes; if none
        // comes back, the slot is skipped.
        Tribe tribe = RunState.CurrentMapRegion.dominantTribes[SeededRandom.Range(0, RunState.CurrentMapRegion.dominantTribes.Count, randomSeed++)];
        CardInfo cardInfo = CardLoader.GetRandomChoosableCardOfTribe(randomSeed++, tribe);
        if (cardInfo != null) {
            CardChoice tribeChoice = new CardChoice {
                CardInfo = cardInfo
            };
            choices.Add(tribeChoice);
        }

        // Second slot: an unlocked Nature choice-node card from the region's likely list,
        // excluding the tribe pick by name.
        List<CardInfo> likelyCards = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature).FindAll((CardInfo x) => RunState.CurrentMapRegion.likelyCards.Contains(x));
        if (cardInfo != null) {
            likelyCards.RemoveAll((CardInfo x) => x.name == cardInfo.name);
        }

        if (likelyCards.Count > 0) {
            CardChoice regionChoice = new CardChoice {
                CardInfo = likelyCards[SeededRandom.Range(0, likelyCards.Count, randomSeed++)]
            };
            choices.Add(regionChoice);
        }

        if (ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardCreation)) {
            List<CardModificationInfo> choosableDeathcardMods = SaveManager.SaveFile.GetChoosableDeathcardMods();
            CardModificationInfo newestMod = choosableDeathcardMods.Count > 0 ? choosableDeathcardMods[^1] : null;
            // Third slot, once death cards have been introduced. Until DeathCardSelection is
            // learned, the roll is bypassed, the newest mod is picked and the concept is marked
            // learned. After that, a passed roll gives the newest mod half the time and a random
            // mod otherwise. A null pick, as with an empty list, adds nothing.
            if (SeededRandom.Value(randomSeed++) < GetDeathCardProbability(choosableDeathcardMods.Count) || !ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardSelection)) {
                CardModificationInfo chosenMod = null;
                if (!ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardSelection)) {
                    chosenMod = newestMod;
                    ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardSelection);
                }
                else if (SeededRandom.Value(randomSeed++) < RECENT_DEATHCARD_PROBABILITY && choosableDeathcardMods.Contains(newestMod)) {
                    chosenMod = newestMod;
                }
                else if (choosableDeathcardMods.Count > 0) {
                    chosenMod = choosableDeathcardMods[SeededRandom.Range(0, choosableDeathcardMods.Count, randomSeed++)];
                }

                if (chosenMod != null) {
                    CardChoice deathcardChoice = new CardChoice {
                        CardInfo = CardLoader.CreateDeathCard(chosenMod)
                    };
                    choices.Add(deathcardChoice);
                }
            }
        }

        // Fills up to three with random Nature cards, re-rolling any card whose name is already
        // offered, and then shuffles the result.
        while (choices.Count < 3) {
            CardInfo card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Nature);
            while (choices.Exists(x => x.CardInfo.name == card.name)) {
                card = CardLoader.GetRandomChoosableCard(randomSeed++, CardTemple.Nature);
            }

            CardChoice fillerChoice = new CardChoice {
                CardInfo = card
            };
            choices.Add(fillerChoice);
        }

        return new List<CardChoice>(choices.Randomize());
    }

    private List<CardChoice> GenerateDeathcardChoices(int randomSeed) {
        List<CardChoice> choices = new List<CardChoice>();
        List<CardModificationInfo> choosableDeathcardMods = SaveManager.SaveFile.GetChoosableDeathcardMods();
        // Takes up to three distinct mods by removing each pick from the working list; the index
        // is drawn with the same seed on every pass.
        if (choosableDeathcardMods.Count > 0) {
            while (choices.Count < 3 && choosableDeathcardMods.Count > 0) {
                CardModificationInfo mod = choosableDeathcardMods[SeededRandom.Range(0, choosableDeathcardMods.Count, randomSeed)];
                choosableDeathcardMods.Remove(mod);
                CardChoice choice = new CardChoice {
                    isDeathcardChoice = true,
                    CardInfo = CardLoader.CreateDeathCard(mod)
                };
                choices.Add(choice);
            }

            return choices;
        }

        // With no choosable mods, a single fixed 4/4 death card is offered instead.
        CardModificationInfo defaultMod = new CardModificationInfo();
        defaultMod.nameReplacement = "Jordan Sleeve";
        defaultMod.deathCardInfo = new DeathCardInfo(CompositeFigurine.FigurineType.Gravedigger, 0, 0);
        defaultMod.attackAdjustment = 4;
        defaultMod.healthAdjustment = 4;
        CardModificationInfo modInfo = defaultMod;
        CardChoice defaultChoice = new CardChoice {
            isDeathcardChoice = true,
            CardInfo = CardLoader.CreateDeathCard(modInfo)
        };
        choices.Add(defaultChoice);
        return choices;
    }

    private List<CardChoice> GenerateCostChoices(int randomSeed) {
        List<CardChoice> choices = new List<CardChoice>();
        // Four candidates: blood costs 1, 2 and 3 plus one bone choice, from which exactly one is
        // removed to leave three.
        for (int i = 1; i <= 3; i++) {
            CardChoice bloodChoice = new CardChoice {
                resourceType = ResourceType.Blood,
                resourceAmount = i
            };
            choices.Add(bloodChoice);
        }

        CardChoice newBoneChoice = new CardChoice();
        newBoneChoice.resourceType = ResourceType.Bone;
        CardChoice boneChoice = newBoneChoice;
        choices.Add(boneChoice);
        CardChoice removedChoice = null;
        // Before bones are learned, the bone choice is the one dropped, leaving blood 1 to 3.
        // Afterwards a random one goes; for example, index 1 drops blood 2 and leaves blood 1,
        // blood 3 and bones.
        if (!ProgressionData.LearnedMechanic(MechanicsConcept.Bones)) {
            removedChoice = boneChoice;
        }
        else {
            removedChoice = choices[SeededRandom.Range(0, choices.Count, randomSeed++)];
        }

        choices.Remove(removedChoice);
        return choices;
    }

    private List<CardChoice> GenerateTribeChoices(int randomSeed) {
        List<Tribe> otherTribes = new List<Tribe>
        {
            Tribe.Bird,
            Tribe.Canine,
            Tribe.Hooved,
            Tribe.Insect,
            Tribe.Reptile
        };
        // Starts from the region's dominant tribes and tops up from the remaining base tribes
        // without repeats, so a region with one dominant tribe gets two random others. Above
        // three, random tribes are dropped, and the final three are shuffled.
        List<Tribe> tribes = new List<Tribe>(RunState.CurrentMapRegion.dominantTribes);
        otherTribes.RemoveAll((Tribe x) => tribes.Contains(x));
        while (tribes.Count < 3) {
            Tribe tribe = otherTribes[SeededRandom.Range(0, otherTribes.Count, randomSeed++)];
            tribes.Add(tribe);
            otherTribes.Remove(tribe);
        }

        while (tribes.Count > 3) {
            tribes.RemoveAt(SeededRandom.Range(0, tribes.Count, randomSeed++));
        }

        List<CardChoice> choices = new List<CardChoice>();
        foreach (Tribe shuffledTribe in tribes.Randomize()) {
            CardChoice choice = new CardChoice {
                tribe = shuffledTribe
            };
            choices.Add(choice);
        }

        return choices;
    }
}
