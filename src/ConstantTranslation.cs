/*
 * Moves the object along direction by speed units per second in physics steps.
 */
using UnityEngine;
using Holoville.HOTween;

public class ConstantTranslation : MonoBehaviour {
	public Vector3 direction;
	public float speed;
	
	void FixedUpdate () {
		transform.position += direction * (speed * Time.fixedDeltaTime);
	}
}
