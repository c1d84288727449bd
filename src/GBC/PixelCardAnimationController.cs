/*
 * Drives the look and sound of a pixel card by mapping game events to named animator states and 2D
 * sounds. An attack records its target slot so that the later impact step can place a
 * temple-specific effect prefab there. Attacks on the player put the effect beside the scales
 * instead. Face-down changes happen either at once or through flip states whose keyframe handlers
 * toggle the cardback, the rare frame and the hidden stats. Other keyframe handlers take the
 * displayer out of queued mode or hide and show its base elements around spawn and death.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelCardAnimationController : CardAnimationController
{
	[Header("Pixel Card")]
	[SerializeField]
	private SpriteRenderer cardbackRenderer;

	[SerializeField]
	private SpriteRenderer rareCardFrame;

	/// <summary>
	/// Set only when an attack goes at a creature. OnAttackImpactKeyframe reads it for non-player
	/// attacks, so it always holds the most recent creature target.
	/// </summary>
	private CardSlot targetSlot;

	public SpriteRenderer CardbackRenderer => cardbackRenderer;

	public void PlaySpawnAnimation()
	{
		Play("spawn", 0f);
	}

	public void PlayTriggerAnimation()
	{
		Play("triggering", 0f);
		// Cards still in the opponent queue keep their compact queued display. Any other
		// triggering card is expanded.
		if (base.PlayableCard != null && !base.PlayableCard.InOpponentQueue)
		{
			ShowExpanded();
		}
	}

	public override void PlayRiffleSound()
	{
		AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.15f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.1f, "cardriffle"));
	}

	public override void PlayQuickRiffleSound()
	{
		PlayRiffleSound();
	}

	public override void PlaySacrificeSound()
	{
		AudioController.Instance.PlaySound2D("pixel_card_sacrifice", MixerGroup.None, 0.4f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
	}

	public override void PlayDeathAnimation(bool playSound = true)
	{
		Play("death", 0f);
		if (playSound)
		{
			AudioController.Instance.PlaySound2D("pixel_card_death", MixerGroup.None, 0.35f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.05f, ""));
		}
	}

	public override void PlayQueuedDeathAnimation(bool playSound = true)
	{
		Play("death_queued", 0f);
	}

	public override void SetSelectedToPlay(bool selected)
	{
		base.Anim.SetBool("selected", selected);
	}

	public override void NonsacrificableAttemptSacrifice()
	{
		AudioController.Instance.PlaySound2D("toneless_negate", MixerGroup.None, 0.35f);
		LightNegationEffect();
	}

	protected override void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot)
	{
		// When IsFlyingAttackingReach is true, an attack on the player plays the creature attack
		// instead and stores the slot, so the impact effect lands on that slot.
		if (attackPlayer && !base.PlayableCard.IsFlyingAttackingReach())
		{
			Play("attack_player", 0f);
		}
		else
		{
			Play("attack_creature", 0f);
			this.targetSlot = targetSlot;
		}
	}

	protected override void OnAttackImpactKeyframe(bool attackPlayer)
	{
		// The temple name is lower-cased for the sound name but used unchanged for the prefab
		// path, so both assets must exist for every temple value.
		string templeName = base.PlayableCard.Info.temple.ToString();
		AudioController.Instance.PlaySound2D("pixel_card_attack_" + templeName.ToLowerInvariant(), MixerGroup.None, 0.3f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), new AudioParams.Repetition(0.1f, ""));
		GameObject attackAnimation = Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/GBCCardBattle/AttackAnimations/AttackAnimation_" + templeName));
		if (attackPlayer)
		{
			// The effect is shifted 0.25 to the left of the scales for opponent cards and 0.25 to
			// the right for player cards.
			attackAnimation.transform.position = (Singleton<LifeManager>.Instance.Scales as Component).transform.position + new Vector3(base.PlayableCard.OpponentCard ? (-0.25f) : 0.25f, 0f, 0f);
		}
		else
		{
			attackAnimation.transform.position = targetSlot.transform.position;
		}
		// Each spawned effect removes itself after 2 seconds.
		Object.Destroy(attackAnimation, 2f);
	}

	protected override void PlayFaceDownAnimation(bool faceDown, bool immediate)
	{
		if (immediate)
		{
			ShowFacedown(faceDown);
		}
		else
		{
			// A non-immediate flip shows the new face only when the flip animation reaches its
			// keyframe.
			Play((!faceDown) ? "flip_faceup" : "flip_facedown", 0f);
		}
	}

	public override void PlayHitAnimation()
	{
		Play("take_damage", 0f);
	}

	protected override void NegationEffect(bool strong)
	{
		Play("light_negation", 0f);
	}

	private void SetBaseElementsHidden(bool hidden)
	{
		GetComponentInChildren<PixelCardDisplayer>().SetBaseElementsHidden(hidden);
	}

	private void ShowFacedown(bool facedown)
	{
		// Attack and health are hidden or shown together, and the card is rerendered so that a
		// face-down card shows neither stat.
		base.Card.RenderInfo.hiddenAttack = (base.Card.RenderInfo.hiddenHealth = facedown);
		base.Card.RenderCard();
		cardbackRenderer.gameObject.SetActive(facedown);
		// The rare frame is shown only while the card is face up, so it never sits over the
		// cardback.
		rareCardFrame.gameObject.SetActive(!facedown);
	}

	private void ShowExpanded()
	{
		GetComponentInChildren<PixelCardDisplayer>().SetQueuedDisplayMode(queued: false);
	}

	private void OnExpandKeyframe()
	{
		ShowExpanded();
	}

	private void OnDeathKeyframe()
	{
		ShowExpanded();
		SetBaseElementsHidden(hidden: true);
	}

	private void OnSpawnStartKeyframe()
	{
		SetBaseElementsHidden(hidden: true);
	}

	private void OnSpawnAppearKeyframe()
	{
		SetBaseElementsHidden(hidden: false);
	}

	private void FlipFacedownKeyframe()
	{
		ShowFacedown(facedown: true);
	}

	private void FlipFaceupKeyframe()
	{
		ShowFacedown(facedown: false);
	}
}
