using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools the objects the stage shows often (damage figures, spheres, coins): a borrowed object is
/// one of the prefab's inactive copies, or a new one when all are in use.
/// </summary>
public class CachedObjectManager : Singleton<CachedObjectManager>
{
	Dictionary<GameObject, List<CachedObject>> pools = new Dictionary<GameObject, List<CachedObject>>();

	/// <summary>Makes count copies of the prefab ahead of their use.</summary>
	public void PreCacheObject(GameObject prefab, int count)
	{
		List<CachedObject> made = new List<CachedObject>();
		for (int i = 0; i < count; ++i)
		{
			made.Add(BorrowObject(prefab));
		}
		foreach (CachedObject cached in made)
		{
			cached.gameObject.SetActive(false);
		}
	}

	public CachedObject BorrowObject(GameObject prefab)
	{
		List<CachedObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<CachedObject>();
			pools[prefab] = pool;
		}
		pool.RemoveAll(o => o == null);
		foreach (CachedObject cached in pool)
		{
			if (!cached.gameObject.activeSelf)
			{
				cached.gameObject.SetActive(true);
				return cached;
			}
		}
		GameObject obj = (GameObject)Instantiate(prefab);
		obj.transform.parent = transform;
		CachedObject created = obj.GetComponent<CachedObject>();
		if (created == null)
		{
			created = obj.AddComponent<CachedObject>();
		}
		pool.Add(created);
		return created;
	}
}
