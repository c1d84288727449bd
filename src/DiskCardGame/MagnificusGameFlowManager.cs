/*
 * Runs the final wizard-battle scene: an intro in which the player's and the opponent's columns
 * rise, the card battle itself, scripted interruptions during the battle, and an ending that loads
 * the next scene. Control runs OnReachedBattlefield, then RaiseColumns, then StartBattle. The
 * interruption coroutines first call WaitForBreakThenPauseBattle to freeze views, the cursor and
 * the combat bell, and later hand control back through ResumeBattle. Columns and characters are
 * moved by relative offsets, so the lowering in InitializeColumns and the raising in RaiseColumns
 * must stay matched. GiantPaintingSequence leaves time slowed until TriggerEndOfPaintingSequence
 * restores it.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class MagnificusGameFlowManager : GameFlowManager
	{
		/// <summary>
		/// Casts the shared GameFlowManager singleton with "as", so this is null whenever the
		/// active flow manager is a different subclass.
		/// </summary>
		public static MagnificusGameFlowManager Instance => Singleton<GameFlowManager>.Instance as MagnificusGameFlowManager;

		/// <summary>
		/// Activated, dropped in from above by ShowGlitchSpawner, and has its GlitchedModelSpawner
		/// component disabled when the battle ends.
		/// </summary>
		[HeaderAttribute("Scene References")] [SerializeField]
		private GameObject glitchModelSpawner;

		[SerializeField] private ParticleSystem columnSmokeParticles;
		[SerializeField] private ParticleSystem sceneDustParticles;

		/// <summary>
		/// The rotator is turned toward the painting during GiantPaintingSequence and turned back
		/// in TriggerEndOfPaintingSequence; the two columns are lowered at start, raised in the
		/// intro and glitched out at the end.
		/// </summary>
		[SerializeField] private Transform opponentColumn, opponentColumnRotator, playerColumn;

		[SerializeField] private GameObject duelDiskParent, playerHand;

		[SerializeField] private CombatBell3D combatBell;

		[SerializeField] private GameObject cardbattleParent;

		[SerializeField] private Renderer brickGroundRenderer;

		[SerializeField] private GiantPaintingAnim giantPainting;

		[SerializeField] private Transform rotatingCameraParent;

		/// <summary>
		/// Awake resets all three flags to false before it reads them.
		/// </summary>
		[HeaderAttribute("Debug")] [SerializeField]
		private bool debugBattle, skipIntro, skipWalking;

		/// <summary>
		/// Zone the player controller is placed in when skipWalking is set.
		/// </summary>
		[SerializeField] private NavigationZone3D zoneBeforeDialogue;

		/// <summary>
		/// Drop and rise distance for the opponent column and the animation controller; every
		/// column and player move is an offset by one of these heights, not an absolute position.
		/// </summary>
		private const float COLUMN_HEIGHT = 15.7f;
		/// <summary>
		/// Rise for the player column and the player. It is smaller than the 15.7 drop, so a player
		/// starting at height y ends at y - 15.7 + 14.36 = y - 1.34.
		/// </summary>
		private const float PLAYER_COLUMN_HEIGHT = 14.36f;

		private const float AUDIO_LOOP_VOLUME = 0.7f;

		/// <summary>
		/// Sets up the intro staging, starts audio on separate loop indices, advances the deletion
		/// window if one exists, then saves.
		/// </summary>
		private void Awake()
		{
			debugBattle = false;
			skipIntro = false;
			skipWalking = false;

			// Only in the full intro are the columns lowered and the bell moved off the board, so
			// that RaiseColumns can lift them later.
			if (!debugBattle && !skipIntro)
			{
				combatBell.SetBesideBoard(false, true);
				InitializeColumns();
			}

			if (skipIntro)
			{
				// The nested delays give the scene 0.1 s and then 0.5 s to settle before the
				// player is put at the raised column height and the battle starts directly.
				CustomCoroutine.WaitThenExecute(0.1f,
					() =>
					{
						TransitionFromFirstPerson(false);
						CustomCoroutine.WaitThenExecute(0.5f,
							() =>
							{
								Singleton<FirstPersonController>.Instance.transform.position =
									new Vector3(0f, PLAYER_COLUMN_HEIGHT, 0.66f);

								Singleton<ViewManager>.Instance.Controller
									.SwitchToControlMode(ViewController.ControlMode.WizardBattleDefault);
								Singleton<ViewManager>.Instance.SwitchToView(View.Default, true, true);

								StartCoroutine(StartBattle());

								// start playing music
								AudioController.Instance.SetLoopAndPlay("finalemagnificus");
								AudioController.Instance.SetLoopVolumeImmediate(AUDIO_LOOP_VOLUME);
								AudioController.Instance.SetLoopTimeNormalized(0.08f);
							});
					});
			}
			else
			{
				// The wind loop is started on loop index 1 at zero volume so that FadeInLoop
				// brings it up from silence, leaving index 0 free for the battle music.
				StartCoroutine(EyesOpeningFadeIn(2f));

				// start playing ambience
				AudioController.Instance.SetLoopAndPlay("wind_blow", 1);
				AudioController.Instance.SetLoopVolumeImmediate(0f, 1);
				AudioController.Instance.FadeInLoop(15f, 0.6f, 1);
			}

			if (skipWalking)
				Singleton<FirstPersonController>.Instance.SetZone(zoneBeforeDialogue);

			// Runs only when a deletion window manager instance exists.
			if (FinaleDeletionWindowManager.instance != null)
				FinaleDeletionWindowManager.instance.ProgressToCompletion(0.95f, 500f);

			SaveManager.SaveToFile();
		}

		/// <summary>
		/// Puts the view into the wizard-battle control mode and default view as soon as the scene
		/// is initialized.
		/// </summary>
		protected override void SceneSpecificInitialization()
		{
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.WizardBattleDefault);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, true, false);
		}

		/// <summary>
		/// Hands over from walking to the battle, then starts the chain RaiseColumns → StartBattle.
		/// </summary>
		public void OnReachedBattlefield()
		{
			TransitionFromFirstPerson(false);
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.WizardBattleDefault);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);

			StartCoroutine(RaiseColumns());
		}

		public void TriggerBattleEnd() => StartCoroutine(EndBattleAndTransition());

		/// <summary>
		/// Lowers both columns, the opponent model and the player by the same 15.7, so each
		/// character stays level with its own column.
		/// </summary>
		private void InitializeColumns()
		{
			opponentColumn.position += Vector3.down * COLUMN_HEIGHT;
			MagnificusAnimationController.Instance.transform.position += Vector3.down * COLUMN_HEIGHT;
			playerColumn.position += Vector3.down * COLUMN_HEIGHT;
			Singleton<FirstPersonController>.Instance.transform.position += Vector3.down * COLUMN_HEIGHT;
		}

		/// <summary>
		/// The wind on loop index 1 fades out while the battle music starts on index 0. Timeline
		/// after the step forward: 17.5 s of dialogue, a shake with smoke, 0.15 s, then 13 s rises.
		/// The smoke stops 11.5 s into the rise, and StartBattle waits 1 s more, so the view
		/// changes at about 12.5 s, just before the columns stop.
		/// </summary>
		private IEnumerator RaiseColumns()
		{
			// Fade out wind and fade in battle music
			AudioController.Instance.FadeOutLoop(5f, 1);
			AudioController.Instance.SetLoopAndPlay("finalemagnificus", 0, true, false);
			AudioController.Instance.SetLoopVolumeImmediate(AUDIO_LOOP_VOLUME);

			// play initial dialogue before battle starts
			StartCoroutine(Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleMagnificusIntro1",
				TextDisplayer.MessageAdvanceMode.Input));

			// The intro dialogue runs as its own coroutine, so this wait does not wait for it.
			yield return new WaitForSeconds(1f);
			// step forward a little
			Vector3 playerPos = Singleton<FirstPersonController>.Instance.transform.position;
			// Moves the player 0.66 forward in 0.1 s, the same z offset used when the intro is
			// skipped.
			Tween.Position(Singleton<FirstPersonController>.Instance.transform, playerPos + Vector3.forward * 0.66f, 0.1f,
				0f);

			yield return new WaitForSeconds(17.5f);

			// short little shake
			Singleton<CameraEffects>.Instance.Shake(0.4f, 10f);
			columnSmokeParticles.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.15f);

			// raise both columns simultaneously
			RaiseTransform(playerColumn, PLAYER_COLUMN_HEIGHT);
			RaiseTransform(Singleton<FirstPersonController>.Instance.transform, PLAYER_COLUMN_HEIGHT);
			RaiseTransform(opponentColumn, COLUMN_HEIGHT);
			RaiseTransform(MagnificusAnimationController.Instance.transform, COLUMN_HEIGHT);

			yield return new WaitForSeconds(11.5f);

			// stop smoke emission
			var smokeEmission = columnSmokeParticles.emission;
			// Only the emission rate is zeroed, so particles already emitted can still finish.
			smokeEmission.rateOverTime = 0f;

			// clear any remaining dialogue
			Singleton<TextDisplayer>.Instance.Interrupt();
			StartCoroutine(StartBattle());
		}

		/// <summary>
		/// Shows the units view, turns on the duel disk and hand, moves to the slots view, plays a
		/// locked dialogue for 5 s, brings the bell in, then starts the game.
		/// </summary>
		private IEnumerator StartBattle()
		{
			yield return new WaitForSeconds(1f);
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleUnits);

			yield return new WaitForSeconds(0.1f);
			duelDiskParent.SetActive(true);
			playerHand.SetActive(true);

			yield return new WaitForSeconds(4f);
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleSlots, false, true);

			yield return new WaitForSeconds(2f);

			// play dialogue event
			StartCoroutine(Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleMagnificusIntro2",
				TextDisplayer.MessageAdvanceMode.Input));

			// lock view until second dialogue line finishes
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;

			yield return new WaitForSeconds(5f);
			Singleton<TextDisplayer>.Instance.Interrupt();

			yield return new WaitForSeconds(0.1f);
			// combat bell easing to position
			combatBell.gameObject.SetActive(true);
			combatBell.SetBesideBoard(true, false);

			// start battle
			var encounterData = new EncounterData();
			var blueprintData = ResourceBank.Get<EncounterBlueprintData>(
				"Data/EncounterBlueprints/Finale/Magnificus_WizardBattle");
			// The opponent's turn plan comes from the fixed finale blueprint, built with an
			// argument of 10.
			encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprintData, 10);
			Singleton<TurnManager>.Instance.StartGame(encounterData, "FinaleWizardBattleSequencer");

			// StartGame only begins the turn flow, so the slots view is applied again once the
			// player's first turn begins.
			yield return new WaitUntil(() => Singleton<TurnManager>.Instance.IsPlayerTurn);
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleSlots);
		}

		/// <summary>
		/// Drops the spawner from 30 units above its resting position back down in 0.3 s. It never
		/// waits, so a caller that yields it continues in the same frame.
		/// </summary>
		public IEnumerator ShowGlitchSpawner()
		{
			glitchModelSpawner.SetActive(true);
			glitchModelSpawner.GetComponent<GlitchedModelSpawner>().PreWarm();

			// The resting position has to be saved before the offset, because the tween uses it as
			// its target.
			var position = glitchModelSpawner.transform.position;
			glitchModelSpawner.transform.position += Vector3.up * 30f;
			Tween.Position(glitchModelSpawner.transform, position, 0.3f, 0f, Tween.EaseOutStrong);

			yield break;
		}

		/// <summary>
		/// Pauses the battle at a safe point, turns the opponent toward the painting and slows time
		/// to 0.1. All waits after that use WaitForSecondsRealtime, since scaled waits would last
		/// ten times longer, and the animator is switched to unscaled time. On exit, time stays
		/// slowed and the battle stays paused until TriggerEndOfPaintingSequence runs.
		/// </summary>
		public IEnumerator GiantPaintingSequence()
		{
			// Clear any remaining dialogue
			Singleton<TextDisplayer>.Instance.Interrupt();

			// wait until after a bell has been broken so it can be replaced with the painting effect
			yield return WaitForBreakThenPauseBattle();
			// Cleared again because dialogue may have started while waiting for the break.
			Singleton<TextDisplayer>.Instance.Interrupt();
			// Pausing is re-enabled only in TriggerEndOfPaintingSequence.
			PauseMenu.pausingDisabled = true;

			// ensure rule book is closed
			Singleton<RuleBookController>.Instance.SetShown(false);

			// Rotate Magnificus to face the opposite way (where the painting will be)
			Tween.LocalRotation(opponentColumnRotator, new Vector3(0f, 181f, 0f), 2f, 0f, Tween.EaseInOut);
			// The rotator goes to 181 while the model's own local rotation goes from the 180
			// restored at the end to 0; both tweens take 2 s at normal time scale.
			Tween.LocalRotation(MagnificusAnimationController.Instance.transform, new Vector3(0f, 0f, 0f), 2f, 0f, Tween.EaseInOut);

			// This wait still runs at normal time, because time is only slowed after it.
			yield return new WaitForSeconds(2f);

			// Clear any remaining dialogue
			Singleton<TextDisplayer>.Instance.Clear();

			// Slow down time for dramatic effect
			Time.timeScale = 0.1f;
			// Without unscaled time the head brush triggers would play at a tenth of their speed,
			// out of step with the real-time streak timings.
			MagnificusAnimationController.Instance.GetComponentInChildren<Animator>().updateMode =
				AnimatorUpdateMode.UnscaledTime;
			giantPainting.Show();

			yield return new WaitForSecondsRealtime(4f);

			// "Do you not feel remorse, Luke?" after pausing
			PlayDialogueDuringPaintingSequence("Do you not feel remorse, Luke?");

			yield return new WaitForSecondsRealtime(3f);

			// Paint lines and stars
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_1");
			// Streaks 0 to 5 are painted at real-time gaps of 1.25 s for the first four and 0.75 s
			// for the last two, each paired with a head trigger that cycles through
			// brush_vertical_1 to 4.
			giantPainting.PaintBlackStreak(0);

			yield return new WaitForSecondsRealtime(1.25f);
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_2");
			giantPainting.PaintBlackStreak(1);

			yield return new WaitForSecondsRealtime(1.25f);
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_3");
			giantPainting.PaintBlackStreak(2);

			yield return new WaitForSecondsRealtime(1.25f);
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_4");
			giantPainting.PaintBlackStreak(3);

			yield return new WaitForSecondsRealtime(0.75f);
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_1");
			giantPainting.PaintBlackStreak(4);

			yield return new WaitForSecondsRealtime(0.75f);
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_2");
			giantPainting.PaintBlackStreak(5);

			// clear dialogue after streaks
			Singleton<TextDisplayer>.Instance.Interrupt();

			// "A creation erased..."
			yield return new WaitForSecondsRealtime(1.5f);
			PlayDialogueDuringPaintingSequence("A creation erased...");

			yield return new WaitForSecondsRealtime(1.5f);
			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_3");
			// The star streaks follow the same trigger cycle, with 1.5 s gaps, and end with the
			// moon.
			giantPainting.PaintStarStreak(0);
			yield return new WaitForSecondsRealtime(1.5f);

			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_4");
			giantPainting.PaintStarStreak(1);
			yield return new WaitForSecondsRealtime(1.5f);

			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_1");
			giantPainting.PaintStarStreak(2);
			yield return new WaitForSecondsRealtime(0.75f);

			MagnificusAnimationController.Instance.SetHeadTrigger("brush_vertical_2");
			giantPainting.PaintMoon();

			// clear dialogue after going through stars
			Singleton<TextDisplayer>.Instance.Interrupt();

			// "An entire world annihilated..."
			yield return new WaitForSecondsRealtime(3.5f);
			PlayDialogueDuringPaintingSequence("An entire world annihilated...");

			// The last line is not waited on for input; the coroutine simply ends 1.5 s later.
			yield return new WaitForSecondsRealtime(1.5f);
		}

		/// <summary>
		/// The dialogue is delayed 0.5 s after the painting glitch starts, with the extra true
		/// argument passed to WaitThenExecute.
		/// </summary>
		public void TriggerPaintingGlitch()
		{
			Singleton<TextDisplayer>.Instance.Interrupt();
			giantPainting.GlitchOut();
			CustomCoroutine.WaitThenExecute(0.5f,
				() => PlayDialogueDuringPaintingSequence("Nothing beautiful can last.", Emotion.Anger), true);
		}

		/// <summary>
		/// Undoes everything GiantPaintingSequence leaves behind: time scale back to 1, both
		/// rotations back to their battle values in 0.25 s, the animator back to scaled time, then
		/// ResumeBattle and pausing allowed again.
		/// </summary>
		public void TriggerEndOfPaintingSequence()
		{
			Singleton<TextDisplayer>.Instance.Interrupt();

			Time.timeScale = 1f;
			Tween.LocalRotation(opponentColumnRotator, new Vector3(0f, 0f, 0f), 0.25f, 0f, Tween.EaseInOut);
			Tween.LocalRotation(MagnificusAnimationController.Instance.transform, new Vector3(0f, 180f, 0f), 0.25f, 0f, Tween.EaseInOut);
			MagnificusAnimationController.Instance.SetHeadTrigger("idle");
			MagnificusAnimationController.Instance.GetComponentInChildren<Animator>().updateMode =
				AnimatorUpdateMode.Normal;

			ResumeBattle();
			PauseMenu.pausingDisabled = false;
		}

		/// <summary>
		/// After a safe break it plays four glitch pulses 0.5 s apart, shows a line that waits for
		/// input, switches the draw piles and the opponent to their next phase, destroys the cards
		/// on the board and resumes the battle.
		/// </summary>
		public IEnumerator MagnificusResistSequence()
		{
			yield return WaitForBreakThenPauseBattle();

			Singleton<RuleBookController>.Instance.SetShown(false);
			yield return new WaitForSeconds(0.5f);

			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("glitch_1");
			PlayGlitchSound();
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			yield return new WaitForSeconds(0.5f);
			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("glitch_2");
			PlayGlitchSound();
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			yield return new WaitForSeconds(0.5f);
			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("glitch_1");
			PlayGlitchSound();
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			yield return new WaitForSeconds(0.5f);
			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("idle");
			PlayGlitchSound();
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			yield return new WaitForSeconds(0.5f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("No! I'm not ready to die yet.", -2.5f, 0.5f,
				Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);

			// Clear player hand and board, set Magnificus deck to phase 2
			(Singleton<CardDrawPiles>.Instance as MagnificusCardDrawPiles).SwitchDeckPhase();
			(Singleton<TurnManager>.Instance.Opponent as FinaleWizardBattleOpponent).SwitchPhase();

			// The units view is shown so the cards can be seen dying.
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleUnits);

			// Occupied slots from GetSlots(true) are handled one at a time; each Die is awaited
			// before the next slot, with a glitch sound and screen pulse for each card. Empty
			// slots are skipped.
			foreach (var slot in Singleton<BoardManager>.Instance.GetSlots(true))
			{
				if (slot.Card != null)
				{
					PlayGlitchSound();
					Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

					yield return slot.Card.Die(false);
				}
			}

			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleSlots);
			ResumeBattle();
		}

		/// <summary>
		/// Keeps the camera on a rotating parent until the player's draw phase, then puts it back
		/// at its original world position with no rotation.
		/// </summary>
		public IEnumerator RotatingCameraSequence()
		{
			var fpc = Singleton<FirstPersonController>.Instance.transform;

			var originalPos = fpc.position;
			// The world position is saved before reparenting, because setting localPosition to
			// zero moves the player onto the rotating parent.
			fpc.parent = rotatingCameraParent;
			fpc.localPosition = Vector3.zero;

			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			// The view is checked each frame and the rotating view is applied again if anything
			// switched away from it; if the draw phase has already started, the loop does not run
			// at all.
			while (!Singleton<TurnManager>.Instance.IsPlayerDrawPhase)
			{
				if (Singleton<ViewManager>.Instance.CurrentView != View.WizardBattleRotating)
					Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleRotating, true, true);

				yield return new WaitForEndOfFrame();
			}

			fpc.transform.parent = null;
			fpc.position = originalPos;
			fpc.rotation = Quaternion.identity;

			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattlePiles, true, false);
			// Unlocks the view here in place of ResumeBattle.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);
		}

		/// <summary>
		/// Glitch the bell (if it's there), Magnificus's column, and the brick ground.
		/// Should be called as soon as Magnificus wants to teleport, though before the teleport actually happens
		/// </summary>
		public void TriggerMajorElementsGlitchOut()
		{
			GlitchOutAssetEffect.SwitchModelToGlitchMaterial(combatBell.transform, false);
			// Both shakes use Tween.LoopType.Loop and keep looping, so the bell and the column
			// keep shaking.
			Tween.Shake(combatBell.transform, combatBell.transform.localPosition, Vector3.one * 0.05f, 0.1f, 0f,
				Tween.LoopType.Loop);
			GlitchOutAssetEffect.SwitchModelToGlitchMaterial(opponentColumn, false);
			Tween.Shake(opponentColumn, opponentColumn.localPosition, Vector3.one * 0.05f, 0.1f, 0f, Tween.LoopType.Loop);
			GlitchOutAssetEffect.GlitchModel(brickGroundRenderer.transform, true, false);
		}

		/// <summary>
		/// Turns off looping so the current music track plays out, glitches the scene step by step,
		/// and waits for that track to end before removing the opponent. It then marks the story
		/// event complete, loads the next scene in the background with activation held back, fades
		/// to white and only then completes the load.
		/// </summary>
		private IEnumerator EndBattleAndTransition()
		{
			// kickoff effects
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			// Hiding the card battle objects first stops any further interaction with the battle.
			cardbattleParent.SetActive(false);
			AudioController.Instance.BaseLoopSource.loop = false;

			yield return new WaitForSeconds(1f);

			// stop spawning glitched models
			(glitchModelSpawner.GetComponent<GlitchedModelSpawner>()).enabled = false;

			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(0.2f);
			MagnificusAnimationController.Instance.GlitchOutBrush();
			yield return new WaitForSeconds(1f);

			Singleton<InteractionCursor>.Instance.SetHidden(true);
			// GlitchOutColumns also moves the opponent model down 15.7, so the crawling animation
			// that follows plays at the lowered height.
			yield return GlitchOutColumns();

			yield return new WaitForSeconds(0.5f);

			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("glitch_1");
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			yield return new WaitForSeconds(0.5f);
			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("glitch_2");
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);

			yield return new WaitForSeconds(0.5f);
			MagnificusAnimationController.Instance.GlitchBody();
			MagnificusAnimationController.Instance.PlayHeadAnim("glitch_crawling");
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f);
			sceneDustParticles.gameObject.SetActive(false);
			yield return new WaitForSeconds(1f);

			// Each line shows for 6 s, and the following 7 s wait (plus 1 s between the lines)
			// keeps the two lines from overlapping.
			StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("I must... still...", 6f));

			yield return new WaitForSeconds(7f);

			yield return new WaitForSeconds(1f);

			StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("Shake your hand...", 6f));

			yield return new WaitForSeconds(7f);

			// Because looping was turned off at the start, this wait ends when the music track
			// finishes.
			yield return new WaitWhile(() => AudioController.Instance.BaseLoopSource.isPlaying);
			GlitchOutAssetEffect.GlitchModel(MagnificusAnimationController.Instance.transform, false, true);
			yield return new WaitForSeconds(0.5f);

			StoryEventsData.SetEventCompleted(StoryEvent.FinaleMagnificusCompleted);

			// load next scene in background
			var asyncOp = SceneLoader.StartAsyncLoad("finale_redacted");
			// Holding activation lets the white fade play before the scene swap, which happens
			// 0.25 s after the fade starts.
			asyncOp.allowSceneActivation = false;

			yield return new WaitForSeconds(3f);

			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.brightNearWhite);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(0f);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 50f);

			yield return new WaitForSeconds(0.25f);
			SceneLoader.CompleteAsyncLoad(asyncOp);
		}


		/// <summary>
		/// Starts the dialogue and returns at once, so the painting timeline is not held up by the
		/// player's input; the default emotion is Curious.
		/// </summary>
		private void PlayDialogueDuringPaintingSequence(string message, Emotion emotion = Emotion.Curious)
		{
			StartCoroutine(Singleton<TextDisplayer>.Instance.ShowUntilInput(message, -0.25f, 0.2f, emotion,
				TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, false));
		}

		/// <summary>
		/// Waits for a point in the turn flow where the battle can be frozen, then disables the
		/// bell, the cursor and view changes and moves to the default view. Example: called during
		/// the player's combat phase, it waits until the opponent's turn, then for the next player
		/// turn and the piles view, so it can take a full opponent turn. ResumeBattle reverses
		/// these changes.
		/// </summary>
		private IEnumerator WaitForBreakThenPauseBattle()
		{
			// Clear combat bell type event waiter so it doesn't trigger
			(Singleton<BoardManager>.Instance as BoardManager3D).Bell.enabled = false; // combat bell system
			(Singleton<BoardManager>.Instance as BoardManager3D).Bell.SetEnabled(false); // animation controller system

			// If player is currently in combat phase, wait until combat phase has finished
			if (Singleton<TurnManager>.Instance.IsPlayerTurn &&
			    (Singleton<TurnManager>.Instance.PlayerPhase == TurnManager.PlayerTurnPhase.Combat ||
			     Singleton<TurnManager>.Instance.PlayerPhase == TurnManager.PlayerTurnPhase.End))
			{
				yield return new WaitUntil(() => !Singleton<TurnManager>.Instance.IsPlayerTurn);
			}

			// If Magnificus is still drawing cards, wait until player turn and view shows draw piles
			if (!Singleton<TurnManager>.Instance.IsPlayerTurn)
			{
				yield return new WaitUntil(() => Singleton<TurnManager>.Instance.IsPlayerTurn);

				yield return new WaitUntil(() =>
					Singleton<ViewManager>.Instance.CurrentView == View.WizardBattlePiles);
			}

			// If it's the player's turn, wait until Magnificus clears bell animation before locking in place
			if (Singleton<TurnManager>.Instance.IsPlayerTurn)
			{
				// Switch to default view if player was choosing slot for a card in hand
				if (Singleton<PlayerHand>.Instance.ChoosingSlot)
				{
					// Leaving slot choice sends the view back to Default; the wait that follows
					// ends when the view changes or after 1 real second, whichever comes first.
					Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);

					// Need to wait to see if Magnificus response has a card placement or not before pausing
					float startTime = Time.realtimeSinceStartup;

					yield return new WaitUntil(() =>
						Time.realtimeSinceStartup - startTime > 1f ||
						Singleton<ViewManager>.Instance.CurrentView != View.Default);
				}

				// If something triggered drawing a card (Long Elk on Point), wait
				if (Singleton<GlobalTriggerHandler>.Instance.StackSize > 0)
				{
					// Any triggered actions still on the global stack are allowed to finish first,
					// so none are left half-done during the pause.
					yield return new WaitUntil(() =>
						Singleton<GlobalTriggerHandler>.Instance.StackSize == 0);
				}
			}

			// ensure it's impossible to switch views and take cursor interactions during the break
			Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
			// RelockView covers the case where the lock is released shortly after being set here.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			StartCoroutine(RelockView());

			// put player in default view in case they're in the middle of intro sequence, so they don't fall into the void
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);

			// Gives the default view 0.1 s to take effect before the caller continues.
			yield return new WaitForSeconds(0.1f);
		}

		// Gross fix for resisted teleport messing with view locking for a while
		private IEnumerator RelockView()
		{
			// Real time is used, so the 2 s limit holds even when time is slowed. If the lock is
			// released within that time, it is set again at once; otherwise it is set again after
			// 2 s, which changes nothing.
			float startTime = Time.realtimeSinceStartup;
			yield return new WaitUntil(() =>
				Time.realtimeSinceStartup - startTime > 2f ||
				Singleton<ViewManager>.Instance.Controller.LockState != ViewLockState.Locked);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		}

		private void ResumeBattle()
		{
			// The piles view is only forced during the player's draw phase; otherwise the current
			// view is kept.
			if (Singleton<TurnManager>.Instance.IsPlayerDrawPhase)
				Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattlePiles);

			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			(Singleton<BoardManager>.Instance as BoardManager3D).Bell.enabled = true;
			(Singleton<BoardManager>.Instance as BoardManager3D).Bell.SetEnabled(true);
		}

		private IEnumerator GlitchOutColumns()
		{
			// Both columns glitch out together and the view changes 0.2 s later.
			GlitchOutAssetEffect.GlitchModel(opponentColumn, false, true);
			GlitchOutAssetEffect.GlitchModel(playerColumn, false, true);

			yield return new WaitForSeconds(0.2f);

			// Move Magnificus to lowered position
			MagnificusAnimationController.Instance.transform.position += Vector3.down * COLUMN_HEIGHT;
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleUnits, false, true);
		}

		/// <summary>
		/// toHeight is an offset added to the current position, not a target height; each move
		/// takes 13 s with ease-in-out.
		/// </summary>
		private void RaiseTransform(Transform t, float toHeight)
		{
			var position = t.position;
			Tween.Position(t, position + Vector3.up * toHeight, 13f, 0f, Tween.EaseInOut);
		}

		/// <summary>
		/// Plays the glitch sound in 2D with a small random pitch variation, so repeated pulses do
		/// not sound the same.
		/// </summary>
		private void PlayGlitchSound()
		{
			AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 0.6f, 0f,
				new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
		}
	}
}
