/*
 * Plays the first-arrival intro while GBCIntroCompleted is unset. It saves, puts the player at the
 * start marker, hides them for a second and plays the drop animation. It then reveals the starting
 * deck piles with the island music and hands control back. Once any pile is picked up, it hides
 * every pile and sets the intro event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
    public class StartingIslandIntroSequencer : ManagedBehaviour
    {
		[SerializeField]
		private Transform startPositionMarker;

		[SerializeField]
		private List<PickupCardPileVolume> startingDeckPiles;

		[SerializeField]
		private GameObject blockingTextBox;

		private void Start()
		{
			if (!StoryEventsData.EventCompleted(StoryEvent.GBCIntroCompleted))
				StartCoroutine(IntroSequence());
		}

		private IEnumerator IntroSequence()
		{
			SaveManager.SaveToFile(true);

			PauseMenu.pausingDisabled = true;
			Singleton<InteractionCursor>.Instance.SetHidden(true);

			// The slower fade speed lasts until control returns, when it goes back to 1.
			Singleton<CameraEffects>.Instance.SetFadeSpeed(0.35f);
			// The start position goes both to the player's transform and to
			// overworldIndoorPosition in save data.
			SaveData.Data.overworldIndoorPosition = Singleton<PlayerMovementController>.Instance.transform.position = startPositionMarker.position;
			yield return new WaitForEndOfFrame();

			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			Singleton<PlayerMovementController>.Instance.gameObject.SetActive(false);
			yield return new WaitForSeconds(1f);

			Singleton<PlayerMovementController>.Instance.gameObject.SetActive(true);
			// The falling sound is scheduled two seconds in, separately from this coroutine, while
			// DropAnimation(5) plays.
			CustomCoroutine.WaitThenExecute(2f, ()=>
			{
				AudioController.Instance.PlaySound2D("player_falling", MixerGroup.None, 0.3f);
			});
			yield return Singleton<PlayerMovementController>.Instance.Anim.DropAnimation(5);

			yield return new WaitForSeconds(2f);
			startingDeckPiles.ForEach(x => x.gameObject.SetActive(true));
			AudioController.Instance.SetLoopAndPlay("gbc_starting_island");
			AudioController.Instance.SetLoopVolumeImmediate(0.8f);
			yield return new WaitForSeconds(1.5f);

			MenuController.PlayMenuCrunchSound(true);
			blockingTextBox.SetActive(true);
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			// The cursor, pausing and normal fade speed all return together with player control.
			Singleton<InteractionCursor>.Instance.SetHidden(false);
			PauseMenu.pausingDisabled = false;
			Singleton<CameraEffects>.Instance.SetFadeSpeed(1f);

			// Waits for any single pile, not all of them; the player is then frozen while every
			// pile is hidden.
			yield return new WaitUntil(() => startingDeckPiles.Exists(x => x.CardsPickedUp));
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			yield return new WaitForSeconds(0.1f);

			startingDeckPiles.ForEach(x => x.Hide());
			yield return new WaitForSeconds(1f);

			blockingTextBox.SetActive(false);
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			// The event is set last, so leaving before this point makes Start replay the intro.
			StoryEventsData.SetEventCompleted(StoryEvent.GBCIntroCompleted);
		}
    }
}
