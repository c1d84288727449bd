/*
 * Lets the player fill the dog's bowl only between two story events: after the food is found and
 * before it is placed. Start restores the filled bowl and eating dog on load and shows the
 * reminder volume while the food is found but not placed. ManagedLateUpdate keeps the collider on
 * only inside that window. OnPlayerInput fills the bowl and records the placed event, which closes
 * the window for good.
 */
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
    public class DogFoodBowlVolume : PlayerCollisionVolume
    {
		[SerializeField]
		private SpriteRenderer bowlRenderer;

		[SerializeField]
		private Sprite fullBowl;

		[SerializeField]
		private Animator dogAnim;

		[SerializeField]
		private TakePhotoInteractable photoInteractable;

		[SerializeField]
		private GameObject meatReminderDialogueVolume;

		private NatureTempleSaveData TempleData
		{
			get
			{
				return SaveData.Data.natureTemple;
			}
		}

		private void Start()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodPlaced))
			{
				FillBowl();
				// The placed event means the food was already down before this scene started, so
				// the eating animation starts at once from its first frame.
				dogAnim.Play("dog_eat", 0, 0f);
			}

			if (StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodFound) && !StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodPlaced))
			{
				meatReminderDialogueVolume.SetActive(true);
			}
		}

		public override void ManagedLateUpdate()
		{
			GetComponent<Collider2D>().enabled = StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodFound) && !StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodPlaced);
		}

		protected override void OnPlayerInput()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodFound) && !StoryEventsData.EventCompleted(StoryEvent.GBCDogFoodPlaced))
			{
				AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.9f));
				FillBowl();
				// Recording the event after FillBowl ends the window, so from the next late update
				// the collider stays off and further input falls through the check above.
				StoryEventsData.SetEventCompleted(StoryEvent.GBCDogFoodPlaced, true, true);
			}
		}

		private void FillBowl()
		{
			bowlRenderer.sprite = fullBowl;
			dogAnim.gameObject.SetActive(true);
			// The photo interactable appears one second after the bowl fills, not straight away.
			CustomCoroutine.WaitThenExecute(1f, () =>
			{
				photoInteractable.gameObject.SetActive(true);
			});
			SetCollisionEnabled(false);
		}
    }
}
