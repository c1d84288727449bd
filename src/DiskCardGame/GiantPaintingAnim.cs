/*
 * Stages a large painting that appears piece by piece. Start hides the frame, the moon, the dust
 * and every streak. Callers then reveal them through Show, PaintBlackStreak, PaintStarStreak and
 * PaintMoon, and each of these fades, scales or slides its piece in with Pixelplacement tweens.
 * Revealing a black streak or the moon also gives the frame a small shake. GlitchOut hides the
 * moon glow, glitches the frame and deactivates the whole object 0.2 seconds later.
 */
using Pixelplacement;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class GiantPaintingAnim : ManagedBehaviour
	{
		[SerializeField]
		private GameObject frame;

		[SerializeField]
		private SpriteRenderer moon;

		[SerializeField]
		private GameObject dustParticles;

		[SerializeField]
		private List<SpriteRenderer> blackStreaks;

		[SerializeField]
		private List<Transform> starStreakParents;

		[SerializeField]
		private List<Renderer> moonGlowRenderers;

		private void Start()
		{
			frame.SetActive(value: false);
			moon.enabled = false;
			dustParticles.SetActive(value: false);
			blackStreaks.ForEach(delegate(SpriteRenderer x)
			{
				x.gameObject.SetActive(value: false);
			});
			starStreakParents.ForEach(delegate(Transform x)
			{
				x.gameObject.SetActive(value: false);
			});
		}

		public void Show()
		{
			frame.SetActive(value: true);
			Vector3 destination = base.transform.position;
			// Lifts the painting 50 units so the tween can drop it back to its authored spot over
			// 5 seconds while the frame shakes for the same time.
			base.transform.position += Vector3.up * 50f;
			Tween.Position(base.transform, destination, 5f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, obeyTimescale: true);
			Tween.Shake(frame.transform, Vector3.zero, Vector3.one * 0.1f, 5f, 0f, Tween.LoopType.None, null, null, obeyTimescale: true);
		}

		/// <summary>
		/// index must be a valid position in blackStreaks. Each call reveals one streak.
		/// </summary>
		public void PaintBlackStreak(int index)
		{
			SpriteRenderer spriteRenderer = blackStreaks[index];
			spriteRenderer.gameObject.SetActive(true);
			Color color = spriteRenderer.color;
			// The authored colour is kept as the tween target, and alpha is zeroed first so the
			// streak fades in from transparent.
			spriteRenderer.color = new Color(color.r, color.g, color.b, 0f);
			Tween.Color(spriteRenderer, color, 0.5f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: true);
			SmallFrameShake();
		}

		public void PaintStarStreak(int index)
		{
			starStreakParents[index].gameObject.SetActive(true);
			int starIndex = 0;
			SpriteRenderer[] stars = starStreakParents[index].GetComponentsInChildren<SpriteRenderer>();
			for (int i = 0; i < stars.Length; i++)
			{
				SpriteRenderer star = stars[i];
				Vector3 destinationScale = star.transform.localScale;
				star.transform.localScale = Vector3.zero;
				// Each star grows from zero to its authored scale, delayed 0.05 seconds per star.
				// For example, the third star (starIndex 2) starts at 0.1 seconds.
				Tween.LocalScale(star.transform, destinationScale, 0.25f, starIndex * 0.05f, Tween.EaseOut, Tween.LoopType.None, null, delegate
				{
					// Once grown, the star pulses without end between its full scale and 75
					// percent of it.
					Tween.LocalScale(star.transform, destinationScale * 0.75f, 1f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong, null, null, obeyTimescale: true);
				}, obeyTimescale: true);
				starIndex++;
			}
		}

		public void PaintMoon()
		{
			SmallFrameShake();
			moon.enabled = true;
			Vector3 destination = moon.transform.position;
			// The moon starts 6 units higher and settles over 14 seconds, the same duration as the
			// glow fade-in.
			moon.transform.position += Vector3.up * 6f;
			Tween.Position(moon.transform, destination, 14f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, obeyTimescale: true);
			foreach (Renderer moonGlowRenderer in moonGlowRenderers)
			{
				moonGlowRenderer.gameObject.SetActive(value: true);
				Color color = moonGlowRenderer.material.color;
				// Uses the same fade-from-transparent approach as the black streaks, but on the
				// material's _Color shader property.
				moonGlowRenderer.material.color = new Color(color.r, color.g, color.b, 0f);
				Tween.ShaderColor(moonGlowRenderer.material, "_Color", color, 14f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, obeyTimescale: true);
			}
			dustParticles.SetActive(value: true);
		}

		public void GlitchOut()
		{
			moonGlowRenderers.ForEach(delegate(Renderer x)
			{
				x.gameObject.SetActive(value: false);
			});
			GlitchOutAssetEffect.GlitchModel(frame.transform, false, true);
			// The whole painting is deactivated 0.2 seconds after the frame glitch starts.
			CustomCoroutine.WaitThenExecute(0.2f, delegate
			{
				base.gameObject.SetActive(value: false);
			}, false);
		}

		private void SmallFrameShake()
		{
			Tween.Shake(frame.transform, Vector3.zero, Vector3.one * 0.06f, 1f, 0f, Tween.LoopType.None, null, null, obeyTimescale: true);
		}
	}
}
