/*
 * Scores a simulated board for the opponent side, the side AI placements fill, so a higher score
 * is better for that side. Each point of player damage over opponent damage adds one. Each card
 * adds twice its attack plus its health for the opponent and subtracts that for the player.
 * Opponent conduits and cells also get position bonuses.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
    public class BoardStateEvaluator
    {
        public static int EvaluateBoardState(BoardState state)
        {
            int stateScore = 0;

            // How much damage will each player take?
            int playerDamageDiff = state.playerDamage - state.opponentDamage;
            stateScore += playerDamageDiff;

            // Check the player slots
            foreach (var slotState in state.playerSlots)
            {
                if (slotState.card != null)
                    stateScore -= EvaluateCard(slotState.card, state);
            }

            // Check the opponent slots
            foreach (var slotState in state.opponentSlots)
            {
                if (slotState.card != null)
                {
                    stateScore += EvaluateCard(slotState.card, state);

                    // Conduits should be as far away from center as possible
                    if (slotState.card.info.HasConduitAbility())
                    {
                        // With four slots the centre is 1.5, so a conduit at index 0 or 3 adds 150
                        // and one at index 1 or 2 adds 50.
                        float normalizedDistanceFromCenter = Mathf.Abs(((state.opponentSlots.Count - 1) / 2f) - state.opponentSlots.IndexOf(slotState));
                        stateScore += Mathf.RoundToInt(normalizedDistanceFromCenter * 100);
                    }
                    // Cells should be as centered as possible
                    if (slotState.card.info.HasCellAbility())
                    {
                        // Adds the centre minus the distance from it. With four slots, index 1 or
                        // 2 gives 1.5 - 0.5 = 1, and index 0 or 3 gives 0.
                        float centerIndex = ((state.opponentSlots.Count - 1) / 2f);
                        float cellDistanceFromCenter = Mathf.Abs(centerIndex - state.opponentSlots.IndexOf(slotState));
                        stateScore += Mathf.RoundToInt(centerIndex - cellDistanceFromCenter);
                    }
                }
            }

            return stateScore;
        }

        private static int EvaluateCard(BoardState.CardState card, BoardState board)
        {
            // A 2/3 card is worth 2*2+3 = 7, with attack including passive buffs as they stand at
            // this moment.
            return (card.GetAttack(board) * 2) + card.health;
        }
    }
}
