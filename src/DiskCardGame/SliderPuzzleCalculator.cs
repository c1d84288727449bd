/*
 * Scores a slider puzzle. It builds an empty board and, for each track, treats the slider in slot
 * 1 as the opponent card and the slider in slot 2 as the player card in that track's column. It
 * then simulates one player attack and returns the damage dealt to the opponent.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class SliderPuzzleCalculator
	{
		public static int CalculateDamage(List<SliderPuzzleTrack> sliderTracks)
		{
			BoardState boardState = BoardState.GenerateEmptyBoardState();
			for (int i = 0; i < sliderTracks.Count; i++)
			{
				SliderPuzzleTrack sliderPuzzleTrack = sliderTracks[i];
				// Tracks with fewer than three slots add no cards to their column.
				if (sliderPuzzleTrack.Sliders.Count >= 3)
				{
					SliderPuzzleSlider sliderPuzzleSlider = sliderPuzzleTrack.Sliders[1];
					if (sliderPuzzleSlider != null)
					{
						BoardState.CardState cardState = sliderPuzzleSlider.ToCardState();
						cardState.SetSlot(boardState.opponentSlots[i]);
						boardState.opponentSlots[i].card = cardState;
					}
					SliderPuzzleSlider sliderPuzzleSlider2 = sliderPuzzleTrack.Sliders[2];
					if (sliderPuzzleSlider2 != null)
					{
						BoardState.CardState cardState2 = sliderPuzzleSlider2.ToCardState();
						cardState2.SetSlot(boardState.playerSlots[i]);
						boardState.playerSlots[i].card = cardState2;
					}
				}
			}
			BoardStateSimulator.SimulateCombatPhase(boardState, playerIsAttacker: true);
			return boardState.opponentDamage;
		}
	}
}
