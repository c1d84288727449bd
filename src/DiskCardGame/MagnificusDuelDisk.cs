/*
 * Drives a duel disk that reacts to play. Start records its position and subscribes to view
 * changes; from then on the disk slides back along Z whenever the view leaves the wizard battle
 * slots, piles or hand. Playing a card shakes the disk and flashes its emissive parts. GlitchOut
 * switches it to a glitched look only once. Start must run before any view change, because every
 * retract target is computed from the recorded position.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class MagnificusDuelDisk : Singleton<MagnificusDuelDisk>
{
	[SerializeField]
	private float retractAmountZ;

	[SerializeField]
	private List<Renderer> emissiveRenderers;

	[SerializeField]
	private List<Renderer> glitchedRenderers;

	[SerializeField]
	private List<Transform> shakingGlitchedElements;

	[SerializeField]
	[ColorUsage(true, true)]
	private Color litColor;

	/// <summary>
	/// Set once in Start. Retract targets are computed from this position rather than the current
	/// one, so repeated view changes do not add up.
	/// </summary>
	private Vector3 basePosition;

	/// <summary>
	/// Guards GlitchOut so the screen glitch, the sound and the looping shakes start only once.
	/// </summary>
	private bool glitched;

	private void Start()
	{
		basePosition = base.transform.position;
		Singleton<ViewManager>.Instance.ViewChanged += OnViewChanged;
	}

	public void OnCardPlayed()
	{
		AudioController.Instance.PlaySound3D("dueldisk_card_played", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Medium)).spatialBlend = 0.8f;
		FlashEmission();
	}

	public void GlitchOut()
	{
		if (!glitched)
		{
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.1f);
			AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 0.6f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
			foreach (Renderer glitchedRenderer in glitchedRenderers)
			{
				glitchedRenderer.enabled = false;
			}
			foreach (Transform shakingGlitchedElement in shakingGlitchedElements)
			{
				// With the Loop type each element keeps shaking, by 0.001 on every axis.
				Tween.Shake(shakingGlitchedElement, shakingGlitchedElement.localPosition, Vector3.one * 0.001f, 0.1f, 0f, Tween.LoopType.Loop);
			}
			glitched = true;
		}
	}

	public void FlashEmission()
	{
		Tween.Shake(base.transform, base.transform.localPosition, Vector3.one * 0.05f, 0.25f, 0.1f);
		foreach (Renderer emissiveRenderer in emissiveRenderers)
		{
			// Both tweens are queued at once: the first raises emission to litColor over 0.1 s,
			// and the second waits 0.25 s and then fades it to black over 2 s.
			Tween.ShaderColor(emissiveRenderer.material, "_EmissionColor", litColor, 0.1f, 0f, Tween.EaseOut);
			Tween.ShaderColor(emissiveRenderer.material, "_EmissionColor", Color.black, 2f, 0.25f, Tween.EaseOut);
		}
	}

	private void OnViewChanged(View newView, View oldView)
	{
		// The disk stays out only in the three wizard battle views; any other view retracts it.
		SetRetracted(newView != View.WizardBattleSlots && newView != View.WizardBattlePiles && newView != View.WizardBattleHand);
	}

	private void SetRetracted(bool retracted, bool immediate = false)
	{
		// For example, base z 1.0 and retractAmountZ 0.3 give a target z of 0.7 when retracted and
		// 1.0 otherwise.
		float targetZ = (retracted ? (basePosition.z - retractAmountZ) : basePosition.z);
		Vector3 targetPosition = new Vector3(basePosition.x, basePosition.y, targetZ);
		if (immediate)
		{
			base.transform.position = targetPosition;
			return;
		}
		// Stops the running tween on this transform so that a quick second view change does not
		// leave two position tweens competing.
		Tween.Stop(base.transform.GetInstanceID());
		Tween.Position(base.transform, targetPosition, 0.2f, 0f, Tween.EaseInOut);
	}
}
