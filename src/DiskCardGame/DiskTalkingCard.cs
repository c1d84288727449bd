/*
 * Adds weapon-mesh setup and ability-icon fading to TalkingCard for cards rendered in the disk
 * style. ManagedUpdate watches PlayingDialogue each frame. During speech it fades the default
 * ability icons and keeps a 0.35 s timer topped up. Once speech stops and that timer runs out, it
 * clears the text and restores the icons.
 */
using UnityEngine;

namespace DiskCardGame;

public abstract class DiskTalkingCard : TalkingCard
{
	private float clearDialogueTimer;

	private const float CLEAR_DIALOGUE_TIME = 0.35f;

	private CardAbilityIcons abilityIcons;

	private Color fadedAbilitiesColor;

	protected virtual DiskCardWeapon WeaponType => DiskCardWeapon.Default;

	private void Awake()
	{
		Color c = GameColors.Instance.darkBlue;
		// Same colour as darkBlue, but with alpha 0.35 so the icons fade behind the speech text.
		fadedAbilitiesColor = new Color(c.r, c.g, c.b, 0.35f);
		SetWeaponMesh();
	}

	public override void ManagedUpdate()
	{
		if (PlayingDialogue)
		{
			SetAbilityIconsShown(false);
			// The timer is refilled on every frame that dialogue plays, so the countdown only
			// starts after the last line ends.
			clearDialogueTimer = 0.35f;
		}
		else
		{
			clearDialogueTimer -= Time.deltaTime;
			// The timer keeps going below zero, so once 0.35 s have passed this clear-and-restore
			// repeats on every silent frame.
			if (clearDialogueTimer < 0f && Text != null)
			{
				Text.Clear();
				SetAbilityIconsShown(true);
			}
		}
	}

	private void SetWeaponMesh()
	{
		if (base.Card.Anim is DiskCardAnimationController)
		{
			(base.Card.Anim as DiskCardAnimationController).SetWeaponMesh(WeaponType);
		}
	}

	private void SetAbilityIconsShown(bool shown)
	{
		if (CardCameraParent != null)
		{
			if (abilityIcons == null)
			{
				// The icons component is looked up once, then cached.
				abilityIcons = CardCameraParent.GetComponentInChildren<CardAbilityIcons>();
			}
			abilityIcons.SetColorOfDefaultIcons(shown ? base.Card.RenderInfo.defaultAbilityColor : fadedAbilitiesColor);
		}
	}
}
