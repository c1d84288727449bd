/*
 * Chooses the starting island's ending from story state at Start. If any finale-chosen event is
 * set, it runs the post-battle sequence. Otherwise, if all four defeated events are set, it plays
 * static and runs the pre-battle sequence, and after the intro alone it just plays the island
 * music. The pre-battle coroutine waits until OnScrybeSelected gives a choice, records the
 * matching finale event, plays dialogue and starts the battle. The post-battle coroutine waits
 * until no encounter is running, escalates glitches, shakes and 3D reveals, fades to white, marks
 * Part2Completed and loads Part3_Cabin.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Pixelplacement;
using Random = UnityEngine.Random;
using Ibuprogames.VideoGlitchesAsset;

namespace GBC
{
    public class StartingIslandFinaleSequencer : ManagedBehaviour
    {
		[SerializeField]
		private GameObject blockingTextBox;

		[SerializeField]
		private CardBattleNPC battleNPC;

		[SerializeField]
		private List<TextChoiceVolume> selectScrybeVolumes;

		[SerializeField]
		private List<DialogueSpeaker> scrybes;

		[SerializeField]
		private GameObject commandLineText;

		[SerializeField]
		private List<GameObject> tablets2D;

		[SerializeField]
		private List<GameObject> tablets3D;

		[SerializeField]
		private GameObject poe3D;

		[SerializeField]
		private RepeatingConveyor floppyDiskConveyor;

		[SerializeField]
		private RepeatingConveyor floppyDiskConveyor2;

		[SerializeField]
		private GameObject photoDrone;

		[SerializeField]
		private VideoGlitchBlackWhiteDistortion blackWhiteDistortion;

		/// <summary>
		/// Sprites listed here are switched by hand because the scene search in
		/// SwitchBackgroundSprites only finds active objects.
		/// </summary>
		[SerializeField]
		private List<StartingIslandSwitchingSprite> disabledSwitchingSprites = new List<StartingIslandSwitchingSprite>();

        /// <summary>
        /// -1 means no choice yet; the value also indexes scrybes, and the switch maps 0 to 3 to
        /// the Grimora, Leshy, P03 and Magnificus finales.
        /// </summary>
        private int selectedScrybe = -1;

		private void Start()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.GBCUndeadFinaleChosen) ||
			StoryEventsData.EventCompleted(StoryEvent.GBCNatureFinaleChosen) ||
			StoryEventsData.EventCompleted(StoryEvent.GBCTechFinaleChosen) ||
			StoryEventsData.EventCompleted(StoryEvent.GBCWizardFinaleChosen))
			{
				StartCoroutine(PostBattleFinaleSequence());
			}
			else if (
			StoryEventsData.EventCompleted(StoryEvent.GBCGrimoraDefeated) &&
			StoryEventsData.EventCompleted(StoryEvent.GBCLeshyDefeated) &&
			StoryEventsData.EventCompleted(StoryEvent.GBCPoeDefeated) &&
			StoryEventsData.EventCompleted(StoryEvent.GBCMagnificusDefeated))
			{
				AudioController.Instance.SetLoopAndPlay("static");
				AudioController.Instance.SetLoopVolumeImmediate(1f);
				StartCoroutine(PreBattleFinaleSequence());
			}
			else if (StoryEventsData.EventCompleted(StoryEvent.GBCIntroCompleted))
			{
				AudioController.Instance.SetLoopAndPlay("gbc_starting_island");
				AudioController.Instance.SetLoopVolumeImmediate(0.8f);
			}
		}

		public void OnScrybeSelected(int scrybeIndex)
		{
			// A value of 0 or more releases the WaitUntil in PreBattleFinaleSequence.
			selectedScrybe = scrybeIndex;
		}

		private IEnumerator PreBattleFinaleSequence()
		{
			// The player walks up 0.7 and is then frozen for the opening shake.
			yield return Singleton<PlayerMovementController>.Instance.AutoMove(Vector2.up * 0.7f);

			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			yield return new WaitForSeconds(1.25f);

			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.GBCSFX, 0.75f);
			Singleton<CameraEffects>.Instance.Shake(0.02f, 0.3f);
			blockingTextBox.SetActive(true);
			// Movement comes back so the player can walk into a selection volume while the
			// blocking text box is shown.
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			selectScrybeVolumes.ForEach(x => x.gameObject.SetActive(true));
			yield return new WaitUntil(() => selectedScrybe >= 0);

			blockingTextBox.SetActive(false);
			selectScrybeVolumes.ForEach(x => x.gameObject.SetActive(false));
			// Control is taken away again for the rest of the sequence, which leads straight into
			// the battle.
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);

			yield return new WaitForSeconds(0.25f);

			yield return Singleton<PlayerMovementController>.Instance.AutoMove(Vector2.down * 0.2f);

			yield return new WaitForSeconds(0.05f);

			Singleton<PlayerMovementController>.Instance.Anim.SetDirection(LookDirection.North);

			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			yield return new WaitForSeconds(0.75f);

			Singleton<CameraEffects>.Instance.Shake(0.025f, 1.5f);
			// Both the scenery swap and the falling sound happen under a 1.5 second shake.
			SwitchBackgroundSprites();
			AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.GBCSFX, 0.5f);
			AudioController.Instance.PlaySound2D("player_falling", MixerGroup.GBCSFX, 0.5f);
			yield return new WaitForSeconds(3f);

			scrybes[selectedScrybe].gameObject.SetActive(true);
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.GBCSFX, 0.75f);
			Singleton<CameraEffects>.Instance.Shake(0.02f, 0.5f);
			yield return new WaitForSeconds(1f);

			// Holds the dialogue prefix; "1" and "2" are added to it for the two lines below.
			string dialogueId = "";
			TextBox.Style textboxStyle = TextBox.Style.Neutral;
			switch (selectedScrybe)
			{
				case 0:
				StoryEventsData.SetEventCompleted(StoryEvent.GBCUndeadFinaleChosen);
				dialogueId = "Part2FinaleGrimoraChosen";
				textboxStyle = TextBox.Style.Undead;
				break;

				case 1:
				StoryEventsData.SetEventCompleted(StoryEvent.GBCNatureFinaleChosen);
				dialogueId = "Part2FinaleLeshyChosen";
				textboxStyle = TextBox.Style.Nature;
				break;

				case 2:
				StoryEventsData.SetEventCompleted(StoryEvent.GBCTechFinaleChosen);
				dialogueId = "Part2FinaleP03Chosen";
				textboxStyle = TextBox.Style.Tech;
				break;

				case 3:
				StoryEventsData.SetEventCompleted(StoryEvent.GBCWizardFinaleChosen);
				dialogueId = "Part2FinaleMagnificusChosen";
				textboxStyle = TextBox.Style.Magic;
				break;
			}

			yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(dialogueId + "1", textboxStyle, scrybes[selectedScrybe], null, TextBox.ScreenPosition.ForceTop);

			// Index 2 is the P03 choice. Any other choice makes scrybes[2] glitch in, lets the
			// chosen scrybe speak its second line, glitches the chosen scrybe away, and has
			// scrybes[2] speak the removal line.
			if (selectedScrybe != 2)
			{
				yield return new WaitForSeconds(0.25f);

				AudioController.Instance.PlaySound2D("glitch");
				Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.3f);
				scrybes[2].gameObject.SetActive(true);
				yield return new WaitForSeconds(1f);

				yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(dialogueId + "2", textboxStyle, scrybes[selectedScrybe], null, TextBox.ScreenPosition.ForceTop);

				AudioController.Instance.PlaySound2D("glitch");
				Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.3f);
				scrybes[selectedScrybe].gameObject.SetActive(false);
				yield return new WaitForSeconds(1f);

				yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("Part2FinaleScrybeRemoved", TextBox.Style.Tech, scrybes[2], null, TextBox.ScreenPosition.ForceTop);
			}

			battleNPC.TryStartEncounter();
		}

		private IEnumerator PostBattleFinaleSequence()
		{
			PauseMenu.pausingDisabled = true;
			// Sets the flag again once no encounter is occurring, so pausing is off both during
			// and after the battle.
			CustomCoroutine.WaitOnConditionThenExecute(() => !GBCEncounterManager.Instance.EncounterOccurring, () =>
			{
				PauseMenu.pausingDisabled = true;
			});

			SwitchBackgroundSprites();
			scrybes[2].gameObject.SetActive(true);
			// A duration of float.MaxValue keeps the glitch and shake going until StopShake or a
			// later call replaces them.
			Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, float.MaxValue);
			Singleton<CameraEffects>.Instance.Shake(0.01f, float.MaxValue);

			yield return new WaitUntil(() => !GBCEncounterManager.Instance.EncounterOccurring);
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);

			AudioSource glitchSound = AudioController.Instance.PlaySound2D("glitch_escalation");
			glitchSound.gameObject.name = "GlitchTransitionSound";
			// The glitch sound is renamed and kept across scene loads so it carries on into
			// Part3_Cabin, fading in from silence to full volume over one second.
			DontDestroyOnLoad(glitchSound.gameObject);
			glitchSound.volume = 0f;
			AudioController.Instance.FadeSourceVolume(glitchSound, 1f, 1f);
			yield return new WaitForSeconds(0.5f);
			AudioController.Instance.FadeOutLoop(1f, 1);
			yield return new WaitForSeconds(1.5f);

			commandLineText.SetActive(true);
			yield return new WaitForSeconds(2f);
			scrybes[2].gameObject.SetActive(false);
			poe3D.gameObject.SetActive(true);

			// Each stage stops the shake, pauses 0.3 seconds and restarts it stronger: 0.02, then
			// 0.03, then 0.04.
			Singleton<CameraEffects>.Instance.StopShake();
			yield return new WaitForSeconds(0.3f);
			Singleton<CameraEffects>.Instance.Shake(0.02f, float.MaxValue);
			yield return new WaitForSeconds(2f);

			Singleton<CameraEffects>.Instance.StopShake();
			yield return new WaitForSeconds(0.3f);
			Singleton<CameraEffects>.Instance.Shake(0.03f, float.MaxValue);
			// 2D and 3D tablets are paired by index, so tablets3D needs at least as many entries
			// as tablets2D; one pair swaps every 0.33 seconds.
			for (int i = 0; i < tablets2D.Count; i++)
			{
				tablets2D[i].gameObject.SetActive(false);
				tablets3D[i].gameObject.SetActive(true);
				yield return new WaitForSeconds(0.33f);
			}
			yield return new WaitForSeconds(1f);

			floppyDiskConveyor.gameObject.SetActive(true);
			Singleton<CameraEffects>.Instance.StopShake();
			yield return new WaitForSeconds(0.3f);
			Singleton<CameraEffects>.Instance.Shake(0.04f, float.MaxValue);

			yield return new WaitForSeconds(1f);
			photoDrone.SetActive(true);
			yield return new WaitForSeconds(2f);

			blackWhiteDistortion.enabled = true;

			// Distortion strength ramps linearly over ten seconds, for example 0.5 at five
			// seconds. The second conveyor turns on once the timer passes four seconds, and is set
			// active again on each later frame.
			float timer = 0f;
			while (timer < 10f)
			{
				timer += Time.deltaTime;
				blackWhiteDistortion.Strength = timer / 10f;

				yield return new WaitForEndOfFrame();

				if (timer > 4f)
				{
					floppyDiskConveyor2.gameObject.SetActive(true);
				}
			}

			// After a near-white fade and a two-second wait, Part2Completed is recorded just
			// before the next scene begins loading.
			Singleton<CameraEffects>.Instance.SetFadeColor(GameColors.Instance.nearWhite);
			Singleton<CameraEffects>.Instance.FadeOut();

			yield return new WaitForSeconds(2f);

			StoryEventsData.SetEventCompleted(StoryEvent.Part2Completed);
			SceneLoader.StartAsyncLoad("Part3_Cabin");
		}

		private void SwitchBackgroundSprites()
		{
			// The listed sprites switch first, then every active one the search finds; a listed
			// sprite that is also active is set to the same finale sprite twice.
			disabledSwitchingSprites.ForEach(x => x.Switch());

			var spritesFinale = GameObject.FindObjectsOfType<StartingIslandSwitchingSprite>();
			foreach (StartingIslandSwitchingSprite sprite in spritesFinale)
			{
				sprite.Switch();
			}
		}
    }
}
