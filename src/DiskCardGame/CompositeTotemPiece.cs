/*
 * Drives a totem piece's glowing material and, for bottom pieces that grant an ability, its
 * ability icon. Emission starts black. SetEmitting tweens to EmissionColor or to black only when
 * its on/off state flips. ShowHighlighted routes through SetEmitting and plays the examine sound
 * once per highlight. PulseEmission flashes the glow in and out.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class CompositeTotemPiece : Item
{
	[SerializeField]
	private Renderer emissiveRenderer;

	private bool emitting;

	private bool examining;

	public Color EmissionColor { private get; set; }

	private void Awake()
	{
		EmissionColor = GameColors.Instance.brightGold;
	}

	private void Start()
	{
		emissiveRenderer.material.SetColor("_EmissionColor", Color.black);
	}

	public override void SetData(ItemData data)
	{
		base.SetData(data);
		if (data is TotemBottomData)
		{
			TotemBottomData totemBottomData = data as TotemBottomData;
			if (totemBottomData.effect == TotemEffect.CardGainAbility)
			{
				SetIcon(totemBottomData.effectParams.ability);
			}
		}
	}

	public override void ShowHighlighted(bool highlighted, bool immediate = false)
	{
		SetEmitting(highlighted, immediate);
		// examining holds the last highlight state, so repeated highlighted calls play the sound
		// only once.
		if (highlighted && !examining)
		{
			PlayExamineSound();
		}
		examining = highlighted;
	}

	public void PulseEmission()
	{
		// Both tweens are queued now: the glow peaks at 0.35 s, and the second tween, delayed 0.5
		// s, fades it to black by 0.85 s.
		Tween.ShaderColor(emissiveRenderer.material, "_EmissionColor", EmissionColor, 0.35f, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
		Tween.ShaderColor(emissiveRenderer.material, "_EmissionColor", Color.black, 0.35f, 0.5f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
	}

	public void SetEmitting(bool emitting, bool immediate = false)
	{
		// Ignoring unchanged states keeps the per-frame highlight calls from OnCursorStay from
		// restarting the tween.
		if (this.emitting != emitting)
		{
			this.emitting = emitting;
			Tween.ShaderColor(emissiveRenderer.material, "_EmissionColor", emitting ? EmissionColor : Color.black, immediate ? 0f : 0.35f, 0f, null, Tween.LoopType.None, null, null, obeyTimescale: true);
		}
	}

	public void SetIconInteractable(bool interactable)
	{
		emissiveRenderer.GetComponent<AbilityIconInteractable>().SetEnabled(interactable);
	}

	private void SetIcon(Ability ability)
	{
		Texture mainTexture = AbilitiesUtil.LoadAbilityIcon(ability.ToString());
		emissiveRenderer.material.mainTexture = mainTexture;
		emissiveRenderer.GetComponent<AbilityIconInteractable>().AssignAbility(ability, null, null);
	}
}
