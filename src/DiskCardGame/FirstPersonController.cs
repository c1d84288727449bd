/*
 * Moves and turns the first-person rig across a grid of NavigationZone3D zones in response to
 * button presses. Each ManagedUpdate reads turn input unless LookLocked. Unless MoveLocked, it
 * then fires the current zone's forward events and moves to the zone picked by the pressed
 * direction relative to LookDirection. SetZone places the rig at the zone's height, plays
 * footsteps and tweens unless immediate, then runs the zone's OnEnter and view offset.
 * LookAtDirection turns in 90-degree steps and notifies the zone. currentZone is shared by all of
 * these, and UpdateViewOffset reads it without a null check, so a zone must be set before any look
 * or move.
 */
using System;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public class FirstPersonController : Singleton<FirstPersonController>
	{
		public enum FootstepSound
		{
			Wood,
			Grass,
			Metal,
			Stone,
			Goo
		}

		[SerializeField]
		private NavigationZone3D currentZone;

		[FoldoutGroup("Audio", 0)]
		[SerializeField]
		private FootstepSound footstepSound;

		[FoldoutGroup("Audio", 0)]
		[SerializeField]
		private float footstepVolume = 1f;

		[Title("Debug")]
		public NavigationZone3D debugNavZone;

		public LookDirection debugLookDirection;

		public const float CHANGE_LOOK_DURATION = 0.1f;

		public const float CHANGE_POSITION_DURATION = 0.2f;

		public const float STANDING_HEIGHT = 9.5f;

		public FirstPersonItemHolder ItemHolder => GetComponent<FirstPersonItemHolder>();

		public FirstPersonAnimationController AnimController => GetComponent<FirstPersonAnimationController>();

		public bool MoveLocked { get; set; }

		public bool LookLocked { get; set; }

		public bool DoTweenOnEnable { private get; set; }

		public NavigationZone3D CurrentZone => currentZone;

		public LookDirection LookDirection { get; private set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			// With DoTweenOnEnable unset, enabling snaps the rig into the serialized zone; when
			// set, it walks there with footsteps and a tween.
			SetZone(currentZone, !DoTweenOnEnable);
		}

		public static void PlayLookWhooshSound()
		{
			AudioController.Instance.PlaySound2D("whoosh2", MixerGroup.None, 0.075f, 0.6f, new AudioParams.Pitch(0.2f, 0.4f));
		}

		public void ReturnToTableView()
		{
			base.enabled = false;
			Transform controllerTransform = base.transform;
			Vector3 position = Vector3.zero;
			// Tweens the rig back to the origin with zero rotation; the position takes 0.225 s and
			// the rotation 0.1 s.
			Tween.Position(controllerTransform, position, 0.225f, 0f, Tween.EaseInOut);
			Vector3 eulerAngles = Vector3.zero;
			Tween.Rotation(controllerTransform, eulerAngles, 0.1f, 0f, Tween.EaseInOut);
		}

		public override void ManagedUpdate()
		{
			if (!LookLocked)
			{
				UpdateRotation();
			}
			if (!MoveLocked)
			{
				// Events fire before the move, so they belong to the zone the player stands in
				// when pressing forward. SetZone ignores the null returned when no direction is
				// pressed or no 3D neighbour exists, so the rig stays put.
				UpdateNavigationEvents();
				SetZone(GetZoneFromInput());
			}
		}

		private void UpdateRotation()
		{
			if (InputButtons.GetButtonDown(Button.LookRight))
			{
				LookRight();
			}
			if (InputButtons.GetButtonDown(Button.LookLeft))
			{
				LookLeft();
			}
		}

		private void UpdateNavigationEvents()
		{
			// Only a forward press (LookUp or DirUp) fires events. Of those, only the ones facing
			// the current LookDirection fire, and null, disabled or empty events are skipped.
			if (!(currentZone != null) || (!InputButtons.GetButtonDown(Button.LookUp) && !InputButtons.GetButtonDown(Button.DirUp)))
			{
				return;
			}
			foreach (NavigationEvent eEvent in currentZone.events)
			{
				if (eEvent != null && eEvent.direction == LookDirection && !eEvent.disabled && eEvent.eventToTrigger != null)
				{
					eEvent.eventToTrigger();
				}
			}
		}

		private NavigationZone3D GetZoneFromInput()
		{
			// The first pressed button in this order wins. LookUp and DirUp both step forward, and
			// LookDown and DirDown both step back. DirLeft and DirRight step sideways without
			// changing LookDirection.
			if (InputButtons.GetButtonDown(Button.LookUp))
			{
				return NavigationGrid.instance.GetZoneInDirection(LookDirection, currentZone) as NavigationZone3D;
			}
			if (InputButtons.GetButtonDown(Button.LookDown))
			{
				return NavigationGrid.instance.GetZoneInDirection(GetOppositeDirection(LookDirection), currentZone) as NavigationZone3D;
			}
			if (InputButtons.GetButtonDown(Button.DirUp))
			{
				return NavigationGrid.instance.GetZoneInDirection(LookDirection, currentZone) as NavigationZone3D;
			}
			if (InputButtons.GetButtonDown(Button.DirRight))
			{
				return NavigationGrid.instance.GetZoneInDirection(GetRightOfDirection(LookDirection), currentZone) as NavigationZone3D;
			}
			if (InputButtons.GetButtonDown(Button.DirLeft))
			{
				return NavigationGrid.instance.GetZoneInDirection(GetLeftOfDirection(LookDirection), currentZone) as NavigationZone3D;
			}
			if (InputButtons.GetButtonDown(Button.DirDown))
			{
				return NavigationGrid.instance.GetZoneInDirection(GetOppositeDirection(LookDirection), currentZone) as NavigationZone3D;
			}
			return null;
		}

		public void SetZone(NavigationZone3D zone, bool immediate = false)
		{
			if (!(zone != null))
			{
				return;
			}
			currentZone = zone;
			// Example: a zone with heightOffset 1.5 puts the rig at y = 11. X and z come from the
			// zone's world position.
			Vector3 localPosition = new Vector3(zone.transform.position.x, 9.5f + zone.heightOffset, zone.transform.position.z);
			if (immediate)
			{
				base.transform.position = localPosition;
			}
			else
			{
				// Goo plays at a quarter of footstepVolume, so 0.25 at the default 1; other
				// surfaces use the full volume. The clip id is "footsteps_" plus the lower-cased
				// enum name, e.g. footsteps_grass.
				float volume = footstepVolume * ((footstepSound != FootstepSound.Goo) ? 1f : 0.25f);
				AudioController.Instance.PlaySound2D("footsteps_" + footstepSound.ToString().ToLowerInvariant(), MixerGroup.ExplorationSFX, volume, randomization: new AudioParams.Randomization(useRandomClip: true), pitch: new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
				Tween.Position(base.transform, localPosition, 0.2f, 0f, Tween.EaseInOut);
			}
			// OnEnter runs for immediate moves too, so enter events and the Entered action also
			// fire from OnEnable.
			zone.OnEnter();
			UpdateViewOffset(0.2f);
		}

		public void LookAtDirection(LookDirection dir, bool immediate = false)
		{
			LookDirection = dir;
			// Yaw is the enum value times 90, so 1 gives 90 and 3 gives 270. This matches the 0 to
			// 3 range that the wrap helpers below keep.
			float yaw = (float)dir * 90f;
			if (immediate)
			{
				base.transform.eulerAngles = new Vector3(0f, yaw, 0f);
			}
			else
			{
				PlayLookWhooshSound();
				Tween.Rotation(base.transform, new Vector3(0f, yaw, 0f), 0.1f, 0f, Tween.EaseInOut);
			}
			UpdateViewOffset(0.1f);
			if (currentZone != null)
			{
				currentZone.OnLook(dir);
			}
		}

		public void LookLeft()
		{
			LookDirection = GetLeftOfDirection(LookDirection);
			LookAtDirection(LookDirection);
		}

		public void LookRight()
		{
			LookDirection = GetRightOfDirection(LookDirection);
			LookAtDirection(LookDirection);
		}

		public void SetFootstepSound(FootstepSound sound)
		{
			footstepSound = sound;
		}

		private void UpdateViewOffset(float transitionDuration)
		{
			// Takes the first offset listed for the current direction; with none, the pitch offset
			// goes back to 0. The value goes into the x (pitch) component of the ViewManager
			// rotation offset.
			NavigationZone3D.ViewOffset viewOffset = CurrentZone.viewOffsets.Find((NavigationZone3D.ViewOffset x) => x.direction == LookDirection);
			float y = 0f;
			if (viewOffset != null)
			{
				y = viewOffset.verticalOffset;
			}
			if (Singleton<ViewManager>.Instance != null)
			{
				Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(y, 0f, 0f), transitionDuration);
			}
		}

		private LookDirection GetLeftOfDirection(LookDirection dir)
		{
			// Stepping below the lowest value wraps to West. GetRightOfDirection wraps past 3 to
			// North, so West must be 3 and North 0.
			dir--;
			if ((int)dir < 0)
			{
				dir = LookDirection.West;
			}
			return dir;
		}

		private LookDirection GetRightOfDirection(LookDirection dir)
		{
			dir++;
			if ((int)dir > 3)
			{
				dir = LookDirection.North;
			}
			return dir;
		}

		private LookDirection GetOppositeDirection(LookDirection dir)
		{
			// Adds two quarter turns modulo 4, so 3 maps to 1 and 0 maps to 2.
			int oppositeIndex = (int)dir + 2;
			return (LookDirection)(oppositeIndex % 4);
		}
	}
}
