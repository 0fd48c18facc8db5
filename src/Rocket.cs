using UnityEngine;

/// <summary>
/// A pooled rocket; it goes back to its pool after lifetime seconds or when it explodes.
/// </summary>
public class Rocket : MonoBehaviour
{
	public enum RocketExplosionReason
	{
		EnemyDestroyed
	}

	public SpriteRenderer sprite;
	public GameObject explosionPrefab;
	public float lifetime = 2.0f;

	private float mAge;

	void OnEnable()
	{
		mAge = 0.0f;
	}

	void Update()
	{
		mAge += Time.deltaTime;
		if(mAge > lifetime)
		{
			GetComponent<PoolableObject>().ReturnToPool();
		}
	}

	/// <summary>
	/// rocket is the hit collider's object: the rocket or one of its children. A rocket that
	/// already exploded this frame (hitting two enemies at once) is not exploded again.
	/// </summary>
	public static void PlayRocketLauncherExplosion(GameObject rocket, RocketExplosionReason reason)
	{
		if(!rocket.activeInHierarchy)
		{
			return;
		}
		Rocket owner = rocket.transform.GetComponentInParent<Rocket>();
		GameObject explosion = Instantiate(owner.explosionPrefab);
		explosion.transform.position = owner.transform.position;
		Destroy(explosion, 1.0f);
		SoundManager.instance.PlayEffect("Explosion");
		owner.GetComponent<PoolableObject>().ReturnToPool();
	}
}
