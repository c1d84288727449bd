/*
 * Runs the finale scene on top of the base flow manager. On initialization, if the player has not
 * yet reached the table, it starts them in first person with the table lights, candles and
 * gravestone zone off and plays the opening lighting sequence. Otherwise it plays the ambience
 * loop and shows the map. Free first-person movement from the map is always refused. Two public
 * coroutines are driven from elsewhere: RevealGrimoraSequence lights the table and opens the
 * gravestone area, and EndSceneSequence glitches away the table props, plays the handshake, marks
 * story events complete and loads the cabin scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class GrimoraGameFlowManager : GameFlowManager
	{
		protected override void SceneSpecificInitialization()
		{
			// Both debug flags are forced to false here, so the SetActive calls below always hide
			// those objects and the intro sequence always runs.
			this.skipIntro = false;
			this.skipTombstone = false;
			if (FinaleDeletionWindowManager.instance != null)
			{
				FinaleDeletionWindowManager.instance.ProgressToCompletion(0.4f, 500f);
			}
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, true, false);
			if (!StoryEventsData.EventCompleted(StoryEvent.GrimoraReachedTable))
			{
				if (Singleton<GameMap>.Instance != null)
				{
					Singleton<GameMap>.Instance.HideMapImmediate();
				}
				this.CurrentGameState = GameState.FirstPerson3D;
				base.StartCoroutine(this.TransitionTo(GameState.FirstPerson3D, null, true, true));
				// The hanging light, candles and gravestone zone stay off until
				// RevealGrimoraSequence switches them on.
				Singleton<ExplorableAreaManager>.Instance.HangingLight.gameObject.SetActive(this.skipTombstone);
				Singleton<ExplorableAreaManager>.Instance.HandLight.gameObject.SetActive(this.skipTombstone);
				this.gameTableCandlesParent.SetActive(this.skipTombstone);
				this.gravestoneNavZone.SetActive(this.skipTombstone);
				if (!this.skipIntro)
				{
					base.StartCoroutine(this.StartSceneSequence());
				}
				SaveManager.SaveToFile(true);
				return;
			}
			AudioController.Instance.SetLoopAndPlay("finalegrimora_ambience", 0, true, true);
			if (Singleton<GameMap>.Instance != null)
			{
				this.CurrentGameState = GameState.Map;
				base.StartCoroutine(this.TransitionTo(GameState.Map, null, true, true));
			}
		}

		protected override bool CanTransitionToFirstPerson()
		{
			return false;
		}

		/// <summary>
		/// The environment lights are switched off before the fade-in so the scene opens dark, and
		/// the player cannot move or look around. After the fade-in, each additional light is
		/// enabled one second apart following a 2.85 s pause; with three lights, control returns
		/// about 5.85 s after the eyes open.
		/// </summary>
		private IEnumerator StartSceneSequence()
		{
			this.mainEnvironmentLight.enabled = false;
			this.additionalEnvironmentLights.ForEach(delegate(Light l)
			{
				l.enabled = false;
			});
			Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = true);
			yield return base.EyesOpeningFadeIn(0.05f);
			// EyesOpeningFadeIn shows the cursor again at its end, so it is hidden once more for
			// the rest of the lighting sequence.
			Singleton<InteractionCursor>.Instance.SetHidden(true);
			AudioController.Instance.SetLoopAndPlay("finalegrimora_ambience", 0, true, true);
			this.mainEnvironmentLight.enabled = true;
			this.mainEnvironmentLight.intensity = 0f;
			yield return new WaitForSeconds(2.85f);
			foreach (Light light in this.additionalEnvironmentLights)
			{
				light.enabled = true;
				light.intensity = 0f;
				yield return new WaitForSeconds(1f);
			}
			Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = false);
			Singleton<InteractionCursor>.Instance.SetHidden(false);
			yield break;
		}

		/// <summary>
		/// Keeps the player frozen while the hanging light and the candle animations start, then
		/// plays the reveal dialogue. The gravestone zone opens only after that dialogue has been
		/// advanced.
		/// </summary>
		public IEnumerator RevealGrimoraSequence()
		{
			Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = true);
			yield return new WaitForSeconds(4f);
			Singleton<ExplorableAreaManager>.Instance.HangingLight.gameObject.SetActive(true);
			Singleton<ExplorableAreaManager>.Instance.HangingLight.intensity = 0f;
			yield return new WaitForSeconds(0.3f);
			this.gameTableCandlesParent.SetActive(true);
			// Collects the candles' animators into a list so ForEach can start the light-up
			// animation on each of them.
			List<Animator> candleAnimators = new List<Animator>(this.gameTableCandlesParent.GetComponentsInChildren<Animator>());
			candleAnimators.ForEach(delegate(Animator a)
			{
				a.Play("candle_light");
			});
			yield return new WaitForSeconds(1.5f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleGrimoraRevealed", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = false);
			this.gravestoneNavZone.SetActive(true);
			yield break;
		}

		/// <summary>
		/// The table props glitch away one after another at 0.75 s intervals before the closing
		/// dialogue and handshake. The order of the final steps matters: FinaleCryptCompleted is
		/// set, the cabin scene loads in the background, and Part3Completed is set just before that
		/// load completes.
		/// </summary>
		public IEnumerator EndSceneSequence()
		{
			FinaleDeletionWindowManager.instance.ProgressToCompletion(0.5f, 30f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			GlitchOutAssetEffect.GlitchModel(((Singleton<BoardManager>.Instance as BoardManager3D).Bell as Component).transform, false, true);
			yield return new WaitForSeconds(0.75f);
			GlitchOutAssetEffect.GlitchModel(Singleton<LifeManager>.Instance.Scales3D.transform, false, true);
			yield return new WaitForSeconds(0.75f);
			Singleton<RuleBookController>.Instance.SetShown(false, true);
			if (Singleton<TableRuleBook>.Instance != null)
			{
				GlitchOutAssetEffect.GlitchModel(Singleton<TableRuleBook>.Instance.transform, false, true);
			}
			yield return new WaitForSeconds(0.75f);
			if (this.stinkbug != null)
			{
				UnityEngine.Object.Destroy(this.stinkbug);
			}
			(Singleton<ResourcesManager>.Instance as Part1ResourcesManager).GlitchOutBoneTokens();
			GlitchOutAssetEffect.GlitchModel(Singleton<TableVisualEffectsManager>.Instance.Table.transform, false, true);
			yield return new WaitForSeconds(0.75f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GrimoraFinaleEnd", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			GrimoraAnimationController.Instance.SetHeadTrigger("offer_handshake");
			yield return new WaitForSeconds(2.5f);
			yield return GrimoraAnimationController.Instance.WaitForHandshake();
			Singleton<TableVisualEffectsManager>.Instance.StopDustParticlesEmission();
			GrimoraAnimationController.Instance.SetHeadBool("face_disappointed", false);
			GrimoraAnimationController.Instance.SetHeadBool("face_happy", true);
			base.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("It is time to rest.", 3f, 0f, Emotion.Curious, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null));
			yield return new WaitForSeconds(1.5f);
			Singleton<ViewManager>.Instance.OffsetFOV(-10f, 0.2f, true);
			GrimoraAnimationController.Instance.SetHeadTrigger("accept_handshake");
			yield return new WaitForSeconds(6f);
			Singleton<InteractionCursor>.Instance.SetEnabled(false);
			Singleton<InteractionCursor>.Instance.SetHidden(true);
			CommandLineTextDisplayer commandLineText = Singleton<UIManager>.Instance.GetComponentInChildren<CommandLineTextDisplayer>(true);
			commandLineText.gameObject.SetActive(true);
			// First waits for the command-line text to begin a segment, then for it to finish, so
			// the sequence cannot move on before the text has started.
			yield return new WaitUntil(() => commandLineText.PlayingSegment);
			yield return new WaitWhile(() => commandLineText.PlayingSegment);
			commandLineText.gameObject.SetActive(false);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 5f);
			yield return new WaitForEndOfFrame();
			StoryEventsData.SetEventCompleted(StoryEvent.FinaleCryptCompleted, false, true);
			AsyncOperation asyncOp = SceneLoader.StartAsyncLoad("Part1_Cabin");
			// Holding activation keeps the loaded scene from replacing this one until
			// CompleteAsyncLoad, which leaves three seconds for the screen to turn near-black.
			asyncOp.allowSceneActivation = false;
			yield return new WaitForSeconds(3f);
			StoryEventsData.SetEventCompleted(StoryEvent.Part3Completed, false, true);
			SceneLoader.CompleteAsyncLoad(asyncOp);
			yield break;
		}

		[SerializeField]
		private GameObject stinkbug;

		[SerializeField]
		private GameObject gameTableCandlesParent;

		[SerializeField]
		private GameObject gravestoneNavZone;

		[SerializeField]
		private Light mainEnvironmentLight;

		/// <summary>
		/// Lit one per second, in list order, by StartSceneSequence.
		/// </summary>
		[SerializeField]
		private List<Light> additionalEnvironmentLights;

		/// <summary>
		/// Both flags are reset to false in SceneSpecificInitialization before they are read.
		/// </summary>
		[Header("Debug")]
		[SerializeField]
		private bool skipIntro;

		[SerializeField]
		private bool skipTombstone;
	}
}
