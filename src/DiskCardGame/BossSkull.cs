/*
 * Drives the boss skull prop: it plays a sound when it appears, blows out one candle for each life
 * lost, dims its light on the last two, and leaves through either an animated exit or a quick
 * rise. Both exits end by destroying the skull's GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class BossSkull : ManagedBehaviour
	{
		public Light Light
		{
			get
			{
				return this.light;
			}
		}

		private void Start()
		{
			AudioController.Instance.PlaySound2D("boss_skull_appear", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
		}

		/// <summary>
		/// livesRemaining indexes candleSmoke and candleFlames directly, so it must be below both
		/// counts. The light and callback act only below 2, 0.055 s later: 1 sets intensity 2 and 0
		/// sets intensity 1. A call with 2 never invokes the callback.
		/// </summary>
		public void BlowOutCandle(int livesRemaining, Action blownOutCallback = null)
		{
			this.candleSmoke[livesRemaining].SetActive(true);
			this.candleFlames[livesRemaining].Play("candle_blowout", 0, 0f);
			if (livesRemaining < 2)
			{
				CustomCoroutine.WaitThenExecute(0.055f, delegate
				{
					this.light.intensity = (float)((livesRemaining == 1) ? 2 : 1);
					Action blownOutCallback2 = blownOutCallback;
					if (blownOutCallback2 == null)
					{
						return;
					}
					blownOutCallback2();
				}, false);
			}
		}

		public void PlayExitAnimation()
		{
			AudioController.Instance.PlaySound2D("boss_skull_disappear", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			// Sound plays at once, the exit animation starts at 0.2 s, and the object is destroyed
			// at 1.75 s.
			CustomCoroutine.WaitThenExecute(0.2f, delegate
			{
				this.anim.Play("exit", 0, 0f);
			}, false);
			CustomCoroutine.WaitThenExecute(1.75f, new Action(this.CleanUp), false);
		}

		public void ExitSimple()
		{
			// Rises 4 units over 0.2 s with ease-in, then destroys itself from the tween's
			// completion callback.
			Pixelplacement.Tween.Position(base.transform, base.transform.position + Vector3.up * 4f, 0.2f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, new Action(this.CleanUp), true);
		}

		public void EnterHand()
		{
			this.handAnim.gameObject.SetActive(true);
		}

		public void OnLightHandCandleKeyframe()
		{
			this.handCandle.gameObject.SetActive(true);
			this.handCandle.Play("candle_light");
		}

		private void CleanUp()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private List<Animator> candleFlames;

		[SerializeField]
		private List<GameObject> candleSmoke;

		[SerializeField]
		private Light light;

		[SerializeField]
		private Animator handAnim;

		[SerializeField]
		private Animator handCandle;
	}
}
