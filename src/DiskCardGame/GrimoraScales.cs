/*
 * Shows the scale balance by tilting the arms and a pointer in proportion to the weight. It plays
 * a metal impact sound when a weight lands and dissolves removed weights through Part1Scales.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class GrimoraScales : Scales3D
	{
		[SerializeField]
		private Transform pointer;

		private const float ARMS_INCREMENT = 6f;

		private const float POINTER_INCREMENT = 16f;

		public override void ShowBalance(int weight, bool immediate)
		{
			// Each weight step tilts the arms 6° up to ±30° and the pointer 16° up to ±80°. Weight
			// 3 gives 18° and 48°; weight 6 gives 30° and 80°, both at their caps.
			float armsAngle = (float)weight * ARMS_INCREMENT;
			armsAngle = Mathf.Clamp(armsAngle, -30f, 30f);
			Tween.LocalRotation(rotator, Quaternion.Euler(armsAngle, rotator.localEulerAngles.y, rotator.localEulerAngles.z), 0.3f, 0f, Tween.EaseOut);
			float pointerAngle = (float)weight * POINTER_INCREMENT;
			pointerAngle = Mathf.Clamp(pointerAngle, -80f, 80f);
			Tween.LocalRotation(pointer, Quaternion.Euler(pointerAngle, 0f, 0f), 0.3f, 0f, Tween.EaseSpring);
			AudioController.Instance.PlaySound3D("scale_tick", MixerGroup.TableObjectsSFX, rotator.position, 1f, 0f, new AudioParams.Pitch(1f + (float)weight * -0.05f));
		}

		public override void PlayWeightImpactSound(string weightId = null)
		{
			AudioController.Instance.PlaySound3D("metal_drop", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, new AudioParams.Randomization(uniquePitch: true));
		}

		protected override void DestroyWeight(GameObject weight)
		{
			Part1Scales.DissolveWeight(weight);
		}
	}
}
