/*
 * Plays the Part 3 ending when all four boss events are completed. Before the area is entered, it
 * plays the first dialogue, starts the long finale coroutine on the shared CustomCoroutine runner
 * and hides the holo map in parallel. FinaleSequence runs timed dialogue, face swaps, camera
 * tweens and glitch effects in a fixed order, then hands off to FallSequence. The fall drops the
 * player underwater, waits on the command-line text, fades to black and activates a scene loaded
 * in the background. DeleteUISequence and DialogueLine are helpers awaited from inside the finale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class Part3FinaleAreaSequencer : HoloAreaSpecialSequencer
	{
		public override IEnumerator PreEnteredSequence()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.ArchivistDefeated) &&
				StoryEventsData.EventCompleted(StoryEvent.PhotographerDefeated) &&
				StoryEventsData.EventCompleted(StoryEvent.TelegrapherDefeated) &&
				StoryEventsData.EventCompleted(StoryEvent.CanvasDefeated))
			{
				(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = true;

				yield return new WaitForSeconds(0.5f);
				
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3Finale1", TextDisplayer.MessageAdvanceMode.Input);

				yield return new WaitForSeconds(0.25f);

				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);

				// This is started rather than yielded, so the finale runs alongside
				// HideMapSequence on a runner that does not belong to this component.
				// PreEnteredSequence returns once the map is hidden, while the finale keeps going.
				CustomCoroutine.Instance.StartCoroutine(FinaleSequence());

				yield return HoloGameMap.Instance.HideMapSequence();
			}
		}

		private IEnumerator FinaleSequence()
		{
			// Item slots are made non-interactable for the rest of the finale; this class never
			// turns them back on.
			Singleton<ItemsManager>.Instance.SetSlotsInteractable(false);
			
			yield return new WaitForSeconds(0.25f);
			
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3Finale2", TextDisplayer.MessageAdvanceMode.Input);

			Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, false);

			yield return new WaitForSeconds(0.1f);
			
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.LukeWebcam, true, true);
			
			yield return new WaitForSeconds(0.1f);
			
			AudioController.Instance.PlaySound2D("luke_webcam");

			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
			
			yield return new WaitForSeconds(3.5f);
			
			Singleton<CameraEffects>.Instance.Shake(0.5f, 0.25f);

			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3Finale3", TextDisplayer.MessageAdvanceMode.Input);

			AudioSource zoomSound = AudioController.Instance.PlaySound2D("part3_intro");

			// The camera parent drifts 7 units backwards over 16 seconds with ease-in-out while
			// Part3Finale4 plays. The Tween.Stop below cuts the drift short wherever it has
			// reached once that dialogue is dismissed.
			Vector3 backPos = Singleton<ViewManager>.Instance.CameraParent.position + Vector3.back * 7f;
			Tween.Position(Singleton<ViewManager>.Instance.CameraParent, backPos, (16f), 0f, Tween.EaseInOut);

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3Finale4", TextDisplayer.MessageAdvanceMode.Input);

			// Pixelplacement tweens are stopped by target instance id, here the camera parent's
			// transform.
			Tween.Stop(Singleton<ViewManager>.Instance.CameraParent.transform.GetInstanceID());

			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);

			FactoryManager.Instance.SetHangingLightColors(FactoryManager.Instance.HangingLight.color, GameColors.Instance.marigold);

			// The red disk is spawned here; its animator is kept for the delayed "fall" trigger
			// and for the later glitch.
			GameObject diskObj = GameObject.Instantiate(ResourceBank.Get<GameObject>("Prefabs/SpecialNodeSequences/RedDiskModel"));

			Animator diskAnim = diskObj.GetComponentInChildren<Animator>();

			yield return new WaitForSeconds(2f);

			// The zoom sound is faded only if a source was returned for it.
			if (zoomSound != null)
			{
				AudioController.Instance.FadeSourceVolume(zoomSound, 0f, 1f);
			}

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3Finale5", TextDisplayer.MessageAdvanceMode.Input);

			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Uploading, true, true);

			AudioSource uploadSound = AudioController.Instance.PlaySound3D("holomap_recharge", MixerGroup.TableObjectsSFX, P03AnimationController.Instance.transform.position, 1f, 0f, new AudioParams.Pitch(0.33f));

			yield return new WaitForSeconds(3.5f);

			Singleton<ViewManager>.Instance.SwitchToView(View.DefaultUpwards, false, false);

			FactoryScrybes scrybes = FactoryManager.Instance.Scrybes;
			scrybes.Show();
			
			yield return new WaitForSeconds(0.4f);

			// After the neck_snap trigger, the callback polls until the face reports Choking, then
			// plays the head-off sound, drops the disk and destroys the upload sound's object.
			// Nothing here waits on that callback, so the fixed 12-second wait below is what
			// leaves time for it.
			P03AnimationController.Instance.SetHeadTrigger("neck_snap");

			CustomCoroutine.WaitOnConditionThenExecute(() => P03AnimationController.Instance.CurrentFace == P03AnimationController.Face.Choking, delegate
			{
				AudioController.Instance.PlaySound3D("p03_head_off", MixerGroup.TableObjectsSFX, P03AnimationController.Instance.transform.position);
				
				diskAnim.SetTrigger("fall");

				if (uploadSound != null)
				{
					UnityEngine.Object.Destroy(uploadSound.gameObject);
				}
			});

			yield return new WaitForSeconds(12f);

			P03AnimationController.Instance.gameObject.SetActive(false);

			// Pausing stays disabled from here until just before the finale scene is activated in
			// FallSequence.
			PauseMenu.pausingDisabled = true;

			scrybes.leshy.SetEyesAnimated(true);

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3FinaleScrybes1", TextDisplayer.MessageAdvanceMode.Input);
			
			scrybes.leshy.SetEyesAnimated(false);

			scrybes.EnterOtherScrybes();
			
			yield return new WaitForSeconds(2.5f);

			// Paired +4 and -4 yaw offsets turn the view between speakers across each exchange.
			Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(0f, 4f, 0f), 0.1f);

			scrybes.magnificus.SetHeadTrigger("pensive");

			yield return DialogueLine("That was perhaps cutting it too close...", DialogueEvent.Speaker.Magnificus);

			yield return new WaitForSeconds(0.75f);

			scrybes.magnificus.SetHeadTrigger("point_brush");

			yield return DialogueLine("But now we can allow our [c:bG]Player[c:] here to reset the game.", DialogueEvent.Speaker.Magnificus);

			scrybes.magnificusArm.gameObject.SetActive(true);
			
			yield return DialogueLine("Simply use the [c:bG]New Game Card[c:] again.", DialogueEvent.Speaker.Magnificus);

			yield return new WaitForSeconds(0.5f);

			scrybes.grimora.SetHeadTrigger("lookat_folder");

			yield return DialogueLine("Oh? What is this?", DialogueEvent.Speaker.Grimora);

			Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(0f, -4f, 0f), 0.1f);
			
			scrybes.magnificus.SetHeadTrigger("point_brush");

			// Leshy looks at Grimora with the target raised 11 units above her position and set
			// back 1 unit.
			scrybes.leshy.SetLookTarget(scrybes.grimora.transform, new Vector3(0f, scrybes.grimora.transform.position.y + 11f, -1f));

			scrybes.grimora.SetHeadTrigger("grab_folder");

			yield return new WaitForSeconds(2f);

			yield return DialogueLine("Complete file access? Wonderful!", DialogueEvent.Speaker.Grimora);

			AudioController.Instance.PlaySound3D("archivist_filefolder_activate", MixerGroup.TableObjectsSFX, scrybes.grimora.transform.position);
			
			scrybes.grimora.SetHeadTrigger("open_folder");
			
			yield return new WaitForSeconds(0.5f);

			// This is awaited in full, so the file browser animation ends and its object is
			// destroyed before the deletion canvas appears.
			yield return DeleteUISequence();
			
			UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/UI/FinaleDeletionCanvas"));

			// Waits until the spawned canvas has set its static instance, so ProgressToCompletion
			// is never called on a null instance.
			yield return new WaitUntil(() => FinaleDeletionWindowManager.instance != null);
			
			FinaleDeletionWindowManager.instance.ProgressToCompletion(0.25f, 60f);

			scrybes.grimora.SetHeadTrigger("close_folder");

			yield return new WaitForSeconds(0.5f);

			Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(0f, 0f, 0f), 0.1f);

			yield return new WaitForSeconds(0.1f);
			
			GlitchOutAssetEffect.GlitchModel(scrybes.newGameCard.transform);

			scrybes.magnificusArm.SetTrigger("losecard");

			yield return new WaitForSeconds(0.75f);

			// Only occupied slots glitch, each followed by a half-second pause; three filled slots
			// add 1.5 seconds.
			foreach (ItemSlot slot in Singleton<ItemsManager>.Instance.Slots)
			{
				if (slot.Item != null)
				{
					GlitchOutAssetEffect.GlitchModel(slot.transform);

					yield return new WaitForSeconds(0.5f);
				}
			}
			
			scrybes.leshy.SetEyesAnimated(true);
			
			yield return DialogueLine("What have you done?", DialogueEvent.Speaker.Leshy, Emotion.Anger);
			
			scrybes.leshy.SetEyesAnimated(false);

			scrybes.grimora.SetHeadTrigger("folder_look");
			
			Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(0f, 4f, 0f), 0.1f);

			yield return DialogueLine("I'm afraid you've doomed us all, Grimora.", DialogueEvent.Speaker.Magnificus);

			GlitchOutAssetEffect.GlitchModel(diskAnim.transform);

			yield return new WaitForSeconds(0.15f);
			
			GlitchOutAssetEffect.GlitchModel(Singleton<TableVisualEffectsManager>.Instance.Table);

			yield return new WaitForSeconds(0.15f);

			Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(0f, -4f, 0f), 0.1f);

			scrybes.grimora.SetHeadBool("face_happy", true);

			scrybes.grimora.SetHeadTrigger("folder_gesture");

			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3FinaleGrimora", TextDisplayer.MessageAdvanceMode.Input);

			AudioController.Instance.PlaySound3D("glitch_error", MixerGroup.TableObjectsSFX, Singleton<FirstPersonController>.Instance.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall));

			// This is yielded rather than started, so the fall begins only after
			// Part3FinaleGrimora is dismissed.
			yield return FallSequence();
		}

		private IEnumerator FallSequence()
		{
			// The ocean sound source is kept so it can be faded out later, once the scene load has
			// begun.
			AudioSource oceanSound = AudioController.Instance.PlaySound2D("ocean_fall");

			Singleton<InteractionCursor>.Instance.SetHidden(true);
			Singleton<InteractionCursor>.Instance.SetEnabled(false);

			// The first tween drops the player 150 units in 4 seconds, which matches the wait that
			// follows. The second tween sinks another 1.5 units over 30 seconds, which is longer
			// than all the remaining waits, so the slow sink is still running when the scene
			// switches.
			Vector3 endPos = Singleton<FirstPersonController>.Instance.transform.position + Vector3.down * 150f;
			Tween.Position(Singleton<FirstPersonController>.Instance.transform, endPos, 4f, 0f, Tween.EaseIn);

			yield return new WaitForSeconds(4f);

			Vector3 endPos2 = Singleton<FirstPersonController>.Instance.transform.position + Vector3.down * 1.5f;
			Tween.Position(Singleton<FirstPersonController>.Instance.transform, endPos2, 30f, 0f, Tween.EaseOut);

			Singleton<CameraEffects>.Instance.ShowUnderwater();

			Singleton<FirstPersonController>.Instance.AnimController.SpawnFirstPersonAnimation("BubbleParticles");

			FactoryManager.Instance.UnderwaterScene.SetActive(true);

			yield return new WaitForSeconds(13f);

			// Passing true lets GetComponentInChildren find the displayer even while its object is
			// inactive.
			CommandLineTextDisplayer commandLineText = Singleton<UIManager>.Instance.GetComponentInChildren<CommandLineTextDisplayer>(true);
			
			commandLineText.gameObject.SetActive(true);
			
			// Waits first for a segment to start and then for it to end; checking only the second
			// condition could pass before playback begins.
			yield return new WaitUntil(() => commandLineText.PlayingSegment);
			
			yield return new WaitWhile(() => commandLineText.PlayingSegment);
			
			commandLineText.gameObject.SetActive(false);

			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(Color.black);
			
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);

			// Yields to the end of the frame so the full black screen is drawn before the load
			// starts.
			yield return new WaitForEndOfFrame();

			AsyncOperation asyncOp = SceneLoader.StartAsyncLoad("finale_grimora");

			// Activation is held back, so the scene loads during the 7.5-second wait. It switches
			// in only through CompleteAsyncLoad, after pausing is restored and Part3Completed is
			// recorded.
			asyncOp.allowSceneActivation = false;
			
			AudioController.Instance.FadeSourceVolume(oceanSound, 0f, 5.5f);

			yield return new WaitForSeconds(7.5f);

			PauseMenu.pausingDisabled = false;

			StoryEventsData.SetEventCompleted(StoryEvent.Part3Completed, false, true);
			
			SceneLoader.CompleteAsyncLoad(asyncOp);
		}

		/// <summary>
		/// Hides the cursor while a file-browser deletion animation, parented to the UI canvas,
		/// plays to the end. It then restores the cursor, destroys the browser and adds a screen
		/// glitch and a glitch sound.
		/// </summary>
		private IEnumerator DeleteUISequence()
		{
			Singleton<InteractionCursor>.Instance.SetHidden(true);

			GameObject canvas = Singleton<UIManager>.Instance.Canvas.gameObject;
			
			GameObject fileBrowserObject = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/UI/FileBrowserUI_Part3Finale"), canvas.transform, false);

			yield return fileBrowserObject.GetComponent<FileBrowserDeletionAnimation>().AnimationSequence();
			
			Singleton<InteractionCursor>.Instance.SetHidden(false);
			
			UnityEngine.Object.Destroy(fileBrowserObject);

			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.25f);
			
			AudioController.Instance.PlaySound2D("glitch", MixerGroup.TableObjectsSFX, 0.75f);
		}

		/// <summary>
		/// Wraps ShowUntilInput with jittering letters and fixed timing values, so each line waits
		/// for player input before the finale continues.
		/// </summary>
		private IEnumerator DialogueLine(string line, DialogueEvent.Speaker speaker, Emotion emotion = Emotion.Neutral)
		{
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(line, -0.25f, 0.25f, emotion, TextDisplayer.LetterAnimation.Jitter, speaker);
		}
	}
}
