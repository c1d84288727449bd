/*
 * Base asset for items: the prefab id that ItemSlot resolves under Prefabs/Items, the sound ids
 * for pickup, placement and examining, and a model height from 0 to 2.
 */
using UnityEngine;

namespace DiskCardGame;

public class ItemData : ScriptableObject
{
	[SerializeField]
	private string prefabId;

	[Header("Sound")]
	public string pickupSoundId;

	public string placedSoundId;

	public string examineSoundId;

	[Header("Model")]
	[Range(0f, 2f)]
	public float modelHeight = 1f;

	public virtual string PrefabId => prefabId;

	public void DebugSetPrefabId(string prefabId)
	{
		this.prefabId = prefabId;
	}
}
