/*
 * A wardrobe-themed slider. Its two arrow interactables are enabled and disabled together to gate
 * movement. It supplies the sounds, the wiggle, the attack bump and the emission glow that the
 * base slider and the track call.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class WardrobeSlider : SliderPuzzleSlider
	{
		private const float WIGGLE_DURATION = 0.05f;

		[SerializeField]
		private WardrobeSliderInteractable moveUpInteractable;

		[SerializeField]
		private WardrobeSliderInteractable moveDownInteractable;

		[SerializeField]
		private Transform mesh;

		[ColorUsage(true, true)]
		[SerializeField]
		private Color emissionColor;

		public override void SetMovementEnabled(bool movementEnabled)
		{
			moveUpInteractable.SetEnabled(movementEnabled);
			moveDownInteractable.SetEnabled(movementEnabled);
		}

		public override void PlayMovementSound()
		{
			AudioController.Instance.PlaySound3D("wardrobe_slider", MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
		}

		public override void PlayCantMoveSound()
		{
			// Uses the same clip as a successful move, but a refused move plays it at a fixed
			// lower pitch between 0.6 and 0.65.
			AudioController.Instance.PlaySound3D("wardrobe_slider", MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(0.6f, 0.65f));
		}

		public override void Wiggle()
		{
			// Tilts 2.5 degrees about world Z in a random direction over 0.05 seconds. A second
			// tween starting at 0.05 seconds then sets the rotation to a fixed (0, -90, 0), so the
			// slider must rest at that rotation for the wiggle not to shift it.
			Tween.Rotate(base.transform, new Vector3(0f, 0f, 2.5f * CustomRandom.Sign()), Space.World, 0.05f, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: false);
			Tween.Rotation(base.transform, new Vector3(0f, -90f, 0f), 0.05f, 0.05f, null, Tween.LoopType.None, null, null, obeyTimescale: false);
		}

		public override void AttackAnimation()
		{
			mesh.transform.localPosition = Vector3.zero;
			// Three chained tweens move the mesh down 0.025 over 0.1 seconds, up to +0.025 between
			// 0.1 and 0.15 seconds, then back to zero by 0.25 seconds.
			Tween.LocalPosition(mesh, new Vector3(0f, -0.025f, 0f), 0.1f, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: false);
			Tween.LocalPosition(mesh, new Vector3(0f, 0.025f, 0f), 0.05f, 0.1f, null, Tween.LoopType.None, null, null, obeyTimescale: false);
			Tween.LocalPosition(mesh, Vector3.zero, 0.1f, 0.15f, null, Tween.LoopType.None, null, null, obeyTimescale: false);
		}

		public void ToggleEmission(bool emissionOn, bool immediate = false)
		{
			// When immediate is true, a zero-length tween is used instead of setting the colour
			// directly.
			Tween.ShaderColor(mesh.GetComponent<Renderer>().material, "_EmissionColor", emissionOn ? emissionColor : Color.black, immediate ? 0f : 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: false);
		}
	}
}
