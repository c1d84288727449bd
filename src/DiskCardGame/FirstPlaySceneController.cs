/*
 * Runs the first-play intro screen. Initialize shows the scene with the OS cursor, fades in a
 * static loop and reveals the start button after one second. Pressing the button plays a timed run
 * of animation, voice line and subtitles of about 19 seconds, then sets Completed and re-enables
 * the interaction cursor. Callers poll Completed to learn when the intro has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
	public class FirstPlaySceneController : MonoBehaviour
	{
		public bool Completed { get; private set; }

		public void Initialize()
		{
			InteractionCursor.Instance.SetEnabled(false);
			Cursor.visible = true;

			gameObject.SetActive(true);
			startButton.gameObject.SetActive(false);
			CustomCoroutine.WaitThenExecute(1f, () => { startButton.gameObject.SetActive(true); });

			AudioController.Instance.SetLoopAndPlay("static", 0, true);
			// The loop volume is zeroed first so that FadeInLoop ramps up from silence.
			AudioController.Instance.SetLoopVolumeImmediate(0f);
			AudioController.Instance.FadeInLoop(1f, 1f);
		}

		public void OnStartButtonPressed()
		{
			AudioController.Instance.PlaySound2D("videocam_press");
			StartCoroutine(IntroSequence());
		}

		[SerializeField]
		private UnityEngine.UI.Button startButton;

		[SerializeField]
		private Animator startAnim;

		[SerializeField]
		private GameObject subtitlesPanel;

		private IEnumerator IntroSequence()
		{
			Cursor.visible = false;
			// Disabling the button first blocks a second press before the button is hidden 0.05
			// seconds later.
			startButton.enabled = false;
			yield return new WaitForSeconds(0.05f);
			startButton.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.5f);
			startAnim.Play("start");
			yield return new WaitForSeconds(3f);
			AudioController.Instance.FadeOutLoop(1f);
			AudioController.Instance.PlaySound2D("intro_voice");
			yield return new WaitForSeconds(5.75f);
			subtitlesPanel.gameObject.SetActive(true);
			yield return new WaitForSeconds(5.5f);
			subtitlesPanel.gameObject.SetActive(false);
			yield return new WaitForSeconds(7.5f);
			Completed = true;
			InteractionCursor.Instance.SetEnabled(true);
		}
	}
}
