/*
 * Table slot that owns one item. Creating an item destroys any existing one, instantiates the
 * prefab named by the data's PrefabId as a child at the slot's origin, and hands it the data.
 */
using UnityEngine;

namespace DiskCardGame;

public class ItemSlot : MainInputInteractable
{
	public Item Item { get; private set; }

	public Vector3 OriginalLocalPos { get; private set; }

	private void Awake()
	{
		OriginalLocalPos = base.transform.localPosition;
	}

	public virtual void CreateItem(ItemData data, bool skipDropAnimation = false)
	{
		if (Item != null)
		{
			Object.Destroy(Item.gameObject);
		}
		GameObject itemObject = Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/Items/" + data.PrefabId), base.transform);
		itemObject.transform.localPosition = Vector3.zero;
		Item = itemObject.GetComponent<Item>();
		Item.SetData(data);
		if (skipDropAnimation)
		{
			Item.PlayEnterAnimation(immediate: true);
		}
	}

	public void DestroyItem()
	{
		Object.Destroy(Item.gameObject);
		Item = null;
	}
}
