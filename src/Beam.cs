/*
 * Builds a wobbling beam from a growing list of control points: three at Awake, then one more per
 * physics step up to 30, each 100/3 units further along local x. Every frame Oscillate offsets the
 * points, CurveMeshGenerator rebuilds the mesh, and the head is placed at the curve's end.
 * LateUpdate then stretches the box collider to the beam length. A tween chain fades the beam in,
 * holds it, fades it out and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Beam : MonoBehaviour 
{
	private Material mGlowMaterial;
	private float mHoldTime;
	private List<Vector3> mControlPoints = new List<Vector3>();
	private List<Vector3> mOriginalControlPoints = new List<Vector3>();
	private GoTweenChain mTweenChain;

	/// <summary>
	/// Read only in Start, so it must be set before the first frame to affect the hold.
	/// </summary>
	public float holdTime 
	{
		get
		{
			return mHoldTime;
		}
		set
		{
			mHoldTime = value;
		}
	}

	public MeshRenderer beamRenderer;
	public GameObject head;
	public BoxCollider boxCollider;

	void Awake()
	{
		for(int i = 0; i < 3; ++i)
		{
			Extend();
		}
	}

	void Extend()
	{
		if(mControlPoints.Count < 30)
		{
			int curveIndex = mControlPoints.Count;
			// With 30 points the last sits at 29 × 100/3 ≈ 966.7 units.
			Vector3 controlPoint = Vector3.right * (100.0f / 3.0f) * curveIndex;
			mControlPoints.Add(controlPoint);
			mOriginalControlPoints.Add(controlPoint);
		}
	}

	void Start () 
	{
		mTweenChain = new GoTweenChain();
		mTweenChain.autoRemoveOnComplete = true;
		
		mTweenChain.append(beamRenderer.material.colorTo(0.2f, new Color(1,1,1,1.0f), "_Color"));
		mTweenChain.appendDelay(mHoldTime);
		mTweenChain.append(beamRenderer.material.colorTo(0.4f, new Color(1,1,1,0.0f), "_Color"));
		mTweenChain.setOnCompleteHandler(OnAnimationFinished);
		mTweenChain.play();
	}

	void Oscillate()
	{
		float waveSpeed = 50.0f;
		float waveAmplitude = 2.0f;
		// Point 0 stays fixed. Neighbours alternate sign, multiples of 4 use sine and the rest
		// cosine, each moving up to 2 units vertically.
		for(int i = 1; i < mControlPoints.Count; ++i)
		{
			float sign = i % 2 == 0 ? 1 : -1;
			float sin = i % 4 == 0 ? Mathf.Sin(Time.time * waveSpeed) : Mathf.Cos(Time.time * waveSpeed);
			float pointSin = sin * waveAmplitude * sign;
			mControlPoints[i] = mOriginalControlPoints[i] + Vector3.up * pointSin;
		}
	}

	void Update () 
	{
		Oscillate();
		CurveMeshGenerator generator = GetComponent<CurveMeshGenerator>();
		generator.UpdateMesh(mControlPoints, 10);
		UpdateHead(generator.EndCenter(), generator.EndHeading());
	}

	void FixedUpdate()
	{
		Extend();
	}

	void LateUpdate()
	{
		UpdateColliders();
	}

	void UpdateColliders()
	{
		Vector3 start = mControlPoints[0];
		Vector3 end = mControlPoints[mControlPoints.Count - 1];
		// Uses the straight-line distance from first to last point; the box starts at the origin,
		// spans that distance along x and is 7 high.
		float distance = (end - start).magnitude;
		boxCollider.center = new Vector3(distance / 2.0f, 0, 0);
		boxCollider.size = new Vector3(distance, 7);
	}

	private void OnAnimationFinished(AbstractGoTween tween)
	{
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		// Clears the chain and all tweens targeting the beam's transform, material, renderer or
		// object, so none run against a destroyed target.
		if(mTweenChain != null)
		{
			mTweenChain.destroy();
		}
		Go.killAllTweensWithTarget(transform);
		Go.killAllTweensWithTarget(beamRenderer.material);
		Go.killAllTweensWithTarget(beamRenderer);
		Go.killAllTweensWithTarget(gameObject);
	}

	private void UpdateHead(Vector3 center, Vector3 heading)
	{
		if(head == null)
		{
			return;
		}
		head.transform.localPosition = center;
		float angle = Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg;
		head.transform.localRotation = Quaternion.Euler(0,0,angle);
	}
}
