/*
 * On each managed update, hides every bounty-tier object and then shows the one matching the saved
 * bounty tier. That object's renderers are shown only while the player marker renderer is enabled
 * and active.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class HoloBountyIcons : ManagedBehaviour
	{
		[SerializeField]
		private Renderer playerMarkerRenderer;

		[SerializeField]
		private GameObject[] bountyTierObjects;

		private void Start()
		{
			// Making the icons a root object means they no longer follow their original parent's
			// transform.
			transform.parent = null;
		}

		public override void ManagedUpdate()
		{
			UpdateBounty();
		}

		private void UpdateBounty()
		{
			for (int i = 0; i < bountyTierObjects.Length; i++)
			{
				bountyTierObjects[i].SetActive(false);
			}

			if (Part3SaveData.Data.BountyTier > 0)
			{
				// The tier is capped at the array length and made zero-based: tier 5 with 3
				// objects picks index 2, and tier 1 picks index 0.
				GameObject bountyTierObject = bountyTierObjects[Mathf.Min(bountyTierObjects.Length, Part3SaveData.Data.BountyTier) - 1];
				
				bountyTierObject.SetActive(true);

				foreach (Renderer renderer in bountyTierObject.GetComponentsInChildren<Renderer>(true))
				{
					renderer.enabled = playerMarkerRenderer.gameObject.activeInHierarchy && playerMarkerRenderer.enabled;
				}
			}
		}
	}
}
