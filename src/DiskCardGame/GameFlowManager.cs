/*
 * Drives the switches between the scene's top-level states (map, card battle, first-person
 * exploration and special card sequence), keeping the current state and a Transitioning flag.
 * Start picks the first state, and a run-specific special sequencer may predefine map nodes and
 * scenery or jump straight into the first node's battle. Public entry points start coroutines:
 * DoTransitionSequence runs TransitionFrom for the old state, then the sequencer's pre-transition
 * hook, then TransitionTo, then the post-transition hook. Each frame, ManagedUpdate checks whether
 * a button press should take the player from the map into first person. Subclasses hook in through
 * virtual initialization, per-state setup, ambient audio and permission overrides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class GameFlowManager : Singleton<GameFlowManager>
	{
		public GameState CurrentGameState { get; set; }

		public bool Transitioning { get; set; }

		public SpecialGameFlowSequencer SpecialSequencer { get; protected set; }

		/// <summary>
		/// Returns false when no manager instance exists, so it can be queried from scenes that
		/// lack one.
		/// </summary>
		public static bool IsCardBattle
		{
			get
			{
				return Singleton<GameFlowManager>.Instance != null && Singleton<GameFlowManager>.Instance.CurrentGameState == GameState.CardBattle;
			}
		}

		/// <summary>
		/// A get-only auto-property with no initializer, so it is null unless a subclass overrides
		/// it; Start and TransitionToFirstPerson use it as the exploration audio loop id.
		/// </summary>
		protected virtual string ExplorableAreaLoopId { get; }

		private void Start()
		{
			if (Singleton<GameMap>.Instance != null)
			{
				// The sequencer is only created when a map exists, and may come back null, in
				// which case the plain start paths below apply.
				this.SpecialSequencer = SpecialGameFlowSequencer.AddSequencerComponentForRun(base.gameObject);
				if (this.SpecialSequencer != null)
				{
					PaperGameMap.Instance.PredefinedNodes = this.SpecialSequencer.GetPredefinedMapNodes();
					PaperGameMap.Instance.PredefinedScenery = this.SpecialSequencer.GetPredefinedScenery();
					// When the first node starts at once, the intro counts as done and the
					// exploration loop fades from silence to full volume over one second.
					// Returning here skips SceneSpecificInitialization.
					if (this.TryStartFirstNode())
					{
						RunState.Run.runIntroCompleted = true;
						AudioController.Instance.SetLoopAndPlay(this.ExplorableAreaLoopId, 0, true, true);
						AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
						AudioController.Instance.SetLoopVolume(1f, 1f, 0, true);
						return;
					}
					if (this.SpecialSequencer.StartInFirstPersonMode)
					{
						this.CurrentGameState = GameState.FirstPerson3D;
						Singleton<GameMap>.Instance.HideMapImmediate();
						Singleton<ItemsManager>.Instance.SetSlotsAtEdge(true, true);
						base.StartCoroutine(this.TransitionTo(GameState.FirstPerson3D, null, true, true));
						return;
					}
				}
			}
			// Like the sequencer's first-person path, this route returns before
			// SceneSpecificInitialization, so subclass initialization runs only when the scene
			// starts on the map.
			if (this.startInFirstPerson)
			{
				this.CurrentGameState = GameState.FirstPerson3D;
				base.StartCoroutine(this.TransitionTo(GameState.FirstPerson3D, null, true, true));
				return;
			}
			this.CurrentGameState = GameState.Map;
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.Map, true);
			this.SceneSpecificInitialization();
		}

		public override void ManagedUpdate()
		{
			this.UpdateForTransitionToFirstPerson();
		}

		/// <summary>
		/// Records how far the table music has played as a fraction of the clip, e.g. 30 s into a
		/// 120 s clip gives 0.25, so TransitionFromFirstPerson can resume the ambience there. With
		/// closeMap true the full sequence runs, leaving the map alongside the entry; with false
		/// only TransitionTo runs, without setting Transitioning.
		/// </summary>
		public virtual void TransitionToFirstPerson(bool closeMap = true)
		{
			if (AudioController.Instance.BaseLoopSource.clip != null)
			{
				this.tableBGMTimeNormalized = AudioController.Instance.BaseLoopSource.time / AudioController.Instance.BaseLoopSource.clip.length;
			}
			AudioController.Instance.CrossFadeLoop(this.ExplorableAreaLoopId, 1f, 1f, 0f);
			Singleton<OpponentAnimationController>.Instance.SetExplorationMode(true);
			if (closeMap)
			{
				base.StartCoroutine(this.DoTransitionSequence(GameState.FirstPerson3D, null, true));
			}
			else
			{
				base.StartCoroutine(this.TransitionTo(GameState.FirstPerson3D, null, false, true));
			}
			// Fog fades out over one second, and the fog plane is hidden only once that fade has
			// finished.
			if (RunState.CurrentMapRegion.fogEnabled)
			{
				Singleton<CameraEffects>.Instance.TweenFogAlpha(0f, 1f);
				CustomCoroutine.WaitThenExecute(1f, delegate()
				{
					Singleton<TableVisualEffectsManager>.Instance.SetFogPlaneShown(false);
				}, false);
			}
		}

		/// <summary>
		/// Reverses TransitionToFirstPerson: resumes table ambience at the saved fraction, ends
		/// exploration mode and restores the fog plane to the region's own alpha.
		/// </summary>
		public void TransitionFromFirstPerson(bool playGametableAmbience = true)
		{
			if (playGametableAmbience)
			{
				this.PlayGameTableAmbientAudio(this.tableBGMTimeNormalized);
			}
			Singleton<OpponentAnimationController>.Instance.SetExplorationMode(false);
			Singleton<FirstPersonController>.Instance.ReturnToTableView();
			if (Singleton<ExplorableAreaManager>.Instance != null)
			{
				Singleton<ExplorableAreaManager>.Instance.TransitionToBoard(0.25f);
			}
			if (RunState.CurrentMapRegion.fogEnabled)
			{
				Singleton<TableVisualEffectsManager>.Instance.SetFogPlaneShown(true);
				Singleton<CameraEffects>.Instance.TweenFogAlpha(RunState.CurrentMapRegion.fogAlpha, 1f);
			}
		}

		/// <summary>
		/// Full sequence, including leaving the current state, the sequencer hooks and the
		/// Transitioning flag.
		/// </summary>
		public void TransitionToGameState(GameState gameState, NodeData triggeringNodeData = null)
		{
			base.StartCoroutine(this.DoTransitionSequence(gameState, triggeringNodeData, false));
		}

		/// <summary>
		/// Enters the new state directly, skipping TransitionFrom, the sequencer hooks and the
		/// Transitioning flag.
		/// </summary>
		public void StartGameStateDirect(GameState gameState, NodeData triggeringNodeData = null)
		{
			base.StartCoroutine(this.TransitionTo(gameState, triggeringNodeData, false, true));
		}

		public virtual IEnumerator PlayerLostBattleSequence(Opponent opponent)
		{
			yield break;
		}

		protected virtual void SceneSpecificInitialization()
		{
		}

		protected virtual void SceneSpecificTransitionTo(GameState gameState, bool immediate)
		{
		}

		protected virtual void PlayGameTableAmbientAudio(float audioClipTimeNormalized)
		{
		}

		/// <summary>
		/// Transitioning stays true for the whole sequence, which blocks
		/// CanTransitionToFirstPerson. When simultaneous is true, leaving runs as its own coroutine
		/// and entry starts after a fixed 0.6 s instead of waiting for it to end.
		/// </summary>
		private IEnumerator DoTransitionSequence(GameState gameState, NodeData triggeringNodeData, bool simultaneous = false)
		{
			this.Transitioning = true;
			if (simultaneous)
			{
				base.StartCoroutine(this.TransitionFrom(this.CurrentGameState));
				yield return new WaitForSeconds(0.6f);
			}
			else
			{
				yield return this.TransitionFrom(this.CurrentGameState);
			}
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PreGameStateTransition(gameState);
			}
			yield return this.TransitionTo(gameState, triggeringNodeData, false, true);
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PostGameStateTransition(gameState);
			}
			this.Transitioning = false;
			yield break;
		}

		/// <summary>
		/// States not listed here need no teardown and finish at once.
		/// </summary>
		private IEnumerator TransitionFrom(GameState gameState)
		{
			switch (gameState)
			{
			case GameState.CardBattle:
			case GameState.SpecialCardSequence:
				yield return new WaitForSeconds(0.2f);
				break;
			case GameState.Map:
				Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.MapNoDeckReview, false);
				Singleton<ExplorableAreaManager>.Instance.SetHangingLightShadowStrength(1f, 0.25f);
				yield return Singleton<GameMap>.Instance.HideMapSequence();
				yield return new WaitForSeconds(0.25f);
				break;
			// Returns the view to the table and lets any held item react to being brought back
			// before the new state starts.
			case GameState.FirstPerson3D:
				this.TransitionFromFirstPerson(true);
				if (Singleton<FirstPersonController>.Instance.ItemHolder.Holdable != null)
				{
					yield return Singleton<FirstPersonController>.Instance.ItemHolder.Holdable.OnTakenToGameTable();
				}
				break;
			}
			yield break;
		}

		/// <summary>
		/// CurrentGameState is only assigned at the end, after any waits, so during entry it still
		/// reports the previous state. unlockViewAfterTransition only matters for Map.
		/// </summary>
		protected IEnumerator TransitionTo(GameState gameState, NodeData triggeringNodeData = null, bool immediate = false, bool unlockViewAfterTransition = true)
		{
			switch (gameState)
			{
			case GameState.CardBattle:
				Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.CardGameDefault, immediate);
				if (Singleton<ItemsManager>.Instance != null)
				{
					Singleton<ItemsManager>.Instance.SetSlotsAtEdge(false, immediate);
				}
				// A node that is not CardBattleNodeData reaches StartGame as null because of the
				// as cast.
				Singleton<TurnManager>.Instance.StartGame(triggeringNodeData as CardBattleNodeData);
				break;
			case GameState.Map:
				Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.Map, false);
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				this.SceneSpecificTransitionTo(GameState.Map, immediate);
				// The run is saved every time the map state is entered.
				SaveManager.SaveToFile(true);
				yield return Singleton<GameMap>.Instance.ShowMapSequence(this.SpecialSequencer ? this.SpecialSequencer.MapUnrollSpeed : 1f);
				yield return new WaitForSeconds(0.2f);
				// Arriving back on the map while standing on the map's end node plays the
				// region-completion sequence.
				if (RunState.Run.map != null && RunState.Run.currentNodeId == RunState.Run.map.EndNode.id)
				{
					yield return PaperGameMap.Instance.CompleteRegionSequence();
				}
				if (unlockViewAfterTransition)
				{
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				}
				break;
			case GameState.FirstPerson3D:
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				this.SceneSpecificTransitionTo(GameState.FirstPerson3D, immediate);
				if (LeshyAnimationController.Instance != null)
				{
					LeshyAnimationController.Instance.LeftArm.SetHidden(true);
					LeshyAnimationController.Instance.RightArm.SetHidden(true);
				}
				if (Singleton<ExplorableAreaManager>.Instance != null)
				{
					// An immediate transition uses zero durations, so exploration is set up
					// without any visible tween.
					Singleton<ExplorableAreaManager>.Instance.TransitionToExploration(immediate ? 0f : 0.35f);
					yield return new WaitForSeconds(immediate ? 0f : 0.2f);
				}
				Singleton<ViewManager>.Instance.SwitchToView(View.FirstPerson, immediate, false);
				Singleton<FirstPersonController>.Instance.DoTweenOnEnable = !immediate;
				Singleton<FirstPersonController>.Instance.enabled = true;
				break;
			case GameState.SpecialCardSequence:
				Singleton<SpecialNodeHandler>.Instance.StartSpecialNodeSequence(triggeringNodeData as SpecialNodeData);
				break;
			}
			this.CurrentGameState = gameState;
			yield break;
		}

		/// <summary>
		/// Called only once SpecialSequencer is known to be non-null. It returns true as soon as
		/// the work is scheduled; the battle itself begins later, once MapNodeManager has an active
		/// node, using that node's data and no animation.
		/// </summary>
		private bool TryStartFirstNode()
		{
			if (this.SpecialSequencer.StartFirstNodeImmediately)
			{
				CustomCoroutine.WaitOnConditionThenExecute(() => Singleton<MapNodeManager>.Instance.ActiveNode != null, delegate()
				{
					this.CurrentGameState = GameState.CardBattle;
					if (Singleton<GameMap>.Instance != null)
					{
						Singleton<GameMap>.Instance.HideMapImmediate();
					}
					base.StartCoroutine(this.TransitionTo(GameState.CardBattle, Singleton<MapNodeManager>.Instance.ActiveNode.Data, true, true));
				});
				return true;
			}
			return false;
		}

		/// <summary>
		/// First person is allowed only from a fully unrolled map, outside a transition, once the
		/// player has learned first-person navigation.
		/// </summary>
		protected virtual bool CanTransitionToFirstPerson()
		{
			return this.CurrentGameState == GameState.Map && !this.Transitioning && ProgressionData.LearnedMechanic(MechanicsConcept.FirstPersonNavigation) && Singleton<GameMap>.Instance != null && Singleton<GameMap>.Instance.FullyUnrolled;
		}

		private void UpdateForTransitionToFirstPerson()
		{
			// Also requires the map or default view, no nodes in motion, and a press of LookDown
			// or DirDown on this frame.
			if (this.CanTransitionToFirstPerson() && (Singleton<ViewManager>.Instance.CurrentView == View.MapDefault || Singleton<ViewManager>.Instance.CurrentView == View.Default) && (Singleton<MapNodeManager>.Instance == null || !Singleton<MapNodeManager>.Instance.MovingNodes) && (InputButtons.GetButtonDown(Button.LookDown) || InputButtons.GetButtonDown(Button.DirDown)))
			{
				this.TransitionToFirstPerson(true);
			}
		}

		/// <summary>
		/// The screen goes fully black and, one frame later, the eyelid mask closes. After
		/// waitBeforeOpening the black fades over one second, the eyelids open 0.1 s later, and the
		/// cursor returns after one more second. With the default of 2 s that is about 3.1 s plus
		/// one frame.
		/// </summary>
		protected IEnumerator EyesOpeningFadeIn(float waitBeforeOpening = 2f)
		{
			Singleton<InteractionCursor>.Instance.SetHidden(true);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(Color.black);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
			yield return new WaitForEndOfFrame();
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 0f);
			yield return new WaitForSeconds(waitBeforeOpening);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 1f);
			yield return new WaitForSeconds(0.1f);
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 1f);
			yield return new WaitForSeconds(1f);
			Singleton<InteractionCursor>.Instance.SetHidden(false);
			yield break;
		}

		/// <summary>
		/// Inspector fallback, used only when no sequencer has already chosen how the scene starts.
		/// </summary>
		[SerializeField]
		private bool startInFirstPerson;

		/// <summary>
		/// Fraction of the table loop's length reached when the player last went into first person.
		/// It keeps its old value if no clip was playing.
		/// </summary>
		private float tableBGMTimeNormalized;
	}
}
