/*
 * Plays the fade_out animation for any positive intensity, and fade_in for zero or below.
 */
using UnityEngine;

public class StaggeredFadeEffect : ScreenEffect
{
	// Public Methods
	public override void SetIntensity(float intensity, float transitionDuration)
	{
		bool fadeOut = intensity > 0f;
		GetComponent<Animator>().Play(fadeOut ? "fade_out" : "fade_in");
	}
}
