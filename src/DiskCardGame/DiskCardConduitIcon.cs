/*
 * Draws the conduit state by making the battery and cable on the requested side glow with
 * emissionColor, or setting them to black when off.
 */
using UnityEngine;

namespace DiskCardGame;

public class DiskCardConduitIcon : ConduitIcon
{
	[SerializeField]
	private Renderer leftBattery;

	[SerializeField]
	private Renderer leftCable;

	[SerializeField]
	private Renderer rightBattery;

	[SerializeField]
	private Renderer rightCable;

	[SerializeField]
	[ColorUsage(true, true)]
	private Color emissionColor;

	protected override void ShowActive(bool left, bool on)
	{
		Renderer renderer = (left ? leftBattery : rightBattery);
		Renderer renderer2 = (left ? leftCable : rightCable);
		// The keyword is enabled on every call so the emission colour takes effect.
		// Renderer.material yields this renderer's own material instance, so only this card
		// changes.
		renderer.material.EnableKeyword("_EMISSION");
		renderer.material.SetColor("_EmissionColor", on ? emissionColor : Color.black);
		renderer2.material.EnableKeyword("_EMISSION");
		renderer2.material.SetColor("_EmissionColor", on ? emissionColor : Color.black);
	}
}
