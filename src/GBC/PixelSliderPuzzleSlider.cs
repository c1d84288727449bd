/*
 * Draws a slider-puzzle piece as a pixel sprite showing its card's attack, health and abilities.
 * It hides the up and down buttons when the piece is locked in place.
 */
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class PixelSliderPuzzleSlider : SliderPuzzleSlider
{
	[Header("Pixel Slider")]
	[SerializeField]
	private Sprite defaultSprite;

	[SerializeField]
	private Sprite lockedSprite;

	[SerializeField]
	private PixelSliderPuzzleInteractable moveUpInteractable;

	[SerializeField]
	private PixelSliderPuzzleInteractable moveDownInteractable;

	[SerializeField]
	private PixelText attackText;

	[SerializeField]
	private PixelText healthText;

	[SerializeField]
	private PixelCardAbilityIcons abilityIcons;

	protected override bool CollisionIs2D => true;

	public override void DisplaySliderInfo(SliderPuzzleInfo.Slider sliderInfo)
	{
		attackText.SetText(sliderInfo.cardInfo.Attack.ToString());
		healthText.SetText(sliderInfo.cardInfo.Health.ToString());
		abilityIcons.DisplayAbilities(sliderInfo.cardInfo.Abilities, null);
		// A locked piece gets the locked sprite and no move buttons. DisplaySliderInfo is
		// therefore what decides whether SetMovementEnabled's buttons are visible at all.
		GetComponent<SpriteRenderer>().sprite = (sliderInfo.positionLocked ? lockedSprite : defaultSprite);
		moveUpInteractable.gameObject.SetActive(!sliderInfo.positionLocked);
		moveDownInteractable.gameObject.SetActive(!sliderInfo.positionLocked);
	}

	public override void SetMovementEnabled(bool movementEnabled)
	{
		moveUpInteractable.SetEnabled(movementEnabled);
		moveDownInteractable.SetEnabled(movementEnabled);
	}

	public override void AttackAnimation()
	{
		// Each tween target is taken from startPos, captured before the tweens, so the piece ends
		// exactly where it started. Timing: down 0.025 over 0.1 s, up to +0.025 from 0.1 s to 0.15
		// s, then back over 0.1 s, 0.25 s in all.
		Vector3 startPos = transform.localPosition;
		Tween.LocalPosition(transform, startPos + new Vector3(0f, -0.025f), 0.1f, 0f);
		Tween.LocalPosition(transform, startPos + new Vector3(0f, 0.025f), 0.05f, 0.1f);
		Tween.LocalPosition(transform, startPos, 0.1f, 0.15f);
	}
}
