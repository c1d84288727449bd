/*
 * Fills a card's ability icons by activating the single group sized for the number of abilities
 * and giving each child renderer its ability's pixel icon, flipped for opponent cards when the
 * ability asks for it. It also toggles the conduit icon and the activated ability button. The
 * render-info overload then adds horizontal flips on top of that.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Linq;
using DiskCardGame;

namespace GBC
{
	/// <summary>
	/// Shows the ability icons of a card, along with the conduit icon and the activated ability button.
	/// </summary>
	public class PixelCardAbilityIcons : ManagedBehaviour
	{
		/// <summary>
		/// Icon groups indexed by the number of abilities minus one.
		/// </summary>
		[SerializeField] private List<GameObject> abilityIconGroups;
		[SerializeField] private GameObject conduitIcon;
		[SerializeField] private PixelActivatedAbilityButton activatedAbilityButton;

		public void DisplayAbilities(List<Ability> abilities, PlayableCard card)
		{
			// With no groups at all, nothing changes, including the conduit icon and the button.
			if (abilityIconGroups.Count <= 0)
				return;

			foreach (GameObject group in abilityIconGroups)
				group.gameObject.SetActive(false);

			// More abilities than groups leaves every group hidden. For example, four abilities
			// with three groups shows no icons, but the conduit icon and the button are still
			// updated.
			if (abilities.Count > 0 && abilities.Count - 1 < abilityIconGroups.Count)
			{
				GameObject iconGroup = abilityIconGroups[abilities.Count - 1];
				iconGroup.gameObject.SetActive(true);

				SpriteRenderer[] abilityIconRenderers = iconGroup.GetComponentsInChildren<SpriteRenderer>();
				// Pairs renderer i with abilities[i], so a group must not hold more sprite
				// renderers than there are abilities.
				for (int i = 0; i < abilityIconRenderers.Length; i++)
				{
					AbilityInfo info = AbilitiesUtil.GetInfo(abilities[i]);

					abilityIconRenderers[i].sprite = info.pixelIcon;
					if (info.flipYIfOpponent && card != null && card.OpponentCard)
					{
						if (info.customFlippedPixelIcon)
							abilityIconRenderers[i].sprite = info.customFlippedPixelIcon;
						else
							abilityIconRenderers[i].flipY = true;
					}
					else
					{
						// flipY is reset here because the renderers are reused across calls. The
						// custom flipped-icon branch above leaves flipY as it was.
						abilityIconRenderers[i].flipY = false;
					}
				}
			}

			conduitIcon.SetActive(abilities.Exists(x => AbilitiesUtil.GetInfo(x).conduit));

			// Only the first activated ability found gets the button.
			Ability activatedAbility = abilities.Find(x => AbilitiesUtil.GetInfo(x).activated);
			if (activatedAbility != Ability.None)
			{
				activatedAbilityButton.gameObject.SetActive(true);
				activatedAbilityButton.SetAbility(activatedAbility);
			}
			else
				activatedAbilityButton.gameObject.SetActive(false);
		}

		// Also mirrors the icons of abilities listed as flipped in the render info
		public void DisplayAbilities(CardRenderInfo renderInfo, PlayableCard card)
		{
			List<Ability> abilities = renderInfo.baseInfo.Abilities;

			DisplayAbilities(abilities, card);

			// Uses the same guard as the other overload, so flipX is applied only to the group
			// that was just shown.
			if (abilities.Count > 0 && abilityIconGroups.Count > 0 && abilities.Count - 1 < abilityIconGroups.Count)
			{
				SpriteRenderer[] abilityIconRenderers = abilityIconGroups[abilities.Count - 1].GetComponentsInChildren<SpriteRenderer>();
				for (int i = 0; i < abilityIconRenderers.Length; i++)
				{
					bool flip = renderInfo.flippedAbilityIcons.Contains(abilities[i]);
					abilityIconRenderers[i].flipX = flip;
				}
			}
		}
	}
}
