/*
 * Photo spot that works only when the player has the camera. It flashes the screen, shows the
 * photo object, lifts it away, completes photoEvent and then deactivates itself. Start hides the
 * spot at once if photoEvent is already complete.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class TakePhotoInteractable : PlayerCollisionVolume
	{
		[SerializeField] private StoryEvent photoEvent;
		[SerializeField] private Transform photo;

		private void Start()
		{
			if (StoryEventsData.EventCompleted(photoEvent))
			{
				gameObject.SetActive(false);
			}
		}

		protected override void OnPlayerInput()
		{
			if (CanTakePhoto())
			{
				TakePhoto();
			}
		}

		public bool CanTakePhoto()
		{
			return SaveData.Data.natureTemple.hasCamera;
		}

		public void TakePhoto()
		{
			base.StartCoroutine(TakePhotoSequence());
		}

		private IEnumerator TakePhotoSequence()
		{
			this.SetCollisionEnabled(false);
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			// Random.value lies between 0 and 1, so the quick refocus plays on roughly a quarter
			// of photos.
			if (Random.value > 0.75f)
			{
				Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
			}
			AudioController.Instance.PlaySound2D("laser_fade", MixerGroup.None, 0.75f, 0f, null, null, null);
			Singleton<CameraEffects>.Instance.Flash(0.1f);
			yield return new WaitForSeconds(0.1f);
			this.photo.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			AudioController.Instance.PlaySound2D("chipDelay_3", MixerGroup.None, 0.75f, 0f, null, null, null);
			Tween.Position(this.photo, this.photo.position + Vector3.up * 3f, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			StoryEventsData.SetEventCompleted(this.photoEvent, true, true);
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			yield return new WaitForSeconds(0.5f);
			// Collision is never re-enabled here, because the object is switched off 0.5 s after
			// the photo starts rising.
			base.gameObject.SetActive(false);
			yield break;
		}
	}
}
