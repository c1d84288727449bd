/*
 * Base class for a movable card slider on a SliderPuzzleTrack. A move succeeds only when the track
 * reports a free neighbouring slot and the slider is not locked. Otherwise the slider wiggles and
 * plays a refusal sound through subclass hooks. ToCardState turns the slider's card into a board
 * card for the damage calculation.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public abstract class SliderPuzzleSlider : HighlightedInteractable
	{
		[Title("Slider", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private bool movementLocked;

		[BoxGroup]
		[SerializeField]
		private CardInfo cardInfo;

		/// <summary>
		/// The track sets this before any move can happen, and MoveAlongTrack reads it.
		/// </summary>
		public SliderPuzzleTrack Track { private get; set; }

		public CardInfo CardInfo
		{
			private get
			{
				return cardInfo;
			}
			set
			{
				cardInfo = value;
			}
		}

		public virtual void DisplaySliderInfo(SliderPuzzleInfo.Slider sliderInfo)
		{
		}

		public BoardState.CardState ToCardState()
		{
			return new BoardState.CardState(cardInfo, cardInfo.Attack, cardInfo.Health, null, new PlayableCardStatus(), null);
		}

		public void MoveAlongTrack(bool moveUp)
		{
			if (Track.CanMoveSlider(this, moveUp) && !movementLocked)
			{
				Track.MoveSlider(this, moveUp);
				PlayMovementSound();
			}
			else
			{
				Wiggle();
				PlayCantMoveSound();
			}
		}

		public abstract void SetMovementEnabled(bool movementEnabled);

		public virtual void PlayMovementSound()
		{
		}

		public virtual void PlayCantMoveSound()
		{
		}

		public virtual void Wiggle()
		{
		}

		public virtual void AttackAnimation()
		{
		}
	}
}
