/*
 * Glitches out each cannon model in list order, waiting a quarter second between them; it is a
 * coroutine, so the caller must run it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class CannonTableEffects : ManagedBehaviour
{
	[SerializeField]
	private List<Transform> cannonParents;

	public IEnumerator GlitchOutCannons()
	{
		foreach (Transform cannonParent in cannonParents)
		{
			GlitchOutAssetEffect.GlitchModel(cannonParent);
			yield return new WaitForSeconds(0.25f);
		}
	}
}
