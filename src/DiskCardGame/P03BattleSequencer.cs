/*
 * Sets up the P03 boss fight and turns the board into a conveyor loop. BuildCustomEncounter builds
 * the opponent's turn plan from a fixed blueprint. On turn 1, PlayerUpkeep only plays the intro.
 * On later player upkeeps it runs the belt animation around MoveCardsAlongConveyorPath, which
 * shifts every card one step around the loop, and plays the conveyor explanation the first time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class P03BattleSequencer : SpecialBattleSequencer
    {
        bool playedConveyorBeltDialogue = false;
        private GBC.P03BossOpponent P03 => TurnManager.Instance.Opponent as GBC.P03BossOpponent;

        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData encounter = new EncounterData
            {
                opponentType = Opponent.Type.P03Boss,
                aiId = "GBCP03AI"
            };

            EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part2/PixelP03_P1");
            encounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 0);

            return encounter;
        }

        public override IEnumerator PlayerUpkeep()
        {
            if (TurnManager.Instance.TurnNumber == 1)
            {
                yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("P03BossBattleIntro", GBC.TextBox.Style.Tech, speaker: P03.DialogueSpeaker);
                // No card moves on turn 1.
                yield break;
            }

            yield return new WaitForSeconds(0.15f);
            GBC.P03BossConveyorAnim.Instance.SetPlaying(true);
            yield return new WaitForSeconds(0.25f);

            yield return MoveCardsAlongConveyorPath();
            yield return new WaitForSeconds(0.25f);
            GBC.P03BossConveyorAnim.Instance.SetPlaying(false);

            if (!playedConveyorBeltDialogue)
            {
                yield return new WaitForSeconds(0.25f);
                yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("P03BossBattleConveyorBelts", GBC.TextBox.Style.Tech, speaker: P03.DialogueSpeaker);
                playedConveyorBeltDialogue = true;
            }
        }

        private IEnumerator MoveCardsAlongConveyorPath()
        {
            // On an empty board nothing is moved and the gem update is skipped.
            bool hasCardInAnySlot = BoardManager.Instance.AllSlots.Exists((x) => x.Card != null);
            if (hasCardInAnySlot)
            {
                // All destinations are worked out from the layout before anything moves, so no
                // card is moved twice. Player cards step one slot toward index 0, and player slot
                // 0 wraps to opponent slot 0. Opponent cards step toward the last index, and the
                // last wraps to the player slot with that index. With four slots per side the loop
                // is P3→P2→P1→P0→O0→O1→O2→O3→P3.
                Dictionary<PlayableCard, CardSlot> cardSlotDestinations = new Dictionary<PlayableCard, CardSlot>();
                for (int i = 0; i < BoardManager.Instance.PlayerSlotsCopy.Count; i++)
                {
                    if (BoardManager.Instance.PlayerSlotsCopy[i].Card != null)
                    {
                        CardSlot moveDestination;
                        if (i == 0)
                        {
                            moveDestination = BoardManager.Instance.OpponentSlotsCopy[i];
                        }
                        else
                        {
                            moveDestination = BoardManager.Instance.PlayerSlotsCopy[i - 1];
                        }

                        cardSlotDestinations.Add(BoardManager.Instance.PlayerSlotsCopy[i].Card, moveDestination);
                    }
                }

                for (int i = BoardManager.Instance.OpponentSlotsCopy.Count - 1; i >= 0; i--)
                {
                    if (BoardManager.Instance.OpponentSlotsCopy[i].Card != null)
                    {
                        CardSlot moveDestination;
                        if (i == BoardManager.Instance.OpponentSlotsCopy.Count - 1)
                        {
                            moveDestination = BoardManager.Instance.PlayerSlotsCopy[i];
                        }
                        else
                        {
                            moveDestination = BoardManager.Instance.OpponentSlotsCopy[i + 1];
                        }

                        cardSlotDestinations.Add(BoardManager.Instance.OpponentSlotsCopy[i].Card, moveDestination);
                    }
                }

                // Every slot is cleared before assignment, so each card lands in an empty slot
                // even if that slot's previous card hasn't left yet.
                foreach (var slot in BoardManager.Instance.AllSlots)
                {
                    if (slot.Card != null)
                    {
                        slot.Card.Slot = null;
                        slot.Card = null;
                    }
                }

                foreach (var pair in cardSlotDestinations)
                {
                    // Ownership follows the destination side, so a card that wraps across the row
                    // changes owner.
                    pair.Key.SetIsOpponentCard(!pair.Value.IsPlayerSlot);
                    yield return BoardManager.Instance.AssignCardToSlot(pair.Key, pair.Value, 0.1f);
                }

                // Gems are recounted after the rotation, since cards may have changed sides.
                ResourcesManager.Instance.ForceGemsUpdate();
            }
        }
    }
}
