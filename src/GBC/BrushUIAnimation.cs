/*
 * Drives a brush sprite that slides in from above the screen, plays a bleach or paint animation,
 * and slides away again. Callers run Show or ShowNearOpponentSlots, then yield on Bleach or Paint,
 * which start an Animator state and suspend until an animation event calls a particle keyframe
 * handler. Those handlers set the shared contactKeyframeHit flag and spawn a particle burst.
 * Sprite keyframe handlers swap the brush image mid-clip, and Hide or
 * MoveAcrossOpponentSlotsThenHide send the brush back off screen.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class BrushUIAnimation : MonoBehaviour
	{
		/// <summary>
		/// Set true by the two show methods and false by the two hide methods when their tweens
		/// start, so it gives the requested state rather than whether a tween has finished.
		/// </summary>
		public bool Shown { get; private set; }

		private void Start()
		{
			base.transform.position = OFFSCREEN_POS;
		}

		public void Show()
		{
			Shown = true;
			// Resets to the clear sprite, so a bleach or paint image left from an earlier stroke
			// stays hidden until a sprite keyframe sets one.
			brushRenderer.sprite = clearBrush;
			// Snapping to the offscreen point first makes every Show slide down from y = 8,
			// wherever the brush was left.
			base.transform.position = OFFSCREEN_POS;
			Tween.Position(base.transform, Vector2.zero, 0.3f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, true);
		}

		public void Hide()
		{
			Shown = false;
			Tween.Position(base.transform, OFFSCREEN_POS, 0.4f, 0f, Tween.EaseInStrong, Tween.LoopType.None, null, null, true);
		}

		public void ShowNearOpponentSlots()
		{
			Shown = true;
			var position = Singleton<BoardManager>.Instance.GetSlots(false)[0].transform.position;
			// The brush is parked 0.85 units left of slot 0 of GetSlots(false) and starts 2 units
			// higher, so it drops into place over 0.2 seconds.
			Vector2 targetPosition = position + (Vector3.left * 0.85f);
			base.transform.position = targetPosition + (Vector2.up * 2f);
			Tween.Position(base.transform, targetPosition, 0.2f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, true);
		}

		public void MoveAcrossOpponentSlotsThenHide()
		{
			Shown = false;
			// Index 3 marks the far end of the sweep, so the slot list must hold at least four
			// entries; the brush stops 0.85 units to its right, mirroring the left offset used
			// when showing.
			Vector2 position = Singleton<BoardManager>.Instance.GetSlots(false)[3].transform.position;
			Vector3 sweepEnd = position + (Vector2.right * 0.85f);
			Tween.Position(base.transform, sweepEnd, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			// The 0.3 second delay lets the 0.2 second sweep finish and pause briefly before the
			// brush rises 5 units.
			Tween.Position(base.transform, sweepEnd + (Vector3.up * 5f), 0.2f, 0.3f, Tween.EaseInStrong, Tween.LoopType.None, null, null, true);
		}

		public IEnumerator Bleach()
		{
			GetComponent<Animator>().Play("bleach", 0, 0f);
			// Resumes only after an animation event calls OnBleachParticlesKeyframe; without that
			// event the wait does not end.
			yield return WaitForBrushContactKeyframe();
			yield break;
		}

		public IEnumerator Paint()
		{
			GetComponent<Animator>().Play("paint", 0, 0f);
			yield return WaitForBrushContactKeyframe();
			yield break;
		}

		public void InstantiateParticles(bool isBleach, Vector2 position)
		{
			// A clone of the serialized template is activated and moved to the given point, then
			// destroyed after 3 seconds so repeated strokes do not pile up objects.
			GameObject particles = Instantiate(isBleach ? bleachParticles : paintParticles);
			particles.SetActive(true);
			particles.transform.position = position;
			Destroy(particles.gameObject, 3f);
		}

		public void SetSprite(bool isBleach)
		{
			brushRenderer.sprite = (isBleach ? bleachBrush : paintBrush);
		}

		private IEnumerator WaitForBrushContactKeyframe()
		{
			// Clearing the flag before waiting stops a hit left over from an earlier stroke from
			// ending this wait at once.
			contactKeyframeHit = false;
			yield return new WaitUntil(() => contactKeyframeHit);
			yield break;
		}

		/// <summary>
		/// Animation event; it spawns the particles at the template object's own position.
		/// </summary>
		private void OnBleachParticlesKeyframe()
		{
			contactKeyframeHit = true;
			InstantiateParticles(true, bleachParticles.transform.position);
		}

		private void OnPaintParticlesKeyframe()
		{
			contactKeyframeHit = true;
			InstantiateParticles(false, paintParticles.transform.position);
		}

		/// <summary>
		/// Animation event that swaps in the bleach image partway through the clip.
		/// </summary>
		private void OnBleachSpriteKeyframe()
		{
			SetSprite(true);
		}

		private void OnPaintSpriteKeyframe()
		{
			SetSprite(false);
		} 

		private readonly Vector2 OFFSCREEN_POS = new Vector2(0f, 8f);

		[SerializeField]
		private SpriteRenderer brushRenderer;

		[SerializeField]
		private Sprite bleachBrush;

		[SerializeField]
		private Sprite paintBrush;

		[SerializeField]
		private Sprite clearBrush;

		[SerializeField]
		private GameObject bleachParticles;

		[SerializeField]
		private GameObject paintParticles;

		private bool contactKeyframeHit;
	}
}
