/*
 * Builds the data for a card battle from a map node. It picks the opponent type and the blueprint,
 * then turns the blueprint into a list of cards to play on each turn. For totem battles it adds a
 * rolled totem, and unless told not to it adds a starting terrain layout. Build drives the other
 * methods in that order and passes each of them the node difficulty plus the run's difficulty
 * modifier. Every random choice comes from SeededRandom, using seeds taken from the save file, and
 * each seed is advanced after a draw so the rolls within one call use different seeds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class EncounterBuilder
    {
        private const int MAX_TURNS = 20;

        private const int MAX_DIFFICULTY = 30;

        private const int MERCENARY_POWER_THRESHOLD = 2;

        private const float MERCENARY_CHANCE = 0.15f;

        private const int MAX_TERRAIN = 2;

        private const int MAX_TERRAIN_PER_SIDE = 1;

        public static EncounterData Build(CardBattleNodeData nodeData, bool noTerrain=false)
        {
            EncounterData encounterData = new EncounterData();

            // Nodes that are neither totem battles nor boss battles keep the default opponent type
            // of a new EncounterData.
            if (nodeData is TotemBattleNodeData)
            {
                encounterData.opponentType = Opponent.Type.Totem;
            }
            else if (nodeData is BossBattleNodeData)
            {
                encounterData.opponentType = (nodeData as BossBattleNodeData).bossType;
            }

            // A blueprint set on the node takes precedence; otherwise the current map region
            // chooses one for the node.
            if (nodeData.blueprint == null)
            {
                encounterData.Blueprint = RunState.CurrentMapRegion.GetBlueprintForNode(nodeData);
            }
            else
            {
                encounterData.Blueprint = nodeData.blueprint;
            }

            // For example, a node difficulty of 4 with a run modifier of 2 gives 6, and both the
            // turn plan and the totem use that value.
            int currentDifficulty = nodeData.difficulty + RunState.Run.difficultyModifier;

            encounterData.opponentTurnPlan = BuildOpponentTurnPlan(encounterData.Blueprint, currentDifficulty);

            if (nodeData is TotemBattleNodeData)
            {
                // The totem's tribe is the first dominant tribe of the blueprint.
                encounterData.opponentTotem = BuildOpponentTotem(encounterData.Blueprint.dominantTribes[0], currentDifficulty, encounterData.Blueprint.redundantAbilities);
            }

            if (!noTerrain)
            {
                // Reach terrain goes on the player's side when the opponent's totem grants Flying,
                // when Bird is a dominant tribe, or when the blueprint's name contains "bees" in
                // any letter case.
                bool reachTerrainOnPlayerSide = (encounterData.opponentTotem != null && encounterData.opponentTotem.bottom.effectParams.ability == Ability.Flying) || (encounterData.Blueprint.dominantTribes.Contains(Tribe.Bird))
                    || (encounterData.Blueprint != null && encounterData.Blueprint.name.ToLower().Contains("bees"));
                encounterData.startConditions.Add(BuildTerrainCondition(reachTerrainOnPlayerSide, SaveManager.SaveFile.GetCurrentRandomSeed()));
            }

            return encounterData;
        }

        /// <summary>
        /// Produces one card list per blueprint turn, in turn order. A turn whose slots all end up
        /// empty still adds an empty list, so the indices line up with blueprint.turns.
        /// </summary>
        public static List<List<CardInfo>> BuildOpponentTurnPlan(EncounterBlueprintData blueprint, int difficulty, bool removeLockedCards=true)
        {
            List<List<CardInfo>> turnPlan = new List<List<CardInfo>>();

            int seed = SaveManager.SaveFile.GetCurrentRandomSeed();

            // build the plan for each turn
            foreach (List<EncounterBlueprintData.CardBlueprint> turnBlueprint in blueprint.turns)
            {
                List<CardInfo> currentTurnCards = new List<CardInfo>();
                foreach (EncounterBlueprintData.CardBlueprint cardBlueprint in turnBlueprint)
                {
                    // determine the card to play in this slot, accounting for difficulty replacement
                    CardInfo card = null;
                    // The replacement card is used only when the blueprint asks for it and the
                    // difficulty reaches difficultyReq; with difficultyReq 5 it applies at
                    // difficulty 5 and above.
                    if (cardBlueprint.difficultyReplace && difficulty >= cardBlueprint.difficultyReq)
                    {
                        card = cardBlueprint.replacement;
                    }
                    else
                    {
                        card = cardBlueprint.card;
                    }

                    // if no card is specified, leave the slot empty
                    if (card != null)
                    {
                        // randomReplaceChance is a percentage, so 25 is compared as 0.25. The seed
                        // advances only for slots that hold a card, and once more when a
                        // replacement is picked.
                        if (SeededRandom.Value(seed++) < (cardBlueprint.randomReplaceChance * 0.01f))
                        {
                            List<CardInfo> replacementChoices = new List<CardInfo>(blueprint.randomReplacementCards);
                            if (removeLockedCards)
                            {
                                // When removeLockedCards is set, candidates not yet unlocked in
                                // the concept progression tree are dropped. If none remain, the
                                // slot keeps its card.
                                replacementChoices.RemoveAll(x => !ConceptProgressionTree.Tree.CardUnlocked(x, true));
                            }

                            if (replacementChoices.Count > 0)
                            {
                                card = replacementChoices[SeededRandom.Range(0, replacementChoices.Count, seed++)];
                            }
                        }
                    }

                    if (card != null)
                    {
                        currentTurnCards.Add(card);
                    }
                }
                turnPlan.Add(currentTurnCards);
            }

            return turnPlan;
        }

        private static TotemItemData BuildOpponentTotem(Tribe tribe, int difficulty, List<Ability> additionalRedundantAbilities)
        {
            TotemItemData totem = new TotemItemData();

            totem.top = new TotemTopData(tribe);
            totem.bottom = new TotemBottomData();
            totem.bottom.effectParams = new TotemBottomData.EffectParameters();

            // The tier is the difficulty divided by five and rounded up. Difficulty 12 gives 2.4,
            // so tier 3, and the bottom's ability is drawn with bounds tier-1 and tier, here 2 and
            // 3.
            int opponentTotemTier = (int)Mathf.Ceil((float)difficulty / 5f);
            TotemsUtil.AssignAbilityToBottom(totem.bottom, totem.top.prerequisites.tribe, SaveManager.SaveFile.GetCurrentRandomSeed(), opponentTotemTier-1, opponentTotemTier, true, additionalRedundantAbilities);

            return totem;
        }

        private static EncounterData.StartCondition BuildTerrainCondition(bool reachTerrainOnPlayerSide, int randomSeed)
        {
            EncounterData.StartCondition startCondition = new EncounterData.StartCondition();

            // how many terrain cards to add in? (a negative roll means none)
            int terrainAmount = SeededRandom.Range(-MAX_TERRAIN, MAX_TERRAIN+1, randomSeed++);

            int numOpponentTerrain = 0;
            int numPlayerTerrain = 0;
            // The loop runs terrainAmount times, so a roll of zero or below places no terrain.
            for (int i=0; i<terrainAmount; i++)
            {
                // decide what side it should be placed on
                bool playerSideTerrain = SeededRandom.Bool(randomSeed++);

                // Once a side holds MAX_TERRAIN_PER_SIDE cards, a draw for that side is switched
                // to the other side.
                if (playerSideTerrain && numPlayerTerrain == MAX_TERRAIN_PER_SIDE)
                    playerSideTerrain = false;
                else if (!playerSideTerrain && numOpponentTerrain == MAX_TERRAIN_PER_SIDE)
                    playerSideTerrain = true;

                // establish the sides to place the card on
                CardInfo[] placeSlots = playerSideTerrain ? startCondition.cardsInPlayerSlots : startCondition.cardsInOpponentSlots;
                CardInfo[] conflictSlots = playerSideTerrain ? startCondition.cardsInOpponentSlots : startCondition.cardsInPlayerSlots;

                // determine the slot index, making sure there isn't a card on either sie yet
                int slotIdx = SeededRandom.Range(0, placeSlots.Length, randomSeed++);
                // Redraws until the index is empty on both sides, so no column gets terrain facing
                // terrain and no slot gets a second card.
                while (placeSlots[slotIdx] != null || conflictSlots[slotIdx] != null)
                {
                    slotIdx = SeededRandom.Range(0, placeSlots.Length, randomSeed++);
                }

                // place the card!
                if (playerSideTerrain && reachTerrainOnPlayerSide)
                {
                    // Uses the first region terrain card that has Reach, falling back to the card
                    // named "Tree" when the region has none. The card placed is then loaded again
                    // by that name.
                    CardInfo reachTerrain = RunState.CurrentMapRegion.terrainCards.Find(x => x.HasAbility(Ability.Reach));
                    if (reachTerrain == null)
                    {
                        reachTerrain = CardLoader.GetCardByName("Tree");
                    }
                    placeSlots[slotIdx] = CardLoader.GetCardByName(reachTerrain.name);
                }
                else
                {
                    // All other placements draw from the region's terrain cards that are unlocked
                    // and carry the Terrain trait.
                    List<CardInfo> terrainChoices = RunState.CurrentMapRegion.terrainCards.FindAll(x => ConceptProgressionTree.Tree.CardUnlocked(x, true) && x.traits.Contains(Trait.Terrain));
                    placeSlots[slotIdx] = CardLoader.GetCardByName(terrainChoices[SeededRandom.Range(0, terrainChoices.Count, randomSeed++)].name);
                }

                // update side info
                if (playerSideTerrain)
                {
                    numPlayerTerrain++;
                }
                else
                {
                    numOpponentTerrain++;
                }
            }

            return startCondition;
        }
    }
}
