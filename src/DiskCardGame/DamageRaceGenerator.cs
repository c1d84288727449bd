/*
 * Shows damage as a row of cells: each point of damage drops a weight, plays a sound and hides one
 * more cell's blocker sprite. SetShown(true) resets the count to zero, covers every cell and
 * resets the alarm pitch before ShowAddDamage is run. SetShown(false) plays the exit animation and
 * deactivates the object half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class DamageRaceGenerator : Singleton<DamageRaceGenerator>
	{
		[SerializeField]
		private AudioSource alarmAudioSource;

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private Transform dropWeightMarker;

		[SerializeField]
		private List<SpriteRenderer> cellBlockerSprites;

		private int damageTaken;

		public void SetShown(bool shown)
		{
			if (shown)
			{
				damageTaken = 0;
				UpdateCells();
				anim.gameObject.SetActive(true);
				anim.Play("enter", 0, 0f);
				SetAlarmPitch(1f);
			}
			else
			{
				anim.Play("exit", 0, 0f);
				CustomCoroutine.WaitThenExecute(0.5f, delegate
				{
					anim.gameObject.SetActive(false);
				});
			}
		}

		public IEnumerator ShowAddDamage(int amount, float waitTime)
		{
			for (int i = 0; i < amount; i++)
			{
				GameObject gameObject = WeightUtil.SpawnWeight(base.transform, dropWeightMarker.position, tweenScale: true);
				Object.Destroy(gameObject, 0.5f);
				yield return WeightUtil.DropWeight(gameObject);
				yield return new WaitForSeconds(waitTime);
				// Pitch rises 0.025 for each earlier hit, so the third drop (damageTaken 2) plays
				// at 0.95.
				AudioController.Instance.PlaySound3D("holomap_power_off", MixerGroup.TableObjectsSFX, P03AnimationController.Instance.HeadParent.position, 1f, 0f, new AudioParams.Pitch(0.9f + (float)damageTaken * 0.025f));
				damageTaken++;
				UpdateCells();
			}
		}

		public void SetAlarmPitch(float pitch)
		{
			alarmAudioSource.pitch = pitch;
		}

		private void UpdateCells()
		{
			for (int i = 0; i < cellBlockerSprites.Count; i++)
			{
				// A blocker stays shown for any cell at or past the count, so with damageTaken 2
				// only cells 0 and 1 are uncovered.
				cellBlockerSprites[i].enabled = i >= damageTaken;
			}
		}
	}
}
