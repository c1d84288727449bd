/*
 * Plays the end-of-run feast scene. It marks the run completed and saves, then darkens the screen
 * and switches off the room lights, candle holder and items. The first time through, a candle
 * lights and a video camera sequence runs, after which a story event is saved so that later wins
 * take a shorter path with dialogue and a voice line instead. Both paths then share the closing
 * dialogue, blow the candle out, darken the screen again and load another scene.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class VictoryFeastSequencer : ManagedBehaviour
	{
		private void Start()
		{
			// The flame stays hidden until LightCandle turns it on.
			this.candleFlame.gameObject.SetActive(false);
		}

		public IEnumerator VictoryFeastSequence()
		{
			AudioController.UpdateMasterVolume();
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
			// Completion is saved before any presentation starts, so it holds even if the scene is
			// left partway through.
			RunState.Run.completed = true;
			SaveManager.SaveToFile(true);
			Singleton<ExplorableAreaManager>.Instance.HangingLight.enabled = false;
			Singleton<ExplorableAreaManager>.Instance.HandLight.enabled = false;
			Singleton<CandleHolder>.Instance.gameObject.SetActive(false);
			Singleton<ItemsManager>.Instance.gameObject.SetActive(false);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(4f);
			// FMVClips1 picks the path and is set only at the end of the first path, so that path
			// plays once per save.
			if (!StoryEventsData.EventCompleted(StoryEvent.FMVClips1))
			{
				yield return new WaitForSeconds(0.1f);
				this.LightCandle();
				yield return this.VideoCameraSequence();
				StoryEventsData.SetEventCompleted(StoryEvent.FMVClips1, false, true);
				SaveManager.SaveToFile(true);
				yield return new WaitForSeconds(0.25f);
				// After the footage has been viewed, the scene waits for any key before the shared
				// closing dialogue.
				yield return new WaitUntil(() => Input.anyKeyDown);
			}
			else
			{
				// The cursor is hidden during the black pause and shown again just before dialogue
				// that needs input.
				Singleton<InteractionCursor>.Instance.SetHidden(true);
				yield return new WaitForSeconds(3f);
				Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 10f);
				yield return new WaitForSeconds(1f);
				Singleton<InteractionCursor>.Instance.SetHidden(false);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("VictoryFeast1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				this.LightCandle();
				yield return new WaitForSeconds(0.5f);
				VoiceOverPlayer.Instance.PlayVoiceOver("Wooo!", "VO_wooo", VoiceOverPlayer.VOCameraAnim.ShortRefocus, StoryEvent.LukeVOBeatLeshyAgain);
				yield return new WaitForSeconds(3.5f);
			}
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("VictoryFeast2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield return new WaitForSeconds(2.5f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("VictoryFeast3", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield return new WaitForSeconds(0.5f);
			this.candleFlame.Play("candle_blowout", 0, 0f);
			yield return new WaitForSeconds(0.15f);
			Singleton<InteractionCursor>.Instance.SetHidden(true);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
			// The same pair of calls as at the start returns the screen to full near-black before
			// the scene loads.
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
			yield return new WaitForSeconds(2f);
			SceneLoader.Load("Part1_Sanctum");
			yield break;
		}

		private void LightCandle()
		{
			// Fades out the dark screen and turns the hand light back on, since the sequence
			// switched it off at the start.
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 10f);
			this.feastParent.gameObject.SetActive(true);
			this.candleFlame.gameObject.SetActive(true);
			this.candleFlame.Play("candle_light", 0, 0f);
			Singleton<ExplorableAreaManager>.Instance.HandLight.enabled = true;
		}

		private IEnumerator VideoCameraSequence()
		{
			// Preparing the clip here gives it the 0.5 second wait and the voice-over lines to get
			// ready before PlayVideo.
			Singleton<VideoCameraRig>.Instance.FootageController.PrepareClip(this.cameraFallingVideoClip);
			yield return new WaitForSeconds(0.5f);
			Singleton<VideoCameraRig>.Instance.SetBatterySprite(3);
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
			Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("Did I just- I think I just beat him!", "VO_beatleshy");
			yield return new WaitForSeconds(3.5f);
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
			Singleton<CameraEffects>.Instance.Shake(0.05f, 0.1f);
			Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("Oop.", "VO_oop");
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("knockover");
			Singleton<CameraEffects>.Instance.Shake(0.05f, 0.1f);
			// The view is nudged aside as the camera is knocked over, and the zero offset at the
			// end puts it back.
			Singleton<ViewManager>.Instance.OffsetPosition(new Vector3(1f, -0.25f), 0.05f);
			yield return new WaitForSeconds(0.05f);
			Singleton<InteractionCursor>.Instance.SetEnabled(false);
			Singleton<VideoCameraRig>.Instance.PlayVideo(this.cameraFallingVideoClip, false, false, true, true);
			yield return new WaitForSeconds(1f);
			Singleton<VideoCameraRig>.Instance.SetBatteryUIShown(false);
			yield return new WaitForSeconds(8f);
			Singleton<VideoCameraRig>.Instance.PlayLogoAnimation();
			// The two waits need the footage view to open and then close; waiting only for it to
			// be closed could pass before viewing has even started.
			yield return new WaitUntil(() => Singleton<VideoCameraRig>.Instance.ViewingFootage);
			yield return new WaitUntil(() => !Singleton<VideoCameraRig>.Instance.ViewingFootage);
			Singleton<ViewManager>.Instance.OffsetPosition(Vector3.zero, 0f);
			yield break;
		}

		[SerializeField]
		private Animator candleFlame;

		[SerializeField]
		private GameObject feastParent;

		[SerializeField]
		private VideoClipData cameraFallingVideoClip;
	}
}
