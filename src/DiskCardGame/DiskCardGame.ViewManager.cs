/*
 * Moves the table camera and the 3D player hand between fixed poses, one per View value.
 * GetViewInfo maps a View to a camera local position, rotation and field of view, plus a hand pose
 * for some views. SwitchToView tweens the camera parent, the pixel camera and the hand toward that
 * pose. It then raises ViewChanged, updates the tutorial control hints and only afterwards stores
 * the new CurrentView. The Offset methods read CurrentView and nudge the camera away from that
 * view's base pose, so they rely on CurrentView matching where the camera was last sent.
 */
using System;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class ViewManager : Singleton<ViewManager>
	{
		/// <summary>
		/// SwitchToView writes this only after its tweens have started and its listeners have run.
		/// Setting it from outside moves nothing, but it changes the base pose that later Offset
		/// calls and same-view checks use.
		/// </summary>
		public View CurrentView { get; set; }

		public ViewController Controller
		{
			get
			{
				return this.controller;
			}
		}

		public Transform CameraParent
		{
			get
			{
				return this.cameraParent;
			}
		}

		/// <summary>
		/// The view poses are applied as local positions of the camera parent, but this tweens its
		/// world position.
		/// </summary>
		public void SetCameraWorldPosition(Vector3 worldPos, float transitionDuration)
		{
			Tween.Position(this.cameraParent, worldPos, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		public void OffsetPosition(Vector3 cameraOffset, float transitionDuration = TRANSITION_SPEED)
		{
			// The offset is added to the view's base pose, not to where the camera is now, so
			// repeated calls don't add up. From Default at (0, 7.65, -6.86), an offset of (0, 1,
			// 0) always ends at (0, 8.65, -6.86). Vector3.zero returns the camera to the base
			// pose.
			Vector3 pos = ViewManager.GetViewInfo(this.CurrentView).camPosition + cameraOffset;
			Tween.LocalPosition(this.cameraParent, pos, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		public void OffsetRotation(Vector3 rotation, float transitionDuration)
		{
			// Example: Default's (17.4, 0, 0) plus (5, 0, 0) tweens to (22.4, 0, 0), again
			// measured from the base rotation each time.
			Vector3 rot = ViewManager.GetViewInfo(this.CurrentView).camRotation + rotation;
			Tween.LocalRotation(this.cameraParent, rot, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		public void OffsetFOV(float fovOffset, float transitionDuration, bool obeyTimescale = true)
		{
			// Example: Default's 60 with an offset of -10 tweens to 50. This method lets the
			// caller choose obeyTimescale, while the other offsets always pass true.
			float fov = ViewManager.GetViewInfo(this.CurrentView).fov + fovOffset;
			Tween.FieldOfView(this.pixelCamera, fov, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale);
		}

		public void SwitchToView(View view, bool immediate = false, bool lockAfter = false)
		{
			Transform playerHandTransform = null;
			// The hand is moved only when the hand singleton is the 3D kind; otherwise the hand
			// transform stays null and is skipped below.
			if (Singleton<PlayerHand>.Instance != null && Singleton<PlayerHand>.Instance is PlayerHand3D)
			{
				playerHandTransform = Singleton<PlayerHand>.Instance.transform;
			}
			// Switching to the view that is already current starts no tweens, plays no sound,
			// raises no event and updates no hints. Only lockAfter still takes effect.
			if (this.CurrentView != view)
			{
				// The transition takes 0.2 seconds normally and 0 for an immediate cut.
				float transTime = (!immediate) ? 0.2f : 0f;
				if (view != View.Default)
				{
					if (view == View.Default && this.CurrentView == View.Default)
					{
						transTime *= 0.8f;
					}
				}
				else if (this.CurrentView == View.Default)
				{
					transTime *= 0.8f;
				}
				ViewInfo viewInfo = ViewManager.GetViewInfo(view);
				// A view whose GetViewInfo case sets no hand pose still sends the hand to whatever
				// handPosition and handRotation the new ViewInfo holds. The hand is tweened in
				// world space, while the camera below is tweened in local space.
				if (playerHandTransform != null)
				{
					Tween.Position(playerHandTransform, viewInfo.handPosition, transTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
					Tween.Rotation(playerHandTransform, viewInfo.handRotation, transTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				}
				// The camera and FOV tweens are each skipped while their serialized reference is
				// unassigned.
				if (this.cameraParent != null)
				{
					Tween.LocalPosition(this.cameraParent, viewInfo.camPosition, transTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
					Tween.LocalRotation(this.cameraParent, viewInfo.camRotation, transTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				}
				if (this.pixelCamera != null)
				{
					Tween.FieldOfView(this.pixelCamera, viewInfo.fov, transTime, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				}
				// The whoosh plays only for an animated switch while this component is enabled.
				if (!immediate && base.enabled)
				{
					FirstPersonController.PlayLookWhooshSound();
				}
				// Listeners receive (new view, previous view). CurrentView still holds the
				// previous view at this point, because it is assigned only after the hint update.
				// The delegate is copied to a local before the null check.
				Action<View, View> viewChanged = this.ViewChanged;
				if (viewChanged != null)
				{
					viewChanged(view, this.CurrentView);
				}
				// Hints are judged on the target view.
				this.UpdateViewControlsHintsForView(view);
				this.CurrentView = view;
			}
			if (lockAfter)
			{
				// This only locks the controller; nothing in this class unlocks it.
				this.Controller.LockState = ViewLockState.Locked;
			}
		}

		/// <summary>
		/// Drives a two-stage tutorial: first looking up at the opponent queue, then looking down
		/// at the hand. Each stage acts only while its prerequisite concept is learned and its own
		/// concept is not. Once both are learned, this does nothing.
		/// </summary>
		private void UpdateViewControlsHintsForView(View view)
		{
			if (Singleton<UIManager>.Instance != null)
			{
				// Without a TurnManager, the player counts as not being in the main phase, so
				// hints only get hidden.
				bool inPlayerMainPhase = Singleton<TurnManager>.Instance != null && Singleton<TurnManager>.Instance.IsPlayerMainPhase;
				if (ProgressionData.LearnedMechanic(MechanicsConcept.OpponentQueue) && !ProgressionData.LearnedMechanic(MechanicsConcept.ViewQueue))
				{
					// Stage one: on the board during the main phase, the up button is offered.
					// Reaching the opponent queue then marks the concept learned, and any other
					// view hides the hint.
					if (view == View.Board && inPlayerMainPhase)
					{
						Singleton<UIManager>.Instance.ShowUpViewButton();
					}
					else if (view == View.OpponentQueue && inPlayerMainPhase)
					{
						// Marking ViewQueue here makes the second stage's condition true in this
						// same call. Since the view is OpponentQueue, stage two then falls through
						// to hiding the hint again.
						ProgressionData.SetMechanicLearned(MechanicsConcept.ViewQueue);
						Singleton<UIManager>.Instance.SetControlsHintShown(false, true);
					}
					else
					{
						Singleton<UIManager>.Instance.SetControlsHintShown(false, true);
					}
				}
				if (ProgressionData.LearnedMechanic(MechanicsConcept.ViewQueue) && !ProgressionData.LearnedMechanic(MechanicsConcept.ViewHand))
				{
					// Stage two: the default view in the main phase offers the down button.
					// Reaching the hand view marks ViewHand learned, and any other view hides the
					// hint.
					if (view == View.Default && inPlayerMainPhase)
					{
						Singleton<UIManager>.Instance.ShowDownViewButton();
						return;
					}
					if (view == View.Hand && inPlayerMainPhase)
					{
						ProgressionData.SetMechanicLearned(MechanicsConcept.ViewHand);
						Singleton<UIManager>.Instance.SetControlsHintShown(false, true);
						return;
					}
					Singleton<UIManager>.Instance.SetControlsHintShown(false, true);
				}
			}
		}

		/// <summary>
		/// A fresh ViewInfo is built on each call, and a View with no case here comes back exactly
		/// as new ViewInfo() leaves it. Camera positions are local to the camera parent's parent.
		/// Rotations are Euler angles in degrees, where positive x tilts the camera down.
		/// </summary>
		public static ViewInfo GetViewInfo(View view)
		{
			ViewInfo viewInfo = new ViewInfo();
			switch (view)
			{
			case View.Default:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(17.4f, 0f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.DefaultHandDown:
				// Same camera as Default, with the hand dropped 2 units below its default
				// position.
				viewInfo.handPosition = PlayerHand3D.DEFAULT_HAND_POS + Vector3.down * 2f;
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(17.4f, 0f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.DefaultUpwards:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(5f, 0f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.PeekUnderTable:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				// A steep 50 degree downward tilt with a narrower 45 FOV, and the hand hidden.
				viewInfo.camRotation = new Vector3(50f, 0f, 0f);
				viewInfo.fov = 45f;
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				break;
			case View.Hand:
				viewInfo.handPosition = new Vector3(1.15f, 4.75f, -5f);
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(25.75f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.Board:
				// Board and BoardCentered share height, depth, tilt and FOV; the centered one puts
				// x at 0 instead of 0.475. The two OpponentQueue views below differ the same way.
				viewInfo.camPosition = new Vector3(0.475f, 9.71f, -1.36f);
				viewInfo.handPosition = PlayerHand3D.DEFAULT_HAND_POS;
				viewInfo.camRotation = new Vector3(79.9f, 0f, 0f);
				viewInfo.fov = 50f;
				break;
			case View.BoardCentered:
				viewInfo.camPosition = new Vector3(0f, 9.71f, -1.36f);
				viewInfo.handPosition = PlayerHand3D.DEFAULT_HAND_POS;
				viewInfo.camRotation = new Vector3(79.9f, 0f, 0f);
				viewInfo.fov = 50f;
				break;
			case View.CardPiles:
				// Both camera and hand are yawed toward the side so the hand stays in frame with
				// the piles.
				viewInfo.handPosition = new Vector3(4.15f, 4.3f, -7.4f);
				viewInfo.handRotation = new Vector3(51f, 26f, 7f);
				viewInfo.camPosition = new Vector3(1.87f, 8.64f, -6.86f);
				viewInfo.camRotation = new Vector3(39.8f, 28f, 11.3f);
				viewInfo.fov = 45f;
				break;
			case View.OpponentQueue:
				viewInfo.camPosition = new Vector3(0.475f, 9.71f, -1.36f);
				viewInfo.camRotation = new Vector3(60f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.OpponentQueueCentered:
				viewInfo.camPosition = new Vector3(0f, 9.71f, -1.36f);
				viewInfo.camRotation = new Vector3(60f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.OpponentQueueTradePhase:
				viewInfo.camPosition = new Vector3(0.475f, 9.71f, -1.36f);
				viewInfo.camRotation = new Vector3(60f, 0f, 0f);
				viewInfo.fov = 55f;
				// Same camera as OpponentQueue, but the hand is raised to (1.65, 4.75, -2.75) and
				// tilted 75 degrees so it stays in view.
				viewInfo.handPosition = new Vector3(1.65f, 4.75f, -2.75f);
				viewInfo.handRotation = new Vector3(75f, 0f, 0f);
				break;
			case View.Scales:
				viewInfo.camPosition = new Vector3(0.34f, 7.89f, -4.8f);
				viewInfo.camRotation = new Vector3(14.96f, -22.93f, -6.647f);
				viewInfo.fov = 60f;
				break;
			case View.Consumables:
				viewInfo.camPosition = new Vector3(0.8f, 7.6f, -4.4f);
				viewInfo.camRotation = new Vector3(13f, 28f, 0f);
				viewInfo.fov = 50f;
				break;
			case View.Choices:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 8.9f, -3.2f);
				viewInfo.camRotation = new Vector3(73f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.ChoicesCloser:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 8.9f, -3.2f);
				viewInfo.camRotation = new Vector3(73f, 0f, 0f);
				// Same pose as Choices, but a 60 FOV instead of 65 makes the choices fill more of
				// the frame.
				viewInfo.fov = 60f;
				break;
			case View.DeckSelection:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 8.8f, -4f);
				viewInfo.camRotation = new Vector3(65.5f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.CardMergeSlots:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 9.3f, -3.5f);
				viewInfo.camRotation = new Vector3(43.5f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.CardMergeConfirm:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 9.83f, -3.95f);
				viewInfo.camRotation = new Vector3(51f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.StatBoostSlot:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 9f, -2.5f);
				viewInfo.camRotation = new Vector3(51f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.TotemInventory:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 8.4f, -3.7f);
				viewInfo.camRotation = new Vector3(18.3f, -19.2f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.MinigameCard:
				viewInfo.camPosition = new Vector3(0f, 7.91f, -5.56f);
				viewInfo.camRotation = new Vector3(33f, 0f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.MapCloseIn:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0.38f, 6.52f, -5.37f);
				viewInfo.camRotation = new Vector3(24.46f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.MapDefault:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0.38f, 10.5f, -4f);
				viewInfo.camRotation = new Vector3(54.5f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.MapArial:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0.38f, 11f, -0.1f);
				viewInfo.camRotation = new Vector3(82f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.HoloMapArial:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0.38f, 10f, -1f);
				viewInfo.camRotation = new Vector3(82f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.MapDeckReview:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0.38f, 11f, -0.1f);
				// Same position as MapArial, with the tilt eased from 82 to 78 degrees and the FOV
				// narrowed from 65 to 50.
				viewInfo.camRotation = new Vector3(78f, 0f, 0f);
				viewInfo.fov = 50f;
				break;
			case View.FirstPerson:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				// A zero local pose puts the camera parent at its parent's origin with no
				// rotation.
				viewInfo.camPosition = new Vector3(0f, 0f, 0f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.Candles:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(1.3f, 9.5f, -3.1f);
				viewInfo.camRotation = new Vector3(20f, 41.5f, 0f);
				viewInfo.fov = 45f;
				break;
			case View.TradingTopDown:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 9f, -2.25f);
				viewInfo.camRotation = new Vector3(85f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.OpponentTotem:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0.6f, 8.5f, -2.6f);
				viewInfo.camRotation = new Vector3(13f, 20f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.BossSkull:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(1f, 8.6f, -1.3f);
				viewInfo.camRotation = new Vector3(20f, -21f, 0f);
				viewInfo.fov = 50f;
				break;
			case View.BoneTokens:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(22f, -35f, -9f);
				viewInfo.fov = 40f;
				break;
			case View.BossCloseup:
				viewInfo.camPosition = new Vector3(0f, 7.65f, -5.15f);
				viewInfo.camRotation = new Vector3(-4f, 0f, -10f);
				viewInfo.fov = 35f;
				break;
			case View.GiantHandTable:
				viewInfo.camPosition = new Vector3(0f, 7f, -6f);
				viewInfo.camRotation = new Vector3(48.5f, 0f, 0f);
				// A 27.5 FOV gives a strongly zoomed look at the table from (0, 7, -6).
				viewInfo.fov = 27.5f;
				break;
			case View.SanctumFloorDown:
				viewInfo.camPosition = new Vector3(0.8f, -4.1f, 0.9f);
				viewInfo.camRotation = new Vector3(46f, -36f, 7f);
				viewInfo.fov = 60f;
				break;
			case View.SanctumFloorUp:
				viewInfo.camPosition = new Vector3(0.8f, -4.1f, 0.9f);
				viewInfo.camRotation = new Vector3(-8.2f, -36f, 7f);
				viewInfo.fov = 50f;
				break;
			case View.OnFloorLookingUp:
				viewInfo.camPosition = new Vector3(0f, -8f, 0f);
				// A -90 degree pitch aims the camera straight up from below the table.
				viewInfo.camRotation = new Vector3(-90f, 0f, 0f);
				viewInfo.fov = 80f;
				break;
			case View.MaskDialogue:
				viewInfo.camPosition = new Vector3(0f, 7.65f, -4.5f);
				viewInfo.camRotation = new Vector3(3f, 0f, 0f);
				viewInfo.fov = 50f;
				break;
			case View.TableStraightDown:
				viewInfo.camPosition = new Vector3(0f, 9.3f, -3.5f);
				// An 89 degree pitch looks almost straight down, and the 38 FOV keeps the frame
				// tight.
				viewInfo.camRotation = new Vector3(89f, 0f, 0f);
				viewInfo.fov = 38f;
				break;
			case View.P03Face:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 8f, -4f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				viewInfo.fov = 35f;
				break;
			case View.P03FaceClose:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 8.25f, 1f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				viewInfo.fov = 40f;
				break;
			case View.PhotographerDroneView:
				viewInfo.handPosition = PlayerHand3D.HIDDEN_HAND_POS;
				viewInfo.camPosition = new Vector3(0f, 7.55f, -2.2f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				// At 100 this is the widest FOV in the table.
				viewInfo.fov = 100f;
				break;
			case View.ScalesOnly:
				viewInfo.camPosition = new Vector3(0.2f, 7.8f, -4.8f);
				viewInfo.camRotation = new Vector3(4f, -42f, -4.5f);
				viewInfo.fov = 30f;
				break;
			case View.ConsumablesOnly:
				viewInfo.camPosition = new Vector3(0.8f, 7.6f, -4.4f);
				viewInfo.camRotation = new Vector3(18f, 51f, 5f);
				viewInfo.fov = 25f;
				break;
			case View.HandCuff:
				viewInfo.camPosition = new Vector3(0.38f, 10.5f, -5f);
				viewInfo.camRotation = new Vector3(53f, -60f, -64f);
				viewInfo.fov = 35f;
				break;
			case View.EmptyVessel:
				viewInfo.camPosition = new Vector3(2f, 7.6f, -4f);
				viewInfo.camRotation = new Vector3(16f, 27.5f, 0f);
				viewInfo.fov = 60f;
				break;
			case View.RecycleMachine:
				viewInfo.camPosition = new Vector3(2f, 7.5f, -5f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.BuildACardScreen:
				viewInfo.camPosition = new Vector3(-2f, 7f, -5f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				viewInfo.fov = 55f;
				break;
			case View.FactoryScanner:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(2f, 0f, 0f);
				viewInfo.fov = 65f;
				break;
			case View.WizardBattleUnits:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(46f, 0f, 0f);
				viewInfo.fov = 65f;
				// Each wizard battle view sets both hand position and rotation, so the hand never
				// keeps a pose left over from another view.
				viewInfo.handPosition = new Vector3(1.3f, 17f, -8f);
				viewInfo.handRotation = new Vector3(30f, 0f, 0f);
				break;
			case View.WizardBattlePiles:
				viewInfo.camPosition = new Vector3(2f, 7.6f, -7.25f);
				viewInfo.camRotation = new Vector3(60f, 40f, 2f);
				viewInfo.fov = 60f;
				viewInfo.handPosition = new Vector3(1.3f, 17f, -8f);
				viewInfo.handRotation = new Vector3(30f, 0f, 0f);
				break;
			case View.WizardBattleSlots:
				viewInfo.camPosition = ViewManager.DEFAULT_CAM_POS;
				viewInfo.camRotation = new Vector3(60f, 0f, 0f);
				viewInfo.fov = 60f;
				viewInfo.handPosition = new Vector3(1.3f, 18.2f, -8.1f);
				viewInfo.handRotation = new Vector3(70f, 0f, 0f);
				break;
			case View.WizardBattleHand:
				viewInfo.camPosition = new Vector3(0f, 7f, -8f);
				viewInfo.camRotation = new Vector3(50f, 0f, 0f);
				viewInfo.fov = 60f;
				viewInfo.handPosition = new Vector3(1.3f, 18.4f, -7f);
				viewInfo.handRotation = new Vector3(50f, 0f, 0f);
				break;
			case View.WizardBattleRotating:
				// The camera is pulled 30 units back along -z with no rotation.
				viewInfo.camPosition = new Vector3(0f, 0f, -30f);
				viewInfo.camRotation = new Vector3(0f, 0f, 0f);
				viewInfo.fov = 60f;
				viewInfo.handPosition = new Vector3(1.3f, 17f, -8f);
				viewInfo.handRotation = new Vector3(30f, 0f, 0f);
				break;
			}
			return viewInfo;
		}

		/// <summary>
		/// This is a public multicast delegate that SwitchToView invokes as (new view, previous
		/// view).
		/// </summary>
		public Action<View, View> ViewChanged;

		/// <summary>
		/// This is assigned in the inspector; SwitchToView skips the camera tweens while it is
		/// unassigned.
		/// </summary>
		[SerializeField]
		private Transform cameraParent;

		[SerializeField]
		private Camera pixelCamera;

		[SerializeField]
		private ViewController controller;

		/// <summary>
		/// This is the default duration for OffsetPosition and the same 0.2 seconds SwitchToView
		/// uses for animated switches.
		/// </summary>
		public const float TRANSITION_SPEED = 0.2f;

		/// <summary>
		/// This is the base camera position shared by Default and many other views, which then
		/// differ only in rotation, FOV or hand pose.
		/// </summary>
		private static readonly Vector3 DEFAULT_CAM_POS = new Vector3(0f, 7.65f, -6.86f);
	}
}
