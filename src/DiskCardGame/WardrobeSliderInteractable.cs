/*
 * An arrow button on a wardrobe slider. Its cursor shows the direction, and selecting it asks the
 * slider to move one slot that way.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class WardrobeSliderInteractable : MainInputInteractable
	{
		public bool moveUp;

		[SerializeField]
		private WardrobeSlider slider;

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
			slider.MoveAlongTrack(moveUp);
		}
	}
}
