/*
 * Recycles instances of one prefab. GetObject reactivates the most recently returned instance or
 * instantiates a new one under the pool's GameObject. AddObject deactivates a returned instance
 * and stores it. GetPool creates a new pool GameObject on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : ManagedBehaviour
{
	private List<PooledObject> availableObjects = new List<PooledObject>();

	private PooledObject prefab;

	public static ObjectPool GetPool(PooledObject prefab)
	{
		GameObject poolObject = new GameObject(prefab.name + " Pool");
		ObjectPool objectPool = poolObject.AddComponent<ObjectPool>();
		objectPool.prefab = prefab;
		return objectPool;
	}

	public PooledObject GetObject()
	{
		int lastIndex = availableObjects.Count - 1;
		// Destroyed entries are pruned only from the end, so one lying under a live entry stays
		// until it reaches the end.
		while (lastIndex >= 0 && availableObjects[lastIndex] == null)
		{
			availableObjects.RemoveAt(lastIndex);
			lastIndex--;
		}
		PooledObject pooledObject;
		if (lastIndex >= 0)
		{
			pooledObject = availableObjects[lastIndex];
			availableObjects.RemoveAt(lastIndex);
			pooledObject.gameObject.SetActive(true);
		}
		else
		{
			pooledObject = Object.Instantiate(prefab);
			pooledObject.transform.SetParent(base.transform, false);
			// Only newly instantiated objects are bound to this pool. Reused ones keep the binding
			// they got here.
			pooledObject.Pool = this;
		}
		return pooledObject;
	}

	public void AddObject(PooledObject obj)
	{
		obj.gameObject.SetActive(false);
		availableObjects.Add(obj);
	}
}
