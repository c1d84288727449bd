/*
 * A playable card drawn with pixel sprites and 2D collision. Each managed update on the board sets
 * the sort order of its stats layer from its depth. Ability triggers wait for any attack animation
 * to end, then play the trigger animation and show the ability's trigger text, at most once per
 * ability per turn. Hovering shows a preview, a border and a riffle sound. Cards leaving the board
 * from the queue slide up and are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class PixelPlayableCard : PlayableCard
{
	[Header("Pixel Card")]
	[SerializeField]
	private GameObject pixelBorder;

	protected override bool CollisionIs2D => true;

	public override void ManagedUpdate()
	{
		base.ManagedUpdate();
		if (OnBoard)
		{
			// Cards nearer the camera in negative z draw on top. For example, z = -0.3 gives 10 +
			// 3 = 13, and a queued card at that depth gets 1013, so queued cards always draw above
			// board cards.
			int sortOrder = 10 + Mathf.RoundToInt((0f - base.transform.position.z) * 10f);
			if (InOpponentQueue)
			{
				sortOrder += 1000;
			}
			(StatsLayer as RenderPixelStatsLayer).SetSortOrder(sortOrder);
		}
	}

	public override void SetIsOpponentCard(bool opponentCard)
	{
		base.SetIsOpponentCard(opponentCard);
		// A scale of -1 on x and y turns opponent cards upside down, so they face the player.
		base.transform.localScale = new Vector3(opponentCard ? (-1f) : 1f, opponentCard ? (-1f) : 1f);
	}

	public override IEnumerator OnAbilityTriggered(Ability ability)
	{
		// An ability that has already triggered this turn plays no animation or text on later
		// triggers.
		if (!Singleton<GlobalTriggerHandler>.Instance.AbilitiesTriggeredThisTurn.Contains(ability))
		{
			if (Anim.DoingAttackAnimation)
			{
				// Waits for the attack to finish and then 0.5 seconds more, so the trigger
				// animation does not cut off the attack.
				yield return new WaitUntil(() => !Anim.DoingAttackAnimation);
				yield return new WaitForSeconds(0.5f);
			}
			if (!Dead)
			{
				(Anim as PixelCardAnimationController).PlayTriggerAnimation();
			}
			// Puts the card's localized name in place of "[creature]". Abilities whose trigger
			// text is empty show no text box.
			string triggerText = Localization.Translate(AbilitiesUtil.GetInfo(ability).triggerText).Replace("[creature]", Info.DisplayedNameLocalized);
			if (!string.IsNullOrEmpty(triggerText))
			{
				yield return Singleton<TextBox>.Instance.ShowUntilInput(triggerText, (TextBox.Style)Info.temple, null, TextBox.ScreenPosition.ForceBottom, 0f, true, false, null, false);
			}
			if (!Dead)
			{
				// Returns the card to idle after the text box closes, unless the card died in the
				// meantime.
				Anim.Play("idle", 0f);
			}
		}
	}

	public override IEnumerator Die(bool wasSacrifice, PlayableCard killer = null, bool playSound = true)
	{
		// A non-sacrifice death waits 0.5 seconds before the base death sequence runs; sacrifices
		// die at once.
		if (!wasSacrifice)
		{
			yield return new WaitForSeconds(0.5f);
		}
		yield return base.Die(wasSacrifice, killer, playSound);
	}

	public override void OnPlayedFromOpponentQueue()
	{
		Anim.Play("expand", 0f);
	}

	public override void ExitBoard(float tweenLength, Vector3 destinationOffset)
	{
		// Only cards with a QueuedSlot are animated away and destroyed; for other cards this call
		// does nothing.
		if (QueuedSlot != null)
		{
			Tween.Position(base.transform, base.transform.position + Vector3.up * 2f, 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate
			{
				Object.Destroy(base.gameObject);
			});
		}
	}

	public override void SetCardbackSubmerged()
	{
		(Anim as PixelCardAnimationController).CardbackRenderer.sprite = ResourceBank.Get<Sprite>("Art/GBC/Cards/pixel_card_submerge");
	}

	protected override void ApplyAppearanceBehaviours(List<CardAppearanceBehaviour.Appearance> appearances)
	{
	}

    protected override void OnCursorEnter()
    {
        Singleton<CardPreviewPanel>.Instance.DisplayCard(RenderInfo, this);
		pixelBorder.SetActive(true);
        Anim.PlayRiffleSound();
        base.OnCursorEnter();
    }
	protected override void OnCursorExit()
	{
		// Exit and interaction disabling only hide the border; the preview panel is left as it is.
		pixelBorder.SetActive(false);
	}

	protected override void OnInteractionDisabled()
	{
		pixelBorder.SetActive(false);
	}
}
