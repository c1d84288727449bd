/*
 * A button that moves its slider one step along the track, up when moveUp is set and down
 * otherwise, as soon as selection starts. It plays a blip and shows the matching up or down
 * cursor.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelSliderPuzzleInteractable : GenericUIButton
{
	[Header("Slider Puzzle")]
	public bool moveUp;

	[SerializeField]
	private SliderPuzzleSlider slider;

	public override CursorType CursorType
	{
		get
		{
			if (!moveUp)
			{
				return CursorType.MoveDown;
			}
			return CursorType.MoveUp;
		}
	}

	protected override void OnCursorSelectStart()
	{
		base.OnCursorSelectStart();
		slider.MoveAlongTrack(moveUp);
		AudioController.Instance.PlaySound2D("toneless_longblip", MixerGroup.None, 0.15f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
	}
}
