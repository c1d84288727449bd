/*
 * Makes the attached Light flicker by tweening it to a new random intensity whenever the inherited
 * timer fires or BaseIntensity is set.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class FlickerLight : TimedBehaviour
	{
		[SerializeField]
		private float baseIntensity = 4.75f;

		[SerializeField]
		private float intensityChange = 0.5f;

		public float BaseIntensity
		{
			get
			{
				return baseIntensity;
			}
			set
			{
				baseIntensity = value;
				OnTimerReached();
			}
		}

		public float NormalizedIntensity { get; private set; }

		protected override void OnTimerReached()
		{
			NormalizedIntensity = Random.value;
			// With the default values, the target lies between 4.75 and 5.25. NormalizedIntensity
			// keeps the random fraction that was used.
			float end = baseIntensity + NormalizedIntensity * intensityChange;
			Tween.LightIntensity(GetComponent<Light>(), end, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: false);
		}
	}
}
