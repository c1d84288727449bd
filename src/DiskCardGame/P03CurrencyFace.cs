/*
 * Counts a dollar amount up or down on the face one unit at a time, with a tick sound per step and
 * the head shuddering meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class P03CurrencyFace : ManagedBehaviour
	{
		public IEnumerator ShowCurrency(int currentAmount, int newAmount)
		{
			this.UpdateText(currentAmount);
			yield return new WaitForSeconds(0.4f);
			P03AnimationController.Instance.SetHeadBool("shuddering", true);
			float sign = Mathf.Sign((float)(newAmount - currentAmount));
			// Equal amounts skip the loop. The text shows the value before each step, so the final
			// value is written by the UpdateText after the loop.
			while (currentAmount != newAmount)
			{
				yield return new WaitForSeconds(0.05f);
				this.UpdateText(currentAmount);
				currentAmount += (int)(1f * sign);
				// Pitch nears 1 as the count nears the target: counting 10 to 13, after the first
				// step 2 remain and pitch is 0.98; counting 13 down to 10 it is 1.02 at the same
				// point.
				AudioController.Instance.PlaySound3D("robo_scale_tick", MixerGroup.TableObjectsSFX, P03AnimationController.Instance.HeadParent.position, 1f, 0f, new AudioParams.Pitch(1f + (newAmount - currentAmount) * -0.01f), null, null, null, false);
			}
			P03AnimationController.Instance.SetHeadBool("shuddering", false);
			yield return new WaitForSeconds(0.1f);
			this.UpdateText(newAmount);
			yield return new WaitForSeconds(0.6f);
			yield break;
		}

		private void UpdateText(int amount)
		{
			this.text.text = "$" + amount.ToString();
		}

		[SerializeField]
		private TextMeshPro text;
	}
}
