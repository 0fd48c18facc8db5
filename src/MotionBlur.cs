using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// While enabled, leaves fading copies of its sprite behind, taken from motionBlurPool.
/// </summary>
public class MotionBlur : MonoBehaviour
{
	public ObjectPool motionBlurPool;

	private const float kInterval = 0.05f;
	private const float kFadeTime = 0.2f;
	private float mTimer;
	private List<SpriteRenderer> mGhosts = new List<SpriteRenderer>();
	private List<float> mGhostAges = new List<float>();

	void Update()
	{
		for(int i = mGhosts.Count - 1; i >= 0; --i)
		{
			mGhostAges[i] += Time.deltaTime;
			if(mGhostAges[i] >= kFadeTime)
			{
				ReleaseGhost(i);
			}
			else
			{
				mGhosts[i].color = new Color(1, 1, 1, 0.5f * (1 - mGhostAges[i] / kFadeTime));
			}
		}

		mTimer -= Time.deltaTime;
		if(motionBlurPool == null || mTimer > 0)
		{
			return;
		}
		mTimer = kInterval;
		SpriteRenderer source = GetComponentInChildren<SpriteRenderer>();
		SpriteRenderer ghost = motionBlurPool.SpawnFromPool().GetComponent<SpriteRenderer>();
		ghost.sprite = source.sprite;
		ghost.sortingOrder = source.sortingOrder - 1;
		ghost.color = new Color(1, 1, 1, 0.5f);
		ghost.transform.position = source.transform.position;
		ghost.transform.rotation = source.transform.rotation;
		ghost.transform.localScale = source.transform.lossyScale;
		mGhosts.Add(ghost);
		mGhostAges.Add(0.0f);
	}

	/// <summary>
	/// Disabling, deactivating or destroying the source hands its ghosts back at once.
	/// </summary>
	void OnDisable()
	{
		for(int i = mGhosts.Count - 1; i >= 0; --i)
		{
			ReleaseGhost(i);
		}
	}

	private void ReleaseGhost(int i)
	{
		// A scene load may have destroyed the pooled ghost already.
		if(mGhosts[i] != null)
		{
			mGhosts[i].GetComponent<PoolableObject>().ReturnToPool();
		}
		mGhosts.RemoveAt(i);
		mGhostAges.RemoveAt(i);
	}
}
