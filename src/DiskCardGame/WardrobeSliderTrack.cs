/*
 * Marks sliders in the first or last slot as non-interactable and all others as interactable. The
 * state refreshes whenever a slider is moved or linked.
 */
namespace DiskCardGame
{
	public class WardrobeSliderTrack : SliderPuzzleTrack
	{
		protected override void UpdateSliderColor(SliderPuzzleSlider slider)
		{
			int index = sliders.IndexOf(slider);
			if (index == 0 || index == sliders.Count - 1)
			{
				slider.ShowState(HighlightedInteractable.State.NonInteractable, false, 0.15f);
			}
			else
			{
				slider.ShowState(HighlightedInteractable.State.Interactable, false, 0.15f);
			}
		}
	}
}
