/*
 * Starts a card battle on scene start from values set in the inspector, skipping the normal map
 * flow. Start picks a battle node type from the opponent type and fills in a special battle id and
 * difficulty. It builds encounter data from that node, then overrides the opponent's turn plan,
 * opponent type and starting board. Finally it hands the game to TurnManager in one of two ways.
 * One way passes only the node data, so the turn plan and start cards set here go unused. The
 * other passes the fully built encounter.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class DebugEncounter : SerializedMonoBehaviour
    {
        [SerializeField]
        private bool generateEncounter = true;

        [SerializeField]
        private string specialEncounterId;

        [TabGroup("Opponent Cards")]
        [SerializeField]
        private bool generateTurnPlan;

        [TabGroup("Opponent Cards")]
        [ShowIf("generateTurnPlan", true)]
        [SerializeField]
        private int opponentDifficulty;

        [ShowIf("generateTurnPlan", true)]
        [SerializeField]
        private EncounterBlueprintData opponentBlueprint;

        [TabGroup("Opponent Cards")]
        [HideIf("generateTurnPlan", true)]
        [SerializeField]
        private List<List<CardInfo>> opponentTurnPlan;

        [BoxGroup("Opponent Params")]
        [SerializeField]
        private Opponent.Type opponentType;

        [BoxGroup("Opponent Params")]
        [SerializeField]
        private bool skipOpponentIntro;

        [BoxGroup("Start Conditions")]
        [SerializeField]
        private CardInfo[] playerStartCards = new CardInfo[4];

        [BoxGroup("Start Conditions")]
        [SerializeField]
        private CardInfo[] opponentStartCards = new CardInfo[4];

        private void Start()
        {
            // Each of the ten listed boss types gets boss node data carrying that type, Totem gets
            // totem node data, and any other type gets a plain card battle node.
            CardBattleNodeData cardBattleNodeData = opponentType switch
            {
                Opponent.Type.ProspectorBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.AnglerBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.WoodcarverBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.TrapperTraderBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.LeshyBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.ArchivistBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.PhotographerBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.TelegrapherBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.CanvasBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.MycologistsBoss => new BossBattleNodeData() { bossType = opponentType }, 
                Opponent.Type.Totem => new TotemBattleNodeData(), 
                _ => new CardBattleNodeData(), 
            };
            // A non-empty id typed in the inspector wins; otherwise the id comes from the boss
            // sequencer lookup for the opponent type.
            if (!string.IsNullOrEmpty(specialEncounterId))
            {
                cardBattleNodeData.specialBattleId = specialEncounterId;
            }
            else
            {
                cardBattleNodeData.specialBattleId = BossBattleSequencer.GetSequencerIdForBoss(opponentType);
            }
            cardBattleNodeData.difficulty = opponentDifficulty;
            // Encounter data is derived from the node here, and every field set after this point
            // overwrites what the builder produced.
            EncounterData encounterData = EncounterBuilder.Build(cardBattleNodeData, true);
            // A generated plan needs both the flag and a blueprint; with the flag on but no
            // blueprint, the inspector list is used anyway.
            if (generateTurnPlan && opponentBlueprint != null)
            {
                encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(opponentBlueprint, opponentDifficulty, false);
            }
            else
            {
                encounterData.opponentTurnPlan = opponentTurnPlan;
            }
            encounterData.opponentType = opponentType;
            // Each array holds four entries, one per board slot, for the player's and the
            // opponent's starting cards.
            EncounterData.StartCondition startCondition = new EncounterData.StartCondition()
            {
                cardsInPlayerSlots = playerStartCards,
                cardsInOpponentSlots = opponentStartCards
            };
            encounterData.startConditions.Add(startCondition);
            if (skipOpponentIntro)
            {
                // Sets a static flag and never clears it, so the skip lasts for the rest of the
                // session once any encounter sets it.
                Opponent.debugSkipIntro = true;
            }
            // Example: opponentType AnglerBoss, empty specialEncounterId, a BoardManager3D board
            // and generateEncounter on. If the sequencer lookup gives a non-empty id, the game
            // starts from the node alone. Otherwise it falls to the else branch, which passes the
            // inspector id rather than the looked-up one.
            if (!string.IsNullOrEmpty(cardBattleNodeData.specialBattleId) && Singleton<BoardManager>.Instance is BoardManager3D && generateEncounter)
            {
                Singleton<TurnManager>.Instance.StartGame(cardBattleNodeData);
            }
            else
            {
                Singleton<TurnManager>.Instance.StartGame(encounterData, specialEncounterId);
            }
        }
    }
}
