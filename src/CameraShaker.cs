/*
 * Shakes the camera sideways for 0.25 s of unscaled time after Shake, adding a sine offset scaled
 * by the intensity to its position each frame.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour {
	private Camera mCamera;
	
	private float mShakeTime = 0;
	
	public bool shaking {
		get { return mShakeTime > 0f; }
	}

	private float mShakeIntensity = 0f;
	
	void Start () {
		mCamera = GetComponent<Camera>();
	}
	
	void Update () {
		if (mShakeTime > 0) {
			Vector3 pos = mCamera.transform.position;
			pos += new Vector3(Mathf.Sin(mShakeTime * 45f), 0f, 0f) * mShakeIntensity;
			mShakeTime -= Time.unscaledDeltaTime;
			mCamera.transform.position = pos;
		}
	}
	
	public void Shake(float intensity) {
		mShakeTime = 0.25f;
		mShakeIntensity = intensity;
	}
}
