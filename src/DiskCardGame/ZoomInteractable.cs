/*
 * Lets the player click an object to move the camera to a marker in front of it, locking
 * first-person movement and turning until they leave. The static currentZoomInteractable holds one
 * zoom target at a time. Clicking a second one unzooms the first without moving the camera, then
 * zooms the new one. SetZoomed updates the static, fires DidZoomIn or DidZoomOut, sets the locks,
 * optionally tweens a light, and starts the Zoom coroutine. That coroutine moves the camera,
 * waits, then toggles the listed interactables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public class ZoomInteractable : CabinInteractable
	{
		private static ZoomInteractable currentZoomInteractable;

		[Title("References")]
		[SerializeField]
		protected Transform cameraPosMarker;

		[SerializeField]
		private DiscoverableObjectInteractable discoverableObjectChild;

		[Title("Lighting")]
		[SerializeField]
		private bool adjustLight;

		[ShowIf("adjustLight", true)]
		[SerializeField]
		private Light movingLight;

		[ShowIf("adjustLight", true)]
		[SerializeField]
		protected Transform lightMarker;

		protected const float ZOOM_DURATION = 0.2f;

		public Action DidZoomIn;

		public Action DidZoomOut;

		private Vector3 originalLightPos;

		[SerializeField]
		private List<MainInputInteractable> enableWhenZoomed = new List<MainInputInteractable>();

		[SerializeField]
		private List<MainInputInteractable> disableWhenZoomed = new List<MainInputInteractable>();

		public override CursorType CursorType
		{
			get
			{
				if (!PrerequisitesMet)
				{
					return CursorType.Default;
				}
				return CursorType.Zoom;
			}
		}

		/// <summary>
		/// Zoomed is derived from the static, so only the interactable that most recently zoomed in
		/// reports true.
		/// </summary>
		public bool Zoomed => currentZoomInteractable == this;

		public bool Zooming { get; private set; }

		private void Awake()
		{
			if (adjustLight)
			{
				originalLightPos = movingLight.transform.position;
			}
		}

		protected override void OnCursorSelectStart()
		{
			if (PrerequisitesMet)
			{
				if (currentZoomInteractable != null)
				{
					currentZoomInteractable.SetZoomed(zoomed: false, toAnotherZoom: true);
				}
				SetZoomed(zoomed: true);
			}
		}

		public void SetZoomed(bool zoomed, bool toAnotherZoom = false, float zoomDuration = 0.2f)
		{
			if (Zooming)
			{
				// StopAllCoroutines halts any coroutine on this component, not just Zoom. Zooming
				// stays true until the new coroutine finishes.
				StopAllCoroutines();
			}
			if (zoomed)
			{
				currentZoomInteractable = this;
				DidZoomIn?.Invoke();
			}
			else
			{
				if (currentZoomInteractable == this)
				{
					currentZoomInteractable = null;
				}
				DidZoomOut?.Invoke();
			}
			// This interactable turns itself off while zoomed and back on when zoomed out.
			SetEnabled(!zoomed);
			Singleton<FirstPersonController>.Instance.MoveLocked = zoomed;
			Singleton<FirstPersonController>.Instance.LookLocked = zoomed;
			StartCoroutine(Zoom(toAnotherZoom, zoomDuration));
			OnZoomChanged(zoomed);
			if (adjustLight)
			{
				Tween.Position(movingLight.transform, zoomed ? lightMarker.position : originalLightPos, ZOOM_DURATION, 0f, Tween.EaseInOut);
			}
		}

		protected virtual void OnZoomChanged(bool zoomedIn)
		{
		}

		private IEnumerator Zoom(bool toAnotherZoom, float zoomDuration)
		{
			Zooming = true;
			FirstPersonController.PlayLookWhooshSound();
			if (!toAnotherZoom)
			{
				// Zoomed is read when the coroutine starts, after SetZoomed has updated the
				// static, so it reflects the new state.
				if (Zoomed)
				{
					Singleton<ViewManager>.Instance.SetCameraWorldPosition(cameraPosMarker.position, zoomDuration);
					Singleton<ViewManager>.Instance.OffsetRotation(cameraPosMarker.localEulerAngles, zoomDuration);
				}
				else
				{
					Singleton<ViewManager>.Instance.OffsetPosition(Vector3.zero, zoomDuration);
					Singleton<ViewManager>.Instance.OffsetRotation(Vector3.zero, zoomDuration);
				}
				// On a handoff to another zoom there is no wait, and the lists update at once; the
				// new target's own coroutine moves the camera.
				yield return new WaitForSeconds(zoomDuration);
			}
			foreach (MainInputInteractable toEnable in enableWhenZoomed)
			{
				// Null or destroyed entries are skipped through Unity's object-to-bool conversion.
				if ((bool)toEnable)
				{
					toEnable.SetEnabled(Zoomed);
				}
			}
			foreach (MainInputInteractable toDisable in disableWhenZoomed)
			{
				if ((bool)toDisable)
				{
					toDisable.SetEnabled(!Zoomed);
				}
			}
			Zooming = false;
		}

		public override void ManagedUpdate()
		{
			// Input is ignored when not zoomed or while a child discoverable object is
			// mid-discovery.
			if (!Zoomed || ((bool)discoverableObjectChild && discoverableObjectChild.Discovering))
			{
				return;
			}
			if (InputButtons.GetButtonUp(Button.LookDown))
			{
				SetZoomed(zoomed: false);
			}
			if (InputButtons.GetButtonUp(Button.LookLeft))
			{
				// Turning away zooms out in 0.1 s, the same duration as the look tween, and then
				// turns the player.
				SetZoomed(zoomed: false, toAnotherZoom: false, 0.1f);
				Singleton<FirstPersonController>.Instance.LookLeft();
			}
			if (InputButtons.GetButtonUp(Button.LookRight))
			{
				SetZoomed(zoomed: false, toAnotherZoom: false, 0.1f);
				Singleton<FirstPersonController>.Instance.LookRight();
			}
		}
	}
}
