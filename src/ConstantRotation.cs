/*
 * Spins the object about z at speed degrees per second.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour {
	public float speed;
	
	void Update () {
		transform.Rotate(new Vector3(0f, 0f, speed * Time.deltaTime));
	}
}
