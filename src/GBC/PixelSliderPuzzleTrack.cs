using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelSliderPuzzleTrack : SliderPuzzleTrack
{
	public void ResetSliderPositions()
	{
		// Includes inactive sliders. Child order sets each position, so the first child goes to
		// position 0.
		PixelSliderPuzzleSlider[] componentsInChildren = ((Component)this).GetComponentsInChildren<PixelSliderPuzzleSlider>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			MoveSliderToPosition(componentsInChildren[i], i, immediate: true);
		}
	}
}
