/*
 * Shows bones as physical tokens. Each bone added spawns a prefab that falls onto a random spot in
 * the token area. Spending or clearing bones flies tokens off from the end of the list. All
 * methods share the token list. isOrganized records whether the tokens are stacked in piles, and
 * adding or flicking a token resets it. All tokens can also be glitched away at once.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class Part1ResourcesManager : ResourcesManager
{
	[SerializeField]
	private GameObject boneTokenPrefab;

	[SerializeField]
	private Transform[] pileMarkers;

	[SerializeField]
	private Transform boneTokenArea;

	/// <summary>
	/// Tokens in spawn order; removals take from the end, so the newest token leaves first.
	/// </summary>
	private List<BoneTokenInteractable> boneTokens = new List<BoneTokenInteractable>();

	private bool isOrganized;

	public override IEnumerator CleanUp()
	{
		// Removes as many tokens as the player has bones, then zeroes the count.
		yield return RemoveBones(PlayerBones);
		PlayerBones = 0;
	}

	public void GlitchOutBoneTokens()
	{
		foreach (BoneTokenInteractable boneToken in boneTokens)
		{
			// Each token is glitched with destroy set. Clearing the list keeps later removals from
			// reaching them.
			GlitchOutAssetEffect.GlitchModel(boneToken.transform, reappear: false, destroy: true);
		}
		boneTokens.Clear();
	}

	public bool TryOrganizeBoneTokens()
	{
		// Pile height grows in steps of five until every token fits across the markers. With 3
		// markers and 17 tokens, 15 is less than 17, so the height becomes 10, and token 12 goes
		// to pile 1 at height 2.
		int pileHeight = 5;
		// With five or fewer tokens, or if they are already organized, this returns false and
		// leaves the tokens as they lie.
		if (!isOrganized && boneTokens.Count > pileHeight)
		{
			while (pileHeight * pileMarkers.Length < boneTokens.Count)
			{
				pileHeight += 5;
			}
			for (int i = 0; i < boneTokens.Count; i++)
			{
				int pileIndex = Mathf.FloorToInt((float)i / (float)pileHeight);
				int heightInPile = i % pileHeight;
				Vector3 tokenPosition = pileMarkers[pileIndex].position + Vector3.up * (float)heightInPile * 0.1f;
				BoneTokenInteractable token = boneTokens[i];
				// Colliders are off while the tweens move the tokens, and each comes back on when
				// its move completes.
				token.GetComponent<Collider>().enabled = false;
				// The top token of each pile and the last token overall keep a non-kinematic body.
				// All the others are made kinematic so the stacks hold.
				if (heightInPile < pileHeight - 1 && i < boneTokens.Count - 1)
				{
					token.GetComponent<Rigidbody>().isKinematic = true;
				}
				Tween.Rotation(token.transform, new Vector3(-90f, 0f, 0f), 0.1f, 0f, Tween.EaseInOut);
				Tween.Position(token.transform, tokenPosition, 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
				{
					token.GetComponent<Collider>().enabled = true;
				});
			}
			isOrganized = true;
			return true;
		}
		return false;
	}

	public void OnFlickedBoneToken()
	{
		isOrganized = false;
	}

	protected override IEnumerator ShowAddBones(int amount, CardSlot slot)
	{
		// No tokens are spawned until the bones mechanic has been learned.
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.Bones))
		{
			yield break;
		}
		for (int i = 0; i < amount; i++)
		{
			GameObject tokenObject = Object.Instantiate(boneTokenPrefab);
			BoneTokenInteractable boneToken = tokenObject.GetComponent<BoneTokenInteractable>();
			Rigidbody tokenRB = tokenObject.GetComponent<Rigidbody>();
			// With a source slot, the token appears one unit above the card and is pushed down.
			// After 0.5 s it tweens to the landing area, where it is woken and pushed again.
			// Without a slot it drops from 5 units above a random landing spot.
			if (slot != null)
			{
				tokenRB.Sleep();
				tokenObject.transform.position = slot.transform.position + Vector3.up;
				PushTokenDown(tokenRB);
				Vector3 position = GetRandomLandingPosition() + Vector3.up;
				Tween.Position(boneToken.transform, position, 0.25f, 0.5f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
				{
					tokenRB.WakeUp();
					PushTokenDown(tokenRB);
				});
			}
			else
			{
				tokenObject.transform.position = GetRandomLandingPosition() + Vector3.up * 5f;
				PushTokenDown(tokenRB);
			}
			boneTokens.Add(boneToken);
			isOrganized = false;
			yield return new WaitForSeconds(0.05f);
		}
	}

	private Vector3 GetRandomLandingPosition()
	{
		// Adds a random offset of 0 to 0.6 on X and Z, so tokens land within a 0.6 square starting
		// at the area's position.
		return boneTokenArea.position + new Vector3(Random.value * 0.6f, 0f, Random.value * 0.6f);
	}

	private void PushTokenDown(Rigidbody tokenRB)
	{
		// VelocityChange adds 12 units of downward speed directly, whatever the mass.
		tokenRB.AddForce(Vector3.down * 12f, ForceMode.VelocityChange);
		tokenRB.AddTorque(Random.onUnitSphere * 100f);
	}

	protected override IEnumerator ShowSpendBones(int amount)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.1f);
		yield return RemoveBones(amount);
	}

	protected IEnumerator RemoveBones(int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			// If there are fewer tokens than the amount, the extra iterations do nothing and take
			// no time.
			if (boneTokens.Count > 0)
			{
				BoneTokenInteractable boneToken = boneTokens[boneTokens.Count - 1].GetComponent<BoneTokenInteractable>();
				boneToken.FlyOffBoard();
				boneTokens.Remove(boneToken);
				yield return new WaitForSeconds(0.075f);
			}
		}
		yield return new WaitForSeconds(0.05f);
	}
}
