/*
 * Puts a special stat icon's graphic on a card's attack slot, health slot or both. It also
 * controls whether those icon objects are visible and whether they respond to interaction.
 */
using UnityEngine;

namespace DiskCardGame;

public class CardStatIcons : ManagedBehaviour
{
	[SerializeField]
	private Renderer healthIconRenderer;

	[SerializeField]
	private Renderer attackIconRenderer;

	/// <summary>
	/// Clears both slots first, so switching from one icon to another never leaves the old graphic
	/// behind. Passing SpecialStatIcon.None leaves both slots blank and unassigned.
	/// </summary>
	public void AssignStatIcon(SpecialStatIcon icon, PlayableCard playableCard)
	{
		StatIconInteractable attackIcon = attackIconRenderer.GetComponent<StatIconInteractable>();
		StatIconInteractable healthIcon = healthIconRenderer.GetComponent<StatIconInteractable>();
		attackIconRenderer.material.mainTexture = null;
		attackIcon.AssignStat(SpecialStatIcon.None, playableCard);
		healthIconRenderer.material.mainTexture = null;
		healthIcon.AssignStat(SpecialStatIcon.None, playableCard);
		if (icon != SpecialStatIcon.None)
		{
			StatIconInfo iconInfo = StatIconInfo.GetIconInfo(icon);
			// The icon's own info decides which slots it fills, and an icon may fill both.
			if (iconInfo.appliesToAttack)
			{
				attackIconRenderer.material.mainTexture = iconInfo.iconGraphic;
				attackIcon.AssignStat(icon, playableCard);
			}
			if (iconInfo.appliesToHealth)
			{
				healthIconRenderer.material.mainTexture = iconInfo.iconGraphic;
				healthIcon.AssignStat(icon, playableCard);
			}
		}
	}

	public void UpdateIconsActive(bool attackActive, bool healthActive)
	{
		attackIconRenderer.gameObject.SetActive(attackActive);
		healthIconRenderer.gameObject.SetActive(healthActive);
	}

	public void SetInteractionEnabled(bool interactionEnabled)
	{
		// includeInactive reaches hidden icons too, so they are already in the right state when
		// shown again.
		StatIconInteractable[] statIcons = GetComponentsInChildren<StatIconInteractable>(includeInactive: true);
		foreach (StatIconInteractable statIconInteractable in statIcons)
		{
			// Icons with no stat assigned stay disabled even when interaction is requested.
			statIconInteractable.SetEnabled(interactionEnabled && statIconInteractable.StatAssigned);
		}
	}
}
