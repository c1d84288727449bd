/*
 * Shows the chapter-select prompt each frame only while it can be pressed. On a Menu or AltMenu
 * press it hides the OS cursor, plays the press sound and sends the video camera rig into chapter
 * select.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
	public class EnterChapterSelectButton : ManagedBehaviour
	{
		[SerializeField]
		private Camera videoCamCamera;

		[SerializeField]
		private GameObject buttonParent;

		public override void ManagedUpdate()
		{
			if (CanPress())
			{
				buttonParent.SetActive(true);
				if (InputButtons.GetButtonDown(Button.Menu) || InputButtons.GetButtonDown(Button.AltMenu))
				{
					Press();
				}
			}
			else
			{
				buttonParent.SetActive(false);
			}
		}

		/// <summary>
		/// Pressable only when a menu controller exists, no menu card is selected and the video
		/// camera is not active in the hierarchy.
		/// </summary>
		private bool CanPress()
		{
			return MenuController.Instance != null && MenuController.Instance.SelectedCard == null &&
			       !videoCamCamera.gameObject.activeInHierarchy;
		}

		private void Press()
		{
			InteractionCursor.Instance.OSCursorShown = false;
			AudioController.Instance.PlaySound2D("videocam_press", MixerGroup.VideoCam, 0.5f);
			VideoCameraRig.Instance.EnterChapterSelect();
		}
	}
}
