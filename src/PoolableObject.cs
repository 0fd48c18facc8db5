using UnityEngine;

/// <summary>
/// An instance handed out by an ObjectPool.
/// </summary>
public class PoolableObject : MonoBehaviour
{
	public ObjectPool pool;

	public void ReturnToPool()
	{
		gameObject.SetActive(false);
	}
}
