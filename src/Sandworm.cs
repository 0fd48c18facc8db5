using UnityEngine;

/// <summary>
/// One worm of the worm container. Its position is its tail; the body reaches length units up.
/// Charge makes it rush up until it has passed the top of the view; it then waits below the view.
/// </summary>
public class Sandworm : MonoBehaviour
{
	public float length = 150.0f;
	public float speed = 400.0f;

	private bool mCharging;

	public bool Visible()
	{
		Camera camera = Camera.main;
		return camera.WorldToViewportPoint(transform.position).y < 1
			&& camera.WorldToViewportPoint(transform.position + Vector3.up * length).y > 0;
	}

	public bool Charging()
	{
		return mCharging;
	}

	public float Length()
	{
		return length;
	}

	public void Charge()
	{
		mCharging = true;
	}

	void Update()
	{
		if(!mCharging)
		{
			return;
		}
		transform.position += Vector3.up * speed * EnemyTime.deltaTime;
		if(Camera.main.WorldToViewportPoint(transform.position).y > 1)
		{
			// Parked where LevelDirector parks waiting worms: half a screen below the view.
			mCharging = false;
			Vector3 position = transform.position;
			position.y = Camera.main.ScreenToWorldPoint(new Vector3(0, -Screen.height / 2.0f)).y - length;
			transform.position = position;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.name == "Avatar")
		{
			other.GetComponent<Avatar>().Eat();
		}
	}
}
