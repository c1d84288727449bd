/*
 * Shows a number from 0 to 999 as three 3D digit meshes, optionally with a shake and a sound. It
 * can also mark digits as glitched, so that each time the inherited timer fires they switch to a
 * random mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class LifeTotalCounter3D : TimedBehaviour
	{
		public void ShowValue(int value, bool immediate = true)
		{
			// Clamping keeps each digit between 0 and 9, since numeralMeshes is indexed by digit
			// value; 1234 becomes 999 and -5 becomes 0. For 257: hundreds is 2, tens is
			// (257-200)/10 = 5, and ones is 257-200-50 = 7.
			value = Mathf.Clamp(value, 0, 999);
			int hundreds = value / 100;
			int tens = (value - hundreds * 100) / 10;
			int ones = value - hundreds * 100 - tens * 10;
			numerals[0].mesh = numeralMeshes[hundreds];
			numerals[1].mesh = numeralMeshes[tens];
			numerals[2].mesh = numeralMeshes[ones];
			if (!immediate)
			{
				// Cancels any running tween on this transform first, so repeated updates do not
				// stack shakes.
				Tween.Cancel(transform.GetInstanceID());
				Tween.Shake(transform, transform.localPosition, Vector3.one * 0.075f, 0.5f, 0f, Tween.LoopType.None, null, null, true);
				AudioController.Instance.PlaySound3D("stone_object_hit", MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, new AudioParams.Randomization(false), null, false).spatialBlend = 0.05f;
			}
		}

		public void GlitchNumeral(int index)
		{
			// The same index can be added more than once, and indices are never removed here, so a
			// glitched digit keeps changing.
			glitchedNumeralIndices.Add(index);
			GlitchOutAssetEffect.PlayGlitchSound(numerals[index].transform.position);
			GlitchOutAssetEffect.SwitchModelToGlitchMaterial(numerals[index].transform, true);
		}

		protected override void OnTimerReached()
		{
			foreach (int index in glitchedNumeralIndices)
			{
				// Overwrites whatever digit ShowValue last set at this index.
				numerals[index].mesh = numeralMeshes[UnityEngine.Random.Range(0, numeralMeshes.Count)];
			}
		}

		[Header("Life Counter")]
		[SerializeField]
		private List<MeshFilter> numerals = new List<MeshFilter>();

		[SerializeField]
		private List<Mesh> numeralMeshes = new List<Mesh>();

		private List<int> glitchedNumeralIndices = new List<int>();
	}
}
