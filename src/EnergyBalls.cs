using UnityEngine;

/// <summary>
/// Two balls joined by a deadly beam: the child collider EnergyBeam spans them and the Lightning
/// component draws bolts between them. The pair turns with the root; it moves on EnemyTime.
/// </summary>
public class EnergyBalls : MonoBehaviour
{
	public enum EnergyBallInitialOrientation
	{
		Horizontal,
		RandomOrientation
	}

	public Transform ball1;
	public Transform ball2;
	public BoxCollider energyBeam;
	/// <summary>
	/// Distance between the ball centres before any expansion.
	/// </summary>
	public float separation = 40.0f;

	private float mAngle;
	private float mSpinSpeed;
	private float mExpandSpeed;
	private float mExpandPause;
	private float mExpandAmount;
	private float mExpansion;
	private float mExpandDirection = 1.0f;
	private float mPauseTimer;
	/// <summary>
	/// Starts above zero so the first bolts come after Lightning has started.
	/// </summary>
	private float mBoltTimer = 0.05f;

	public void SetupInitialPositions(EnergyBallInitialOrientation orientation, float separation)
	{
		this.separation = separation;
		mAngle = orientation == EnergyBallInitialOrientation.Horizontal ? 0 : Random.Range(0, 360.0f);
	}

	/// <summary>
	/// The separation grows by amount and shrinks back at speed units per second, pausing pause
	/// seconds at each end.
	/// </summary>
	public void StartExpandContractMovement(float speed, float pause, float amount)
	{
		mExpandSpeed = speed;
		mExpandPause = pause;
		mExpandAmount = amount;
	}

	public void StartSpinMovement(float degreesPerSecond)
	{
		mSpinSpeed = degreesPerSecond;
	}

	void FixedUpdate()
	{
		float dt = EnemyTime.fixedDeltaTime;
		mAngle += mSpinSpeed * dt;
		mPauseTimer -= dt;
		if(mPauseTimer < 0)
		{
			mExpansion = Mathf.Clamp(mExpansion + mExpandDirection * mExpandSpeed * dt, 0, mExpandAmount);
			if(mExpansion == 0 || mExpansion == mExpandAmount)
			{
				mExpandDirection = -mExpandDirection;
				mPauseTimer = mExpandPause;
			}
		}

		float distance = separation + mExpansion;
		transform.rotation = Quaternion.Euler(0, 0, mAngle);
		ball1.localPosition = Vector3.left * distance / 2.0f;
		ball2.localPosition = Vector3.right * distance / 2.0f;
		energyBeam.size = new Vector3(distance, 6);

		// Short-lived bolts, renewed often so they follow the moving balls; only near the view.
		mBoltTimer -= Time.fixedDeltaTime;
		if(mBoltTimer < 0)
		{
			mBoltTimer = 0.05f;
			float viewY = Camera.main.WorldToViewportPoint(transform.position).y;
			if(viewY > -0.5f && viewY < 1.5f)
			{
				GetComponent<Lightning>().GenerateLightning(ball1.position, ball2.position, 1, 0.1f);
			}
		}
	}
}
