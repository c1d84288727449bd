/*
 * Snaps every PixelSliderPuzzleSlider child, inactive ones included, to the track position
 * matching its order in the hierarchy, without animation.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelSliderPuzzleTrack : SliderPuzzleTrack
{
	public void ResetSliderPositions()
	{
		PixelSliderPuzzleSlider[] sliders = GetComponentsInChildren<PixelSliderPuzzleSlider>(true);
		for (int i = 0; i < sliders.Length; i++)
		{
			MoveSliderToPosition(sliders[i], i, immediate: true);
		}
	}
}
