/*
 * Drives the scale display from a balance value. ShowBalance tilts the rotator, plays tick sounds,
 * moves a screen pointer, tints the screen toward red, raises the screen static and resizes both
 * dish glows. SetAdditionalRendererColors sets the base colour that these effects start from. The
 * last weight is kept in a field so UpdateDishGlowAlpha can derive both glows' alpha from it, and
 * the last base colour is kept so ShowBalance can blend away from it and back. Positive weight
 * grows the opponent-side glow and shrinks the player-side one, and most effects reach their limit
 * at weight 5.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class Part3Scales : Scales3D
{
	[SerializeField]
	private Transform screenPointer;

	[SerializeField]
	private Renderer screenRenderer;

	[SerializeField]
	private Light screenLight;

	[SerializeField]
	private GameObject dangerText;

	[SerializeField]
	private OLDTVScreen screenEffect;

	[SerializeField]
	private ParticleSystem playerSideParticles;

	[SerializeField]
	private ParticleSystem opponentSideParticles;

	[SerializeField]
	private SpriteRenderer playerSideGlow;

	[SerializeField]
	private SpriteRenderer opponentSideGlow;

	/// <summary>
	/// The pointer moves this many local units along x per unit of weight, negated so positive
	/// weight moves it toward negative x.
	/// </summary>
	private const float SCREEN_POINTER_INCREMENT = 0.985f;

	private const float TICKER_INCREMENT = 6f;

	private const float DEFAULT_PARTICLES_LIFETIME = 2.5f;

	/// <summary>
	/// Base tint last given to SetAdditionalRendererColors; ShowBalance blends from it toward red
	/// and restores it when weight is zero or below.
	/// </summary>
	private Color screenColor;

	/// <summary>
	/// Last weight shown; UpdateDishGlowAlpha reads it, so it must be set before that method runs.
	/// </summary>
	private int weight;

	public override void ShowBalance(int weight, bool immediate)
	{
		// A zero duration makes the rotation and glow-scale tweens snap.
		float time = (immediate ? 0f : 0.3f);
		this.weight = weight;
		// Six degrees of tilt per unit, clamped to 30 either way, so weight 5 already reaches the
		// limit and weight 7 tilts no further.
		float tiltAngle = (float)weight * TICKER_INCREMENT;
		tiltAngle = Mathf.Clamp(tiltAngle, -30f, 30f);
		// Pitch drops 0.05 per unit of weight: weight 4 plays at 0.8 and weight -4 at 1.2. Both
		// tick sounds share this pitch.
		AudioController.Instance.PlaySound3D("scale_tick_light", MixerGroup.TableObjectsSFX, rotator.position, 1f, 0f, new AudioParams.Pitch(1f + (float)weight * -0.05f));
		AudioController.Instance.PlaySound3D("robo_scale_tick", MixerGroup.TableObjectsSFX, rotator.position, 1f, 0f, new AudioParams.Pitch(1f + (float)weight * -0.05f));
		Tween.LocalRotation(rotator, Quaternion.Euler(tiltAngle, 0f, rotator.localEulerAngles.z), time, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, obeyTimescale: true);
		screenPointer.transform.localPosition = new Vector3((float)(-weight) * SCREEN_POINTER_INCREMENT, screenPointer.transform.localPosition.y, screenPointer.transform.localPosition.y);
		if (weight > 0)
		{
			// Color.Lerp clamps its factor, so weight 2 gives 40 percent red and weight 5 or more
			// gives full red.
			Color color = Color.Lerp(this.screenColor, GameColors.Instance.glowRed, (float)weight / 5f);
			SetScreenColor(color);
		}
		else
		{
			SetScreenColor(this.screenColor);
		}
		// Static rises from 0.15 at weight 0 to 1.1 at weight 5; Mathf.Lerp clamps, so negative
		// weight stays at 0.15.
		screenEffect.staticMagnetude = Mathf.Lerp(0.15f, 1.1f, (float)weight / 5f);
		dangerText.SetActive(weight >= 4);
		// The player factor is 1 at weight 0, 0 at weight 5 and 2 at weight -5; the opponent
		// factor mirrors it. Halved, each picks a scale between 0.2 and 0.6: weight 0 gives 0.4 on
		// both sides, while weight 5 gives 0.2 on the player side and 0.6 on the opponent side.
		float playerSideFactor = (5f - (float)weight) / 5f;
		float opponentSideFactor = (5f + (float)weight) / 5f;
		Tween.LocalScale(playerSideGlow.transform, Vector3.one * Mathf.Lerp(0.2f, 0.6f, playerSideFactor * 0.5f), time, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
		Tween.LocalScale(opponentSideGlow.transform, Vector3.one * Mathf.Lerp(0.2f, 0.6f, opponentSideFactor * 0.5f), time, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
		UpdateDishGlowAlpha();
	}

	public override void PlayWeightImpactSound(string weightId = null)
	{
		AudioController.Instance.PlaySound3D((Random.value > 0.5f) ? "metal_drop#3" : "metal_object_short#2", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Medium));
	}

	protected override void SetAdditionalRendererColors(Color c)
	{
		screenColor = c;
		SetScreenColor(c);
		playerSideGlow.color = c;
		// The opponent glow takes its RGB from the player glow inside UpdateDishGlowAlpha, so
		// setting the player glow here colours both.
		UpdateDishGlowAlpha();
		// startColor only affects particles emitted later; the loops below repaint particles
		// already alive and keep each one's current alpha, so fades are not reset.
		ParticleSystem.MainModule main = playerSideParticles.main;
		main.startColor = c;
		main = opponentSideParticles.main;
		main.startColor = c;
		int particleCount = playerSideParticles.particleCount;
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleCount];
		playerSideParticles.GetParticles(particles, particleCount);
		for (int i = 0; i < particleCount; i++)
		{
			particles[i].color = new Color(c.r, c.g, c.b, particles[i].GetCurrentColor(playerSideParticles).a);
		}
		playerSideParticles.SetParticles(particles);
		particleCount = opponentSideParticles.particleCount;
		particles = new ParticleSystem.Particle[particleCount];
		opponentSideParticles.GetParticles(particles, particleCount);
		for (int j = 0; j < particleCount; j++)
		{
			particles[j].color = new Color(c.r, c.g, c.b, particles[j].GetCurrentColor(opponentSideParticles).a);
		}
		opponentSideParticles.SetParticles(particles);
	}

	protected override void CancelOnSpawnWeightEffects(GameObject weight)
	{
		// Expects the spawned weight to carry a Part3Weight; this stops its hologram flicker and
		// restores its normal material.
		weight.GetComponent<Part3Weight>().CancelFlicker();
	}

	/// <summary>
	/// Alpha is (2 - factor) * 0.1, using the same factors as ShowBalance. At weight 0 both glows
	/// get 0.1; at weight 5 the player glow gets 0.2 and the opponent glow 0.0. The 0.3 s tween
	/// matches ShowBalance's non-immediate duration.
	/// </summary>
	private void UpdateDishGlowAlpha(bool immediate = false)
	{
		float playerSideFactor = (5f - (float)weight) / 5f;
		float opponentSideFactor = (5f + (float)weight) / 5f;
		Color color = playerSideGlow.color;
		Color playerGlowColor = color;
		playerGlowColor.a = (2f - playerSideFactor) * 0.1f;
		Color opponentGlowColor = color;
		opponentGlowColor.a = (2f - opponentSideFactor) * 0.1f;
		if (immediate)
		{
			playerSideGlow.color = playerGlowColor;
			opponentSideGlow.color = opponentGlowColor;
		}
		else
		{
			Tween.Color(playerSideGlow, playerGlowColor, 0.3f, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
			Tween.Color(opponentSideGlow, opponentGlowColor, 0.3f, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
		}
	}

	private void SetScreenColor(Color c)
	{
		// Renderer.material gives this renderer its own material instance, so only this screen's
		// emission changes.
		screenRenderer.material.SetColor("_EmissionColor", c);
		screenLight.color = c;
	}
}
