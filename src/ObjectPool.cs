using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out active copies of prefab. An instance is free again once ReturnToPool has
/// deactivated it.
/// </summary>
public class ObjectPool : MonoBehaviour
{
	public GameObject prefab;

	private List<GameObject> mObjects = new List<GameObject>();

	public GameObject SpawnFromPool()
	{
		return SpawnFromPool(transform);
	}

	public GameObject SpawnFromPool(Transform parent)
	{
		GameObject obj = mObjects.Find(o => !o.activeSelf);
		if(obj == null)
		{
			obj = Instantiate(prefab);
			PoolableObject poolable = obj.GetComponent<PoolableObject>();
			if(poolable == null)
			{
				poolable = obj.AddComponent<PoolableObject>();
			}
			poolable.pool = this;
			mObjects.Add(obj);
		}
		obj.transform.parent = parent;
		obj.SetActive(true);
		return obj;
	}
}
