/*
 * Adds the third act's combat visuals. Excess lethal damage plays a burst of coin animations, then
 * adds currency and bounty equal to the full excess. The sniper ability arms the card's weapon and
 * aims it. Confirmed targets get icons, which are cleared together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part3CombatPhaseManager : CombatPhaseManager3D
{
	/// <summary>
	/// Loaded on the first confirmed target and reused afterwards.
	/// </summary>
	private GameObject sniperIconPrefab;

	/// <summary>
	/// Every icon placed since the last clear.
	/// </summary>
	private List<GameObject> sniperIcons = new List<GameObject>();

	protected override IEnumerator VisualizeExcessLethalDamage(int excessDamage, SpecialBattleSequencer specialSequencer)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Scales, immediate: false, lockAfter: true);
		// At most 20 coins are shown, but the full excess is still credited. The gap shrinks as
		// the count grows: 20 coins give a factor of 0.34, about 0.17 s per coin, and 5 give
		// 0.835, about 0.42 s.
		int coinCount = Mathf.Min(20, excessDamage);
		float delayFactor = 1f - (float)coinCount * 0.033f;
		for (int i = 0; i < coinCount; i++)
		{
			GameObject coinAnim = Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/CardBattle/GainHoloCoinAnim"));
			coinAnim.transform.position = Singleton<LifeManager>.Instance.Scales3D.OpponentSide + Vector3.down * 0.5f;
			Object.Destroy(coinAnim, 2f);
			yield return new WaitForSeconds(0.5f * delayFactor);
			// Each sound plays after its wait, with pitch rising 0.01 per coin from 0.95.
			AudioController.Instance.PlaySound3D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, coinAnim.transform.position, 1f, 0f, new AudioParams.Pitch(0.95f + (float)i * 0.01f)).spatialBlend = 0.25f;
		}
		yield return new WaitForSeconds(0.5f);
		yield return P03AnimationController.Instance.ShowChangeCurrency(excessDamage, changeView: true);
		P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Angry, showEffects: true);
		Part3SaveData.Data.currency += excessDamage;
		Part3SaveData.Data.IncreaseBounty(excessDamage);
	}

	/// <summary>
	/// Arms the sniper card and aims its weapon at the slot directly across, before any target is
	/// chosen.
	/// </summary>
	protected override void VisualizeStartSniperAbility(CardSlot sniperSlot)
	{
		(sniperSlot.Card.Anim as DiskCardAnimationController).SetWeaponMesh(DiskCardWeapon.Sniper);
		(sniperSlot.Card.Anim as DiskCardAnimationController).AimWeaponAnim(sniperSlot.opposingSlot.transform.position);
		(sniperSlot.Card.Anim as DiskCardAnimationController).ShowWeaponAnim();
	}

	protected override void VisualizeAimSniperAbility(CardSlot sniperSlot, CardSlot targetSlot)
	{
		(sniperSlot.Card.Anim as DiskCardAnimationController).AimWeaponAnim(targetSlot.transform.position);
	}

	protected override void VisualizeConfirmSniperAbility(CardSlot targetSlot)
	{
		if (sniperIconPrefab == null)
		{
			sniperIconPrefab = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/SniperTargetIcon");
		}
		// The icon is parented to the target slot, 0.25 above it, so it moves with the slot.
		GameObject sniperIcon = Object.Instantiate(sniperIconPrefab, targetSlot.transform);
		sniperIcon.transform.localPosition = new Vector3(0f, 0.25f, 0f);
		sniperIcon.transform.localRotation = Quaternion.identity;
		sniperIcons.Add(sniperIcon);
	}

	protected override void VisualizeClearSniperAbility()
	{
		sniperIcons.ForEach(delegate(GameObject x)
		{
			// Each icon is destroyed after 0.1 s, while the list is cleared at once.
			Object.Destroy(x, 0.1f);
		});
		sniperIcons.Clear();
	}

	/// <summary>
	/// A blocked card only lowers its weapon, with no wait.
	/// </summary>
	protected override IEnumerator ShowCardBlocked(PlayableCard card)
	{
		(card.Anim as DiskCardAnimationController).HideWeaponAnim();
		yield break;
	}
}
