/*
 * Slides the assigned chain root to the right at 20 units per second of physics time.
 */
using UnityEngine;

public class BallAndChain : MonoBehaviour
{
	public GameObject chainRoot;
	void FixedUpdate() 
	{
		chainRoot.transform.position += Vector3.right * Time.fixedDeltaTime * 20.0f;
	}
}
