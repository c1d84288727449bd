/*
 * Draws a card's portrait, attack, health, abilities and energy bars on the face, optionally
 * adjusted by one modification whose changed stats can blink.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class P03FaceCardDisplayer : ManagedBehaviour
	{
		public void DisplayCard(CardInfo info, CardModificationInfo mod = null, bool blink = true)
		{
			if (this.dynamicPortrait != null)
			{
				// Destroys the animated portrait from a previous call, so at most one is kept
				// under this object.
				UnityEngine.Object.Destroy(this.dynamicPortrait);
			}
			if (info.AnimatedPortrait != null)
			{
				this.dynamicPortrait = UnityEngine.Object.Instantiate<GameObject>(info.AnimatedPortrait, base.transform);
				if (info.SpecialAbilities.Contains(SpecialTriggeredAbility.TalkingCardChooser))
				{
					// Talking-card portraits sit 0.125 up, all others 0.43 up.
					this.dynamicPortrait.transform.localPosition = new Vector3(0f, 0.125f, 0f);
				}
				else
				{
					this.dynamicPortrait.transform.localPosition = new Vector3(0f, 0.43f, 0f);
				}
			}
			int attackAdjustment = 0;
			int healthAdjustment = 0;
			int energyAdjustment = 0;
			// The internal mod's ability list is reset on each call so abilities from an earlier
			// card don't carry over when mod is null.
			this.mods[0].abilities = new List<Ability>();
			if (mod != null)
			{
				attackAdjustment = mod.attackAdjustment;
				healthAdjustment = mod.healthAdjustment;
				energyAdjustment = mod.energyCostAdjustment;
				this.mods[0].abilities = mod.abilities;
			}
			// A stat blinks only if the mod changed it and blink is true; with no mod nothing
			// blinks.
			this.attackText.GetComponent<BlinkColor>().enabled = (attackAdjustment != 0 && blink);
			this.healthText.GetComponent<BlinkColor>().enabled = (healthAdjustment != 0 && blink);
			this.energyBars.ForEach(delegate(SpriteRenderer x)
			{
				x.GetComponent<BlinkColor>().enabled = (energyAdjustment != 0 && blink);
			});
			this.attackText.SetText((info.Attack + attackAdjustment).ToString(), true);
			this.healthText.SetText((info.Health + healthAdjustment).ToString(), true);
			this.portraitRenderer.sprite = info.portraitTex;
			// Ability icons come from the card plus the internal mod list, which carries only the
			// passed mod's abilities, not its stats.
			this.abilityIcons.UpdateAbilityIcons(info, this.mods, null, null);
			this.DisplayEnergyCost(info, energyAdjustment);
		}

		private void DisplayEnergyCost(CardInfo info, int energyAdjustment)
		{
			int energyCost = info.EnergyCost + energyAdjustment;
			for (int i = 0; i < this.energyBars.Count; i++)
			{
				// Lights the first cost bars: cost 2 plus adjustment 1 with six bars shows bars 0
				// to 2; a cost of zero or less shows none.
				this.energyBars[i].enabled = (i < energyCost);
			}
		}

		[SerializeField]
		private TextMeshPro attackText;

		[SerializeField]
		private TextMeshPro healthText;

		[SerializeField]
		private SpriteRenderer portraitRenderer;

		[SerializeField]
		private CardAbilityIcons abilityIcons;

		[SerializeField]
		private List<SpriteRenderer> energyBars;

		private List<CardModificationInfo> mods = new List<CardModificationInfo>
		{
			new CardModificationInfo()
		};

		private GameObject dynamicPortrait;
	}
}
