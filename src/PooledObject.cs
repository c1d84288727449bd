/*
 * The prefab side of ObjectPool. GetPooledInstance lazily creates one pool for this prefab and
 * draws instances from it. ReturnToPool hands an instance back, or destroys it when it has no
 * pool.
 */
using UnityEngine;

public class PooledObject : ManagedBehaviour
{
	private ObjectPool poolInstance;

	public ObjectPool Pool { get; set; }

	public T GetPooledInstance<T>() where T : PooledObject
	{
		if (poolInstance == null)
		{
			poolInstance = ObjectPool.GetPool(this);
		}
		return (T)poolInstance.GetObject();
	}

	public void ReturnToPool()
	{
		// Pool is set only on instances that ObjectPool created, so an object placed in the scene
		// is destroyed instead.
		if ((bool)Pool)
		{
			Pool.AddObject(this);
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}
}
