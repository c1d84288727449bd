/*
 * Adds copies of a template object under an orbit parent and plays a "destroy" animation on a
 * child animator.
 */
using UnityEngine;
using DiskCardGame;

namespace DiskCardGame;

public class MoonAnimatedPortrait : ManagedBehaviour
{
	[SerializeField]
	private Transform orbitParent;

	[SerializeField]
	private GameObject orbitingObject;

	public void InstantiateOrbitingObject()
	{
		Object.Instantiate(orbitingObject, orbitParent).SetActive(true);
	}

	public void PlayDestroyAnimation()
	{
		GetComponentInChildren<Animator>().Play("destroy", 0, 0f);
	}
}
