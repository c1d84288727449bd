/*
 * Runs the menu credits scene. It enables the audio source half a second after start, and it
 * returns to the start screen when the credits finish or Menu or AltMenu is held.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class MenuCreditsSceneController : ManagedBehaviour
	{
		[SerializeField]
		private AudioSource audioSource;

		[SerializeField]
		private CreditsDisplayer creditsDisplayer;

		private void Start()
		{
			audioSource.gameObject.SetActive(false);
			CustomCoroutine.WaitThenExecute(0.5f, () => { audioSource.gameObject.SetActive(true); });

			// With this subscription, natural completion and the held-button path in ManagedUpdate
			// both end in ReturnToStartScreen.
			creditsDisplayer.CreditsCompleted += ReturnToStartScreen;
		}

		public override void ManagedUpdate()
		{
			if (InputButtons.GetButton(Button.Menu) || InputButtons.GetButton(Button.AltMenu))
			{
				ReturnToStartScreen();
			}
		}

		private void ReturnToStartScreen()
		{
			enabled = false;

			AudioController.Instance.StopAllLoops();
			audioSource.gameObject.SetActive(false);
			VideoCameraRig.Instance.PlayCameraAnim("shutoff");

			// After 0.15 seconds, following the camera shutoff animation, it marks the start
			// screen as started and coming from credits, then loads the start scene.
			CustomCoroutine.WaitThenExecute(0.15f, () =>
			                                       {
				                                       StartScreenController.startedGame = true;
				                                       StartScreenController.fromCredits = true;
				                                       SceneLoader.Load(SceneLoader.StartSceneName);
			                                       });
		}
	}
}
