/*
 * Drives the first act's balance scale. The rotator and arrow tilt with the weight argument. An
 * eyelid pair opens as the player's weight exceeds the opponent's. Drop sounds play, and removed
 * weights are dissolved.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class Part1Scales : Scales3D
{
	[SerializeField]
	private Transform upperEyelid;

	[SerializeField]
	private Transform lowerEyelid;

	[SerializeField]
	private Transform arrow;

	private const float TICKER_INCREMENT = 6f;

	private const float EYE_INCREMENT = 7.5f;

	public static void DissolveWeight(GameObject weight)
	{
		Renderer weightRenderer = weight.GetComponent<Renderer>();
		// A weight whose material has a dissolve property is detached, taken out of physics,
		// floated up 1 to 1.5 units, dissolved and destroyed after 3 s. Any other weight is
		// destroyed at once.
		if (weightRenderer != null && weightRenderer.material.HasProperty("_DissolveAmount"))
		{
			weight.transform.parent = null;
			weight.GetComponent<Rigidbody>().useGravity = false;
			weight.GetComponent<Collider>().enabled = false;
			Tween.Position(weight.transform, weight.transform.position + Vector3.up * (Random.value * 0.5f + 1f), 0.75f, 0f, Tween.EaseOutStrong);
			Tween.ShaderFloat(weightRenderer.material, "_DissolveAmount", 1f, 0.25f + Random.value * 0.25f, Random.value * 0.25f, Tween.EaseIn);
			Object.Destroy(weight, 3f);
		}
		else
		{
			Object.Destroy(weight);
		}
	}

	public override void ShowBalance(int weight, bool immediate)
	{
		// Six degrees per point, clamped to ±30, so a weight of 5 or more reaches the limit; a
		// weight of -3 gives -18.
		float tiltAngle = (float)weight * TICKER_INCREMENT;
		tiltAngle = Mathf.Clamp(tiltAngle, -30f, 30f);
		// Pitch falls 0.05 per point: a weight of 4 plays at 0.8 and -2 at 1.1.
		AudioController.Instance.PlaySound3D("scale_tick", MixerGroup.TableObjectsSFX, rotator.position, 1f, 0f, new AudioParams.Pitch(1f + (float)weight * -0.05f));
		Tween.LocalRotation(rotator, Quaternion.Euler(0f, tiltAngle, rotator.localEulerAngles.z), 0.3f, 0f, Tween.EaseOut);
		Tween.LocalRotation(arrow, Quaternion.Euler(0f, tiltAngle, 0f), 0.3f, 0f, Tween.EaseSpring);
		// Uses the stored playerWeight and opponentWeight, not the argument. Each point of lead
		// opens the eye 7.5 degrees, up to 37.5. A lead of 2 gives lower 8 and upper -2, and a
		// deficit keeps the eye shut.
		float eyeOpenAngle = (float)(playerWeight - opponentWeight) * EYE_INCREMENT;
		eyeOpenAngle = Mathf.Clamp(eyeOpenAngle, 0f, 37.5f);
		Tween.LocalRotation(lowerEyelid, new Vector3(23f - eyeOpenAngle, 0f, 0f), 0.3f, 0f, Tween.EaseOut);
		Tween.LocalRotation(upperEyelid, new Vector3(-17f + eyeOpenAngle, 0f, 0f), 0.3f, 0f, Tween.EaseOut);
	}

	public override void PlayWeightImpactSound(string weightId = null)
	{
		string oneShotSound = "metal_drop";
		// Any weight id containing "eye", in any case, gets the eyeball drop sound.
		if (!string.IsNullOrEmpty(weightId) && weightId.ToLowerInvariant().Contains("eye"))
		{
			oneShotSound = "eyeball_drop_metal";
		}
		AudioController.Instance.PlaySound3D(oneShotSound, MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, new AudioParams.Randomization(true));
	}

	protected override void DestroyWeight(GameObject weight)
	{
		DissolveWeight(weight);
	}
}
