/*
 * Runs a coroutine on start that fills a charge readout over chargeTime seconds. Each frame it
 * maps elapsed time through chargeCurve and uses the result to set a percent label and the bar's x
 * scale. When time runs out it sets Complete, which other code can poll.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapChargingScreen : ManagedBehaviour
	{
		public TextMeshPro chargingText;

		[SerializeField] private AnimationCurve chargeCurve;

		[SerializeField] private float chargeTime = 3f;

		[SerializeField] private TextMeshPro percentText;

		[SerializeField] private Transform bar;

		[SerializeField] private float barMaxScale = 1f;

		public bool Complete { get; private set; }

		private void Start()
		{
			base.StartCoroutine(this.Charge());
		}

		private IEnumerator Charge()
		{
			float timer = 0f;
			while (timer < chargeTime)
			{
				timer += Time.deltaTime;
				float t = chargeCurve.Evaluate(timer / chargeTime);

				// Mathf.Lerp clamps t to 0..1, so the label never goes past "99%", and nothing
				// here writes 100%.
				int percent = (int)Mathf.Lerp(0f, 99f, t);
				percentText.SetText(percent + "%");

				float scale = Mathf.Lerp(0f, barMaxScale, t);
				bar.localScale = new Vector3(scale, bar.localScale.y, bar.localScale.z);

				yield return new WaitForEndOfFrame();
			}
			Complete = true;
			yield break;
		}
	}
}
