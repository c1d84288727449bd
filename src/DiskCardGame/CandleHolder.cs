/*
 * Shows the player's lives as candle flames. Awake registers the singleton and records the
 * starting local position. UpdateArmsAndFlames builds the active flame and smoke lists from the
 * serialized ones, drops index 1 when max lives are under 3, and lights flames below the current
 * life count. Blowing out a candle lowers the life count and puts out the flame at the new count,
 * so flame i stands for life i+1; replenishing relights every flame from the current count upward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class CandleHolder : Singleton<CandleHolder>
	{
		public Vector3 OriginalLocalPos { get; private set; }

		private void Awake()
		{
			Singleton<CandleHolder>.FindInstance();
			this.OriginalLocalPos = base.transform.localPosition;
		}

		private void Start()
		{
			this.UpdateArmsAndFlames();
		}

		public IEnumerator BlowOutCandleSequence(bool fromBoss = false)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Candles, false, true);
			yield return new WaitForSeconds(1f);
			// Lives drop only after the one-second camera wait. From 2 lives this leaves 1, so
			// smoke and flame index 1 are used.
			RunState.Run.playerLives--;
			if (!fromBoss)
			{
				int smokeIndex = RunState.Run.playerLives;
				// The count check keeps smokeIndex in range; smoke is skipped entirely for
				// boss-caused losses and switched off again after 20 s.
				if (this.activeSmoke != null && this.activeSmoke.Count > smokeIndex)
				{
					this.activeSmoke[smokeIndex].SetActive(true);
					CustomCoroutine.WaitThenExecute(20f, delegate
					{
						if (this.activeSmoke != null)
						{
							this.activeSmoke[smokeIndex].SetActive(false);
						}
					}, false);
				}
			}
			this.BlowOutCandle(RunState.Run.playerLives);
			yield return new WaitForSeconds(1f);
			yield break;
		}

		public IEnumerator ReplenishFlamesSequence(float waitBetweenTime = 0.25f)
		{
			for (int j = 0; j < this.activeFlames.Count; j++)
			{
				// Same as j >= playerLives. With 1 life and three active flames, flames 1 and 2
				// are relit, with the wait after each.
				if (RunState.Run.playerLives - 1 < j)
				{
					this.activeFlames[j].gameObject.SetActive(true);
					this.activeFlames[j].Play("candle_light", 0, 0f);
					yield return new WaitForSeconds(waitBetweenTime);
				}
			}
			yield break;
		}

		public IEnumerator AddExtraCandleSequence()
		{
			this.UpdateArmsAndFlames();
			this.anim.Play("add_candle");
			yield return new WaitForSeconds(1f);
			yield break;
		}

		public void UpdateArmsAndFlames()
		{
			// The extra candle shows only when max lives exceed 2.
			this.extraCandle.SetActive(RunState.Run.maxPlayerLives > 2);
			// Copies are made so removing entries never alters the serialized lists. For example,
			// with max lives 2, flames [f0, f1, f2] become [f0, f2].
			this.activeFlames = new List<Animator>(this.flames);
			this.activeSmoke = new List<GameObject>(this.smoke);
			if (RunState.Run.maxPlayerLives < 3)
			{
				this.activeFlames.Remove(this.flames[1]);
				this.activeSmoke.Remove(this.smoke[1]);
			}
			for (int i = 0; i < this.activeFlames.Count; i++)
			{
				this.activeFlames[i].gameObject.SetActive(i < RunState.Run.playerLives);
			}
		}

		private void BlowOutCandle(int livesRemaining)
		{
			// Only an empty list is guarded; livesRemaining must still be below
			// activeFlames.Count.
			if (this.activeFlames.Count > 0)
			{
				this.activeFlames[livesRemaining].Play("candle_blowout", 0, 0f);
			}
		}

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private List<Animator> flames;

		[SerializeField]
		private List<GameObject> smoke;

		[SerializeField]
		private GameObject extraCandle;

		private List<Animator> activeFlames = new List<Animator>();

		private List<GameObject> activeSmoke = new List<GameObject>();
	}
}
