/*
 * Interaction for a slider safe whose state is kept in the nature temple save data. While the safe
 * is unsolved, using it opens safeUI; closing the UI with the sliders solved plays the sequence
 * that takes the meat and completes GBCDogFoodFound. Once solved, each use plays the empty-safe
 * message instead. Both sequences disable this volume and player movement and show the door sprite
 * with a higher-pitched crunch. They then wait on a text box, hide the sprite with a lower-pitched
 * crunch and restore both.
 */
using UnityEngine;
using System.Collections;
using DiskCardGame;

namespace GBC
{
	public class SafeVolume : PlayerCollisionVolume
	{
		[SerializeField] private SafeUI safeUI;
		[SerializeField] private SpriteRenderer safeDoor;

		public static bool IsSolved()
		{
			// The safe counts as solved only when sliders 0, 1 and 2 hold exactly 2, 7 and 3.
			return (SaveData.Data.natureTemple.safeState.sliderPositions[0] == 2 && SaveData.Data.natureTemple.safeState.sliderPositions[1] == 7 && SaveData.Data.natureTemple.safeState.sliderPositions[2] == 3);
		}

		protected override void OnPlayerInput()
		{
			// Input is ignored while the UI is open, so it is never shown twice at once.
			if (safeUI.Active)
				return;

			if (!IsSolved())
			{
				safeUI.Show();
				// Assigning null first drops handlers from earlier opens, so OnUIClosed runs once
				// per close rather than once for every earlier use of the safe.
				safeUI.Closed = null;
				safeUI.Closed += OnUIClosed;
			}
			else
			{
				StartCoroutine(EmptySafeSequence());
			}
		}

		private void OnUIClosed()
		{
			if (IsSolved())
			{
				StartCoroutine(GainDogFoodSequence());
			}
		}

		private IEnumerator EmptySafeSequence()
		{
			SetCollisionEnabled(false);
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);

			safeDoor.enabled = true;
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(1.1f));
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextBox>.Instance.ShowUntilInput("There is a faint odor where the meat once was.", TextBox.Style.Nature, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, true, false, null, true, Emotion.Neutral);
			yield return new WaitForSeconds(0.25f);
			safeDoor.enabled = false;
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.9f));

			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			SetCollisionEnabled(true);
		}

		private IEnumerator GainDogFoodSequence()
		{
			SetCollisionEnabled(false);
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);

			yield return new WaitForSeconds(0.5f);
			safeDoor.enabled = true;
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(1.1f));
			yield return new WaitForSeconds(0.5f);
			yield return Singleton<TextBox>.Instance.ShowUntilInput("You take a stinking pile of meat from the safe.", TextBox.Style.Nature, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, true, false, null, true, Emotion.Neutral);
			yield return new WaitForSeconds(0.25f);
			safeDoor.enabled = false;
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.5f, 0f, new AudioParams.Pitch(0.9f));
			StoryEventsData.SetEventCompleted(StoryEvent.GBCDogFoodFound, true, true);

			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			SetCollisionEnabled(true);
		}
	}
}
