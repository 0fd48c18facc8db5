/*
 * Draws short-lived jagged bolts between two points on LineRenderers taken from a scene object
 * pool. GenerateLightning spawns one pooled object per bolt, records it in mLines and mBolts, and
 * draws it at once. Update redraws all live bolts with new random offsets whenever the refresh
 * timer runs out, and retires expired ones. Start must find the pool and container before
 * GenerateLightning runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lightning : MonoBehaviour 
{
	public struct LightningLine
	{
		public LineRenderer lineRenderer { get; set; }
		public Vector3 start { get; set; }
		public Vector3 end { get; set; }
		public float creationTime { get; set; }
		public float lifetime { get; set; }
	};

	public GameObject lightningPrefab;
	private ObjectPool mLightningPool;
	private Transform mLightningContainer;
	
	/// <summary>
	/// mLines and mBolts are filled and pruned together, so OnDestroy hands back only the bolts
	/// still in use.
	/// </summary>
	private List<LightningLine> mLines = new List<LightningLine>(1024);
	private List<GameObject> mBolts = new List<GameObject>(1024);
	private float mSegmentLength = 10;
	/// <summary>
	/// Counts down in scaled time, so redrawing pauses when the time scale is zero. Expiry in
	/// KillOldLightning uses unscaled time and keeps running.
	/// </summary>
	private float mRefreshTimer = 0.05f;

	private float kRefreshTime = 0.05f;
	private float mVariance = 3;

    // Use this for initialization
    void Start () 
	{
		// Low performance mode redraws every 0.25 s instead of 0.05 s and uses fewer,
		// wider-swinging points (segment 20, offset up to 6).
		if (Game.instance.lowPerformance)
		{
			kRefreshTime *= 5f;
			mSegmentLength *= 2f;
			mVariance *= 2f;
		}

		mLightningPool = GameObject.Find("LightningPool").GetComponent<ObjectPool>();
		mLightningContainer = GameObject.Find("LightningContainer").transform;
    }

	private void OnDestroy()
	{
		// Return lightning to pool when this object is destroyed
		for (int i = 0; i < mBolts.Count; ++i)
		{
			if (mBolts[i] != null)
			{
				PoolableObject poolObj = mBolts[i].GetComponent<PoolableObject>();
				if (poolObj != null && poolObj.pool != null)
				{
					poolObj.ReturnToPool();
				}
			}
		}
	}
    
    // Update is called once per frame
    void Update () 
	{
		mRefreshTimer -= Time.deltaTime;
		if (mRefreshTimer < 0)
		{
			mRefreshTimer = kRefreshTime;

			RefreshLightning();
		}

		KillOldLightning();
    }

	void KillOldLightning()
	{
		// Return lightning to pool
		for (int i = 0; i < mLines.Count; ++i)
		{
			LightningLine line = mLines[i];
			// Returning the object and dropping it from mBolts here keeps OnDestroy from returning
			// it a second time. RemoveAll below uses the same test, and Time.unscaledTime does not
			// change within a frame, so it drops exactly these entries.
			if (Time.unscaledTime > line.creationTime + line.lifetime)
			{
				line.lineRenderer.gameObject.GetComponent<PoolableObject>().ReturnToPool();
				mBolts.Remove(line.lineRenderer.gameObject);
			}
		}

		// Remove
		mLines.RemoveAll(i => Time.unscaledTime > i.creationTime + i.lifetime);
	}

	void RefreshLightning()
	{
		for (int i = 0; i < mLines.Count; ++i)
		{
			CreateSegments(mLines[i]);
		}
	}

	public void GenerateLightning(Vector3 start, Vector3 end, int numBolts, float lifetime)
	{
		for (int i = 0; i < numBolts; ++i)
		{
			GameObject lightningObj = mLightningPool.SpawnFromPool(mLightningContainer);
            mBolts.Add(lightningObj);
			LineRenderer lineRenderer = lightningObj.GetComponent<LineRenderer>();

			LightningLine lightningLine = new LightningLine();
			lightningLine.lineRenderer = lineRenderer;
			lightningLine.start = start;
			lightningLine.end = end;
			lightningLine.creationTime = Time.unscaledTime;
			lightningLine.lifetime = lifetime;

			mLines.Add(lightningLine);
			
			CreateSegments(lightningLine);
		}
	}
	
	/// <summary>
	/// Points go along the straight line one segment apart; all but the first get random x and y
	/// offsets up to the variance, and the exact end is appended. With distance 25 and segment 10,
	/// points go at 0, 10 and 20, the loop stops once 3 × 10 ≥ 25, the end lands at index 3 and the
	/// count is trimmed to 4.
	/// </summary>
	void CreateSegments(LightningLine line)
	{
		Vector3 start = line.start;
		Vector3 end = line.end;
		LineRenderer lineRenderer = line.lineRenderer;

		float segmentLength = mSegmentLength;

		float totalDistance = Vector3.Distance(start, end);
		int numSegments = (int)(totalDistance / segmentLength);
		lineRenderer.SetVertexCount(numSegments + 20);
		
		// Generate segments
		int currentPoint = 0;
		Vector3 path = (end - start).normalized;
		Vector3 currentPosition = start;
		do
		{
			Vector3 newPosition = currentPosition;

			if (currentPoint > 0)
			{
				newPosition.x += Random.Range(-mVariance, mVariance);
				newPosition.y += Random.Range(-mVariance, mVariance);
			}
			
			lineRenderer.SetPosition(currentPoint, newPosition);
			
			currentPoint++;

            if (currentPoint * segmentLength >= totalDistance)
            {
                break;
            }

			currentPosition += path * segmentLength;
		}
		while (true);
		
		// Clamp end to end position
		lineRenderer.SetPosition(currentPoint, end);
		currentPoint++;
		
		// Clamp remaining points to end
		lineRenderer.SetVertexCount(currentPoint);
		
		// Randomize color
		Color color = new Color(1, 1, 1, Random.Range(0.2f, 1.0f));
		lineRenderer.SetColors(
			color,
			color);
	}
	
}
