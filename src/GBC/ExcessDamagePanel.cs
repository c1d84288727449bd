/*
 * Plays a coroutine that raises a damage counter to the given amount and then drains it one point
 * at a time into the saved currency, with panel shakes and pitched sounds at each step.
 * SetNumberSprites refreshes both numerals on every step and reads the currency straight from save
 * data, so the two counters stay in step as currency grows.
 */
using System.Collections;
using UnityEngine;
using DiskCardGame;
using Pixelplacement;

namespace GBC
{
	public class ExcessDamagePanel : ManagedBehaviour
	{
		[SerializeField] private Transform panelParent;
		[SerializeField] private PixelNumeral currencyCount;
		[SerializeField] private PixelNumeral damageCount;
		[SerializeField] private PixelText headerText;

        public IEnumerator ShowExcessDamage(int amount)
        {
			headerText.SetText(Localization.Translate("EXCESS DAMAGE"));
			MenuController.PlayMenuCrunchSound(true);
            SetNumberSprites(0);

			yield return new WaitForSeconds(0.5f);
            int shownDamage = 0;
            // The step delay shrinks as the amount grows but stays between 0.15 and 0.4 seconds.
            // For example, amount 3 gives 0.5, clamped to 0.4, and amount 12 gives 0.125, clamped
            // to 0.15.
            float waitTime = Mathf.Clamp(1.5f / amount, 0.15f, 0.4f);
            // Counts up for at most ten steps and stops one short of the amount, and the lines
            // below then jump to the real value. Amount 25 ticks 1 to 10 and then shows 25.
            while (shownDamage < amount - 1 && shownDamage < 10)
			{
				shownDamage += 1;
				SetNumberSprites(shownDamage);
				Shake();
				AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.None, 0.35f, 0, new AudioParams.Pitch(0.8f + (float)shownDamage * 0.05f));

				yield return new WaitForSeconds(waitTime);
			}

			shownDamage = amount;
			SetNumberSprites(shownDamage);
			Shake();
			AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.None, 0.35f, 0, new AudioParams.Pitch(0.8f + (float)shownDamage * 0.05f));

			yield return new WaitForSeconds(1.5f);
            while (shownDamage > 0)
            {
				shownDamage -= 1;
				// Each drained point adds one foil to the saved currency, so a positive amount
				// adds exactly that amount in total.
				SaveData.Data.currency += 1;
				SetNumberSprites(shownDamage);
				AudioController.Instance.PlaySound2D("chipBlip4", MixerGroup.None, 0.35f, 0, new AudioParams.Pitch(0.9f + (float)-shownDamage * 0.05f));

				yield return new WaitForSeconds(0.05f);
            }

			Shake();
			headerText.SetText(Localization.Translate("Foils Gained!"));
			AudioController.Instance.PlaySound2D("chipDelay_2", MixerGroup.None, 0.75f, 0f);

			yield return new WaitForSeconds(2f);
			MenuController.PlayMenuCrunchSound(true);
		}

		private void Shake()
        {
			Tween.Shake(panelParent, Vector3.zero, new Vector3(0.025f, 0f, 0f), 0.1f, 0f);
        }

		private void SetNumberSprites(int damage)
        {
			currencyCount.DisplayValue(SaveData.Data.currency);
			damageCount.DisplayValue(damage);
        }
	}
}
