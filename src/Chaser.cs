/*
 * Drives a flying enemy that hovers at a shifting offset around the avatar, turns to face it, and
 * fires beams on a random timer before flying off sideways after three shots. FixedUpdate does the
 * work. It refreshes the warning line and the centre tint, and re-rolls the hover parameters every
 * 2 to 4 s. It then moves toward the hover point, rotates, and counts mFireTimer down once the
 * chaser has entered the vertical band that VisibleEnough checks. FireBeam spawns a child Beam;
 * while one exists, Firing() is true, and both movement and the countdown stop. A rocket hit
 * counts only when the chaser is above the avatar or its sprite is visible.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using EasyMobile;

public class Chaser : MonoBehaviour {
	public float chaseSpeed;
	public Beam beamPrefab;
	public ParticleSystem firePrepSystem;
	public SpriteRenderer mainSprite;
	public SpriteRenderer centerSprite;
	
	private Vector3 mTargetDirection;
	private float mTargetHover;
	private float mHoverTimeOffset;
	private float mHoverRate;
	
	private float mPrevSpeed;
	
	private Avatar mAvatar;
	
	private float mHoverRecalculationTimer = 3f;
	
	/// <summary>
	/// Start overwrites this with a random 1.5 to 4 s, and each shot resets it to 1 to 3 s.
	/// </summary>
	private float mFireTimer = 1.5f;
	
	private int mShotsBeforeExit = 3;
	
	private int mShotCount = 0;
	
	private Vector3 mExitPosition;
	private float mExitTime = 0f;
	private bool mStartedFirePrep = false;
	private bool mAlerting = false;
	
	public GameObject warningLine;
	private float mWarningLineTimer = 0f;
	private float mWarningLineWidth = 0f;
	
	void Start () {
		mAvatar = GameObject.Find ("Avatar").GetComponent<Avatar>();
		mTargetDirection = Vector3.up;
		mFireTimer = UnityEngine.Random.Range(1.5f, 4f);
		SetSortingOrder();
		CalculateHoverParameters();
		warningLine.SetActive(false);
	}
	
	/// <summary>
	/// Shared by all chasers: each takes the next pair of orders (main, then centre) in steps of 2,
	/// wrapping to 0 above 10, so six consecutive chasers get distinct layers.
	/// </summary>
	private static int mOrderInLayer = 2;
	
	private void SetSortingOrder() {
		mainSprite.sortingOrder = mOrderInLayer;
		centerSprite.sortingOrder = mOrderInLayer+1;
		mOrderInLayer += 2;
		if (mOrderInLayer > 10) {
			mOrderInLayer = 0;
		}
	}
	
	private void CalculateHoverParameters() {
		mTargetHover = UnityEngine.Random.Range(55f, 80f);
		// Turns the current direction by up to 60 degrees either way about z, so the offset drifts
		// instead of jumping.
		mTargetDirection = UnityEngine.Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-60f, 60f)) * mTargetDirection;
		mHoverTimeOffset = UnityEngine.Random.Range(0f, 5f);
		mHoverRate = UnityEngine.Random.Range(1f, 6f);
	}
	
	private bool Visible() {
		return mainSprite.isVisible;
	}

	/// <summary>
	/// Viewport y must lie between 0.1 and 0.85 of the screen height.
	/// </summary>
	private bool VisibleEnough() {
		Vector3 position = Camera.main.WorldToViewportPoint(transform.position);
		return position.y < 0.85f && position.y > 0.1f;
	}
	
	private void UpdateWarningLines() {
		// The line shows in the last 1.5 s before a shot and pulses faster (8 instead of 4) below
		// 0.75 s.
		warningLine.SetActive(!Leaving() && !Firing() && mFireTimer < 1.5f);
		LineRenderer lr = warningLine.GetComponent<LineRenderer>();
		if (!warningLine.activeSelf) {
			mWarningLineTimer = 0;
			mWarningLineWidth = 1;
		} else {
			float lineTimerMultiplier = 2f;
			Color lineColor = new Color(244f / 255f, 50f / 255f, 29f / 255f);
			if (mFireTimer < 0.75f) {
				lineTimerMultiplier = 8f;
			} else if (mFireTimer < 1.5f) {
				lineTimerMultiplier = 4f;
			}
			mWarningLineTimer += EnemyTime.deltaTime * lineTimerMultiplier;
			mWarningLineWidth = Mathf.Max(1f, Mathf.Min(2.5f, mWarningLineWidth + EnemyTime.deltaTime * 0.5f));
			float lineAlpha = (Mathf.Sin(mWarningLineTimer * Mathf.PI) + 1f) / 2f * (0.75f) + (0.25f);
			lineColor.a = lineAlpha;
			lr.SetColors(lineColor, lineColor);
			lr.SetWidth(mWarningLineWidth, mWarningLineWidth);
		}
	}
	
	private void FixedUpdate() {
		UpdateWarningLines();
		// Once the chaser has been inside the band while not firing, mStartedFirePrep stays true
		// until FireBeam clears it, so the countdown keeps running even if the chaser leaves the
		// band.
		bool isVisible = mStartedFirePrep || (VisibleEnough() && !Firing());
		mStartedFirePrep = isVisible || mStartedFirePrep;
		firePrepSystem.gameObject.SetActive(mStartedFirePrep);
		Color c = Color.white;
		if (mFireTimer < 0.75f || Firing()) {
			c = Color.red;
		}
		
		// The alert sound plays once per shot as the last 0.75 s begins; FireBeam resets
		// mAlerting.
		if (mFireTimer < 0.75 && !Firing() && !mAlerting) {
			SoundManager.instance.PlayEffect("Laser2");
			mAlerting = true;
		}
		
		// The centre turns red in the final 0.75 s and for as long as the beam exists.
		transform.FindChild("chase_a_center").GetComponent<SpriteRenderer>().color = c;
		// While a beam exists, the chaser neither moves, turns, nor counts down.
		if (Firing()) {
			return;
		}
		
		mHoverRecalculationTimer -= EnemyTime.fixedDeltaTime;
		if (mHoverRecalculationTimer <= 0f) {
			mHoverRecalculationTimer = UnityEngine.Random.Range(2f, 4f);
			CalculateHoverParameters();
		}
		
		// The hover adds 0 to 50 to the 55 to 80 base, so the target sits 55 to 130 units from the
		// avatar.
		float hover = (UnityEngine.Mathf.Sin((Time.time + mHoverTimeOffset) * mHoverRate) + 1f) / 2f * 50f;
		float hoverDistance = mTargetHover + hover;
		
		Vector3 target = mAvatar.transform.position + mTargetDirection * hoverDistance;
		Vector3 toTarget = target - transform.position;
		
		float dist = toTarget.magnitude;
		Vector3 to = toTarget.normalized;
		
		// Speed is chaseSpeed times dist/2, clamped to 1 to 3 times chaseSpeed; for example,
		// chaseSpeed 10 and dist 40 give 200, which is clamped to 30.
		float speed = chaseSpeed * Mathf.Pow (dist / 2f, 1f);
		float max = 3f;
		
		if (speed < chaseSpeed) {
			speed = chaseSpeed;
		} 
		
		if (speed > chaseSpeed * max) {
			speed = chaseSpeed * max;
		}
		
		// Trailing more than 50 units below the avatar doubles the speed.
		if (transform.position.y + 50f < mAvatar.transform.position.y) {
			speed = speed * 2f;
		}
	
		if (!Leaving()) {
			transform.position = transform.position + to * speed * EnemyTime.fixedDeltaTime;
		} else {
			// The exit point is chosen once, 300 units right when x is positive, otherwise left;
			// the chaser then closes twice the remaining distance per second.
			if (UnityEngine.Mathf.Approximately(mExitPosition.magnitude, 0f)) {
				Vector3 pos = Vector3.left;
				if (transform.position.x > 0f) {
					pos = Vector3.right;
				}
				pos.y = 0f;
				pos.Normalize();
				mExitPosition = transform.position + pos * 300f;
			}
			Vector3 toExitPosition = mExitPosition - transform.position;
			float exitDistance = toExitPosition.magnitude;
			toExitPosition.Normalize();
			transform.position += (toExitPosition * exitDistance * Time.deltaTime * 2f);
			mExitTime += Time.fixedDeltaTime;
			if (mExitTime > 1f) {
				Destroy(gameObject);
				// Destroy waits for the end of the frame; disabled, no further physics step of this
				// frame counts the exit again.
				enabled = false;
				DailyMissionRegistry.instance.RegisterProgress("Pacifist", 1);
			}
		}
		
		Vector2 chaserPosition = new Vector2(transform.position.x, transform.position.y);
		Vector2 avatarPosition = new Vector2(mAvatar.transform.position.x, mAvatar.transform.position.y);
		
		// The angle is from the avatar to the chaser minus 90 degrees, so the chaser's local -y
		// faces the avatar, which is the direction a beam rotated -90 degrees points.
		float angle = Mathf.Atan2(chaserPosition.y - avatarPosition.y, chaserPosition.x - avatarPosition.x) * Mathf.Rad2Deg - 90.0f;
		
		Quaternion currentRotation = transform.rotation;
		Quaternion targetRotation = Quaternion.Euler(0f, 0f, angle);
		
		float multiplier = 1f;
		// The turn rate is 13 degrees per second, scaled by EnemyTime.multiplier and doubled when
		// the euler z values differ by more than 45.
		if (Mathf.Abs (currentRotation.eulerAngles.z - targetRotation.eulerAngles.z) > 45f) {
			multiplier = 2f;
		}
		
		transform.rotation = UnityEngine.Quaternion.RotateTowards(currentRotation, targetRotation, 13f * Time.fixedDeltaTime * EnemyTime.multiplier * multiplier);
		
		// The countdown runs only after fire prep has started, and not while leaving or firing.
		if (isVisible) {
			if (!Leaving() && !Firing()) {
				mFireTimer -= EnemyTime.fixedDeltaTime;
				if (mFireTimer <= 0f) {
					mFireTimer = UnityEngine.Random.Range(1f, 3f);
					FireBeam();
				}
			}
		}
	}
	
	private void FireBeam() {
		mStartedFirePrep = false;
		mAlerting = false;
		Beam beam = Instantiate(beamPrefab);
		beam.name = "Beam";
		beam.transform.position = transform.position;
		beam.transform.parent = transform;
		beam.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, -90f);
		mShotCount++;
		SoundManager.instance.PlayEffect("Laser1");
	}
	
	private bool Firing() {
		return GetComponentInChildren<Beam>() != null;
	}
	
	private bool Leaving() {
		return mShotCount >= mShotsBeforeExit && !Firing();
	}
	
	private void OnCollisionEnter(Collision collision) {
		// A hit counts only while the chaser is above the avatar or its main sprite is visible.
		bool visible = transform.position.y > mAvatar.transform.position.y || Visible();
		if (collision.collider.name.StartsWith("Rocket") && visible) {
			DailyMissionRegistry.instance.RegisterProgress("DestroyChasers", 1);
			if (mAvatar.transform.position.y > transform.position.y) {
				DailyMissionRegistry.instance.RegisterProgress("DestroyAbove", 1);
				DailyMissionRegistry.instance.RegisterProgress("DestroyAboveSingle", 1);
			}
			Destroy(gameObject);
			int points = 100 * GameData.instance.scoreMultiplier;
			GameData.instance.score += points;
			
			GameplayUI.instance.CreatePointPopupAtWorldPosition(points, transform.position);
			Rocket.PlayRocketLauncherExplosion(collision.collider.gameObject, Rocket.RocketExplosionReason.EnemyDestroyed);
		}
	}
}
