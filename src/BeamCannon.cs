/*
 * Drives a wall-mounted enemy that bobs up and down while tracking a height above the avatar,
 * fires beams on a fixed countdown, and flies off sideways after its shots. FixedUpdate runs the
 * whole loop: it refreshes the warning lines, counts down mLockTimer and then mFireTimer, and
 * calls FireBeam, which resets both timers and sets mPreppingFire. OnChildAnimationFinished then
 * spawns the Beam as a child and clears that flag. Firing() treats either a child Beam or the flag
 * as busy, which pauses the countdown. A rocket collision destroys the cannon and awards points.
 */
using System;
using UnityEngine;
using EasyMobile;

public class BeamCannon : MonoBehaviour {
	public Beam beamPrefab;
	public GameObject variant1Container;
	public GameObject variant2Container;
	
	const float kLockTime = 2f;
	const float kFireTime = 0.15f;
	
	private bool mPreppingFire = false;
	
	private Avatar mAvatar;
	
	private Vector3 mStartPosition;
	private bool mStartPositionSet = false;
	private float mMovementTimer = 0f;
	private float mLockTimer = BeamCannon.kLockTime;
	private float mFireTimer = BeamCannon.kFireTime;
	private Animator mAnimator;
	private float mMovementFrequency = 1f;
	private float mMovementAmplitude = 30f;
	private float mDirection = 1f;
	
	public float movementTimer {
		get{ return mMovementTimer; }
		set{ mMovementTimer = value; }
	}
	
	public float movementFrequency {
		get { return mMovementFrequency; }
		set{ mMovementFrequency = value; }
	}
	
	public float movementAmplitude {
		get { return mMovementAmplitude; }
		set{ mMovementAmplitude = value; }
	}
	
	public float direction {
		get { return mDirection; }
		set{ mDirection = value; }
	}
	
	private int mShotsBeforeExit = 2;
	
	private int mShotCount = 0;
	
	private Vector3 mExitPosition;
	private float mExitTime = 0f;
	/// <summary>
	/// True once the shot count reaches mShotsBeforeExit and nothing is firing; with the default of
	/// 2, that is after the second beam is gone.
	/// </summary>
	private bool Leaving() {
		return mShotCount >= mShotsBeforeExit && !Firing();
	}
	
	private float mTarget;
	
	/// <summary>
	/// Height above the avatar that the cannon tracks; Start replaces any value within 0.2 of zero
	/// with a random 40 to 140.
	/// </summary>
	public float target {get{return mTarget;} set{mTarget = value;}}
	
	public GameObject[] warningLines;
	private float mWarningLineTimer = 0f;
	private float mWarningLineWidth = 0f;
	
	void UpdateWarningLines() {
		// The lines show during fire prep or in the last 0.75 s of the lock countdown, and never
		// while leaving.
		warningLines[0].SetActive(!Leaving() && (mPreppingFire || mLockTimer < 0.75f));
		warningLines[1].SetActive(!Leaving() && (mPreppingFire || mLockTimer < 0.75f));
		// Hidden lines reset the pulse phase and the width, so the next warning starts at width 1.
		if (!warningLines[0].activeSelf) {
			mWarningLineTimer = 0;
			mWarningLineWidth = 1;
		} else {
			Color lineColor = new Color(244f / 255f, 50f / 255f, 29f / 255f);
			float lineTimerMultiplier = 2f;
			// The pulse phase advances 12 per second during fire prep and 8 in the last 0.75 s of
			// lock.
			if (mPreppingFire) {
				lineTimerMultiplier = 12f;
			} else if (mLockTimer < 0.75f) {
				lineTimerMultiplier = 8f;
			} else if (mLockTimer < 1.5f) {
				lineTimerMultiplier = 4f;
			}
			mWarningLineTimer += EnemyTime.deltaTime * lineTimerMultiplier;
			// Width grows 0.5 per second, clamped to 1..2.5, so it reaches full width 3 s after a
			// reset.
			mWarningLineWidth = Mathf.Max(1f, Mathf.Min(2.5f, mWarningLineWidth + EnemyTime.deltaTime * 0.5f));
			// Alpha swings between 0.25 and 1: a sine of -1 gives 0.25, and a sine of 1 gives 0.25
			// + 0.75 = 1.
			float lineAlpha = (Mathf.Sin(mWarningLineTimer * Mathf.PI) + 1f) / 2f * (0.75f) + (0.25f);
			lineColor.a = lineAlpha;
			LineRenderer lr = warningLines[0].GetComponent<LineRenderer>();
			LineRenderer lr2 = warningLines[1].GetComponent<LineRenderer>();
			lr.SetColors(lineColor, lineColor);
			lr2.SetColors(lineColor, lineColor);
			lr.SetWidth(mWarningLineWidth, mWarningLineWidth);
			lr2.SetWidth(mWarningLineWidth, mWarningLineWidth);
		}
	}
	
	void FixedUpdate () {
		UpdateWarningLines();
		// Lock counts down first, then the fire timer, and the shot goes off when that reaches
		// zero; both stop while busy or leaving.
		if (!Firing() && !Leaving()) {
			if (mLockTimer > 0f) {
				mLockTimer -= EnemyTime.fixedDeltaTime;
			} else if (mFireTimer > 0f) {
				mFireTimer -= EnemyTime.fixedDeltaTime;
				if (mFireTimer <= 0f) {
					FireBeam();
				}
			}
			
		}
		
		if (!Firing() && mLockTimer > 0f) {
			mAnimator.Play ("wall_walker_idle");
		}
		
		// Tracking closes 5% of the vertical gap each step, slowed to 1% while firing or once lock
		// has dropped below zero.
		float trackingRate = 0.05f;
		if (Firing() || mLockTimer < 0f) {
			trackingRate = 0.01f;
		}
		
		// The bob centre is captured on the first physics step rather than in Start; tracking then
		// moves it.
		if (!mStartPositionSet) {
			mStartPosition = transform.position;
			mStartPositionSet = true;
		}
		
		if (!Leaving()) {
			Vector3 toPosition = mAvatar.transform.position + Vector3.up * mTarget;
			Vector3 vector = (toPosition - mStartPosition);
			float distance = vector.magnitude;
			vector.Normalize();
			// Only y follows: vector.y times distance is the raw vertical gap, so a gap of 100 at
			// rate 0.05 moves the centre 5 units.
			mStartPosition.y += vector.y * distance * trackingRate;
			mMovementTimer += EnemyTime.fixedDeltaTime;
			// The sine bob around the centre is scaled by the amplitude (default 30) and by
			// mDirection, which sets its sign.
			transform.position = mStartPosition + Vector3.up * UnityEngine.Mathf.Sin(mMovementTimer * movementFrequency) * movementAmplitude * mDirection;
		} else {
			// A zero exit position means it is not chosen yet; it is set once, 200 units right
			// when x is positive, otherwise left.
			if (UnityEngine.Mathf.Approximately(mExitPosition.magnitude, 0f)) {
				Vector3 pos = Vector3.left;
				if (transform.position.x > 0f) {
					pos = Vector3.right;
				}
				pos.y = 0f;
				pos.Normalize();
				mExitPosition = transform.position + pos * 200f;
			}
			Vector3 toExitPosition = mExitPosition - transform.position;
			float exitDistance = toExitPosition.magnitude;
			toExitPosition.Normalize();
			// The cannon moves 1.5 times the remaining distance per second, so it slows as it
			// nears; it is removed after 1 s.
			transform.position += (toExitPosition * exitDistance * Time.deltaTime * 1.5f);
			mExitTime += Time.deltaTime;
			if (mExitTime > 1f) {
				Destroy(gameObject);
				enabled = false;
				DailyMissionRegistry.instance.RegisterProgress("Pacifist", 1);
			}
		}
	}
	
	private void FireBeam() {
		mLockTimer = BeamCannon.kLockTime;
		mFireTimer = BeamCannon.kFireTime;
		mAnimator.Play ("wall_walker_fire");
		mPreppingFire = true;
		// The shot counts when prep starts, so Leaving still waits on Firing() until the beam
		// ends.
		mShotCount++;
		SoundManager.instance.PlayEffect("Laser2");
	}
	
	/// <summary>
	/// Places the beam 10 units along the facing given by the sign of x scale, 10 up (or 9 down for
	/// variant 2), and parents it so Firing() finds it.
	/// </summary>
	private void OnChildAnimationFinished(string str) {
		SoundManager.instance.PlayEffect("Laser1");
		Beam beam = Instantiate(beamPrefab);
		beam.name = "Beam";
		beam.transform.localScale = new Vector3 (Mathf.Sign(transform.localScale.x), 1f, 1f);
		float beamY = 10f;
		if (variant2Container.gameObject.activeSelf) {
			beamY = -9f;
		}
		beam.transform.position = transform.position + (Vector3.right * 10f * (Mathf.Sign (transform.localScale.x))) + Vector3.up * beamY;
		beam.transform.parent = transform;		
		mPreppingFire = false;
	}
	
	private bool Firing() {
		return GetComponentInChildren<Beam>() != null || mPreppingFire;
	}
	
	/// <summary>
	/// Any value other than 1 selects variant 2.
	/// </summary>
	public void SetVariant(int variant) {
		if (variant == 1) {
			variant1Container.SetActive(true);
			variant2Container.SetActive(false);
		} else {
			variant2Container.SetActive(true);
			variant1Container.SetActive(false);
		}
	}
	
	private void OnCollisionEnter(Collision collision) {
		if (collision.collider.name.StartsWith("Rocket")) {
			DailyMissionRegistry.instance.RegisterProgress("DestroyWallClimbers", 1);
			
			// When the avatar is above the cannon, the kill also counts toward both DestroyAbove
			// missions.
			if (mAvatar.transform.position.y > transform.position.y) {
				DailyMissionRegistry.instance.RegisterProgress("DestroyAbove", 1);
				DailyMissionRegistry.instance.RegisterProgress("DestroyAboveSingle", 1);
			}
			Destroy(gameObject);
			// Points are 100 times the score multiplier, shown at the cannon's position.
			int points = 100 * GameData.instance.scoreMultiplier;
			GameData.instance.score += points;
			GameplayUI.instance.CreatePointPopupAtWorldPosition(points, transform.position);
			Rocket.PlayRocketLauncherExplosion(collision.collider.gameObject, Rocket.RocketExplosionReason.EnemyDestroyed);
		}
	}
	
	void Start () {
		mAvatar = GameObject.Find ("Avatar").GetComponent<Avatar>();
		mAnimator = GetComponentInChildren<Animator>();
		if (UnityEngine.Mathf.Abs(mTarget) < 0.2f) {
			mTarget = UnityEngine.Random.Range(40f, 140f);
		}
		
		warningLines[0].SetActive(false);
		warningLines[1].SetActive(false);
	}
}
