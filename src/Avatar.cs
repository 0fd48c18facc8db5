/*
 * Drives a physics-driven avatar, either the player's or a background AI copy: each click or AI
 * tick aims the launcher, fires a pooled rocket and pushes the body away from the aim point.
 * Update runs darkener tracking, side-crossing tracking, the launcher kick, debug keys and the
 * loop check before input or AI. LateUpdate then records max height, makes the camera follow
 * vertically and clamps the avatar between side walls. Climbing past the camera stop fades to
 * white and reloads the scene, and the next Start fades back in. Eat plays the death tween chain,
 * which leads to mission-complete dialogs and the defeat menu. Game.instance.looping blocks death
 * during the loop transition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Avatar : MonoBehaviour 
{
	public GameObject rocketLauncher;
	public GameObject eatenContainer;
	public GameObject explosionPrefab;
	public GameObject deathScreenDarkener;
	public SpriteRenderer avatarSprite;
	public SpriteRenderer launcherSprite;
	public ObjectPool rocketPool;
	public ObjectPool backgroundRocketPool;
	
	private bool mEaten;
	private float mInitialCameraX;
	/// <summary>
	/// Height where the camera stops following; passing it by 70 (y &gt; 9470) starts the loop
	/// sequence in CheckLoop.
	/// </summary>
	private float mCameraStopY = 9400.0f;
	private Vector3 mLauncherBasePosition;

	public bool eaten
	{
		get
		{
			return mEaten;
		}
	}

	public bool aiControlled = false;
	private float mAITimer;
	private Vector3 mAIShootDirection;
	private Camera mCamera;

	private int mAvatarIdentifier = 0;
	private int mLauncherIdentifier = 0;

	/// <summary>
	/// Static copy of the launcher last chosen through ChangeLauncher, shared by every Avatar
	/// instance.
	/// </summary>
	public static int globalLauncherIdentifier { get; set; }

	void Start()
	{
		// Pools assigned in the inspector are kept; otherwise they are found by scene object name.
		if(rocketPool == null)
		{
			rocketPool = GameObject.Find("RocketPool").GetComponent<ObjectPool>();
		}
		if(backgroundRocketPool == null)
		{
			backgroundRocketPool = GameObject.Find("BackgroundRocketPool").GetComponent<ObjectPool>();
		}

		mCamera = Camera.main;
		// AI avatars measure aim and screen positions against the parallax camera instead of the
		// main one.
		if(aiControlled)
		{
			mCamera = GameObject.Find("Parallax3Camera").GetComponent<Camera>();
		}

		mInitialCameraX = mCamera.transform.position.x;

		// After a loop reload the darkener starts fully white and fades to transparent over one
		// second. Only then is looping cleared, so Eat stays disabled during the fade.
		if(Game.instance.looping && !aiControlled)
		{
			SpriteRenderer darkener = deathScreenDarkener.GetComponent<SpriteRenderer>();
			darkener.gameObject.SetActive(true);
			darkener.material.color = Color.white;
			darkener.material.colorTo(1.0f, new Color(1,1,1,0.0f), "_Color").setOnCompleteHandler(OnFadeInForLoopFinished);
		}
		else
		{
			mScreenHalf = 0;
		}

		mLauncherBasePosition = launcherSprite.transform.localPosition;
	}

	public void OnFadeInForLoopFinished(AbstractGoTween tween)
	{
		Game.instance.looping = false;
	}

	public void ChangeAvatar(int avatarIdentifier)
	{
		// -1 picks a random entry from the unlocked list; the chosen value is also stored as the
		// run's starting character.
		if(avatarIdentifier == -1)
		{
			avatarIdentifier = GameData.instance.unlockedCharacters[Random.Range(0, GameData.instance.unlockedCharacters.Count)];
		}

		mAvatarIdentifier = avatarIdentifier;
		GameData.instance.chosenCharacterAtRunStart = mAvatarIdentifier;
		avatarSprite.sprite = UnlockableData.instance.CharacterWithIdentifier(mAvatarIdentifier);
	}

	public void ChangeLauncher(int launcherIdentifier)
	{
		// Same as ChangeAvatar: -1 picks a random unlocked launcher, and the static and run-start
		// copies are updated too.
		if(launcherIdentifier == -1)
		{
			launcherIdentifier = GameData.instance.unlockedLaunchers[Random.Range(0, GameData.instance.unlockedLaunchers.Count)];
		}

		mLauncherIdentifier = launcherIdentifier;
		globalLauncherIdentifier = launcherIdentifier;
		GameData.instance.chosenLauncherAtRunStart = mLauncherIdentifier;
		launcherSprite.sprite = UnlockableData.instance.LauncherWithIdentifier(mLauncherIdentifier);
	}

	void UpdateDeathScreenDarkener()
	{
		if(deathScreenDarkener != null)
		{
			// Keeps the darkener at the avatar's height while leaving its x and z alone.
			deathScreenDarkener.transform.position = new Vector3(deathScreenDarkener.transform.position.x, transform.position.y, deathScreenDarkener.transform.position.z);
		}
	}

	int mScreenHalf = 0;
	/// <summary>
	/// State machine for the Halfsies mission. Starting at 0, moving past x = ±5 records which side
	/// was reached; later reaching the opposite side sets -2, which stops further checks. Eat
	/// counts the mission only for -1 or 1, so the avatar must have left the middle band on one
	/// side and never crossed to the other.
	/// </summary>
	void UpdateDailyMissions()
	{
		if(mScreenHalf == -2) //-2 = Invalid, -1 = First Screen, 0 = Second Screen, 1 = Third Screen
		{
			return;
		}
		if(mScreenHalf == 0)
		{
			if(transform.position.x < -5.0f)
			{
				mScreenHalf = -1;
			}
			if(transform.position.x > 5.0f)
			{
				mScreenHalf = 1;
			}
		} else if(mScreenHalf == 1) {
			if(transform.position.x < -5.0f)
			{
				mScreenHalf = -2;
			}
		} else if(mScreenHalf == -1) {
			if(transform.position.x > 5.0f)
			{
				mScreenHalf = -2;
			}
		}
	}

	void Update() 
	{
		UpdateDeathScreenDarkener();
		UpdateDailyMissions();
		UpdateKick();
		UpdateCheats();
		CheckLoop();

		if(aiControlled)
		{
			UpdateAI();
		}
		else
		{
			UpdateInput();
		}
	}

	void CheckLoop()
	{
		// Only a human avatar that is still alive triggers the loop; PlayLoopSequence itself
		// ignores repeat calls while looping is set.
		if(transform.position.y > mCameraStopY + 70)
		{
			if(!aiControlled)
			{
				if(!eaten)
				{
					PlayLoopSequence();
				}
			}
		}
	}

	bool mStartedLooping = false;
	void PlayLoopSequence()
	{
		if(!Game.instance.looping)
		{
			SoundManager.instance.PlayEffect("PlayPressed");
			Game.instance.looping = true;
			mStartedLooping = true;
			GameData.instance.numLoopsThisRun ++;
			// Beating the best loop count resets maxHeight to 55, so LateUpdate starts measuring
			// height again for the new best loop.
			if(GameData.instance.numLoopsThisRun > GameData.instance.maxLoops)
			{
				GameData.instance.maxLoops = GameData.instance.numLoopsThisRun;
				GameData.instance.maxHeight = 55.0f;
			}

			deathScreenDarkener.SetActive(true);
			SpriteRenderer darkener = deathScreenDarkener.GetComponent<SpriteRenderer>();
			darkener.material.color = new Color(1,1,1,0.0f);
			// Fades to opaque white over one second, then OnFadeOutForLoopFinished reloads the
			// current scene.
			darkener.material.colorTo(1.0f, new Color(1,1,1,1.0f), "_Color").setOnCompleteHandler(OnFadeOutForLoopFinished);
			
			DailyMissionRegistry.instance.RegisterProgress("LooperSingle", 1);
			DailyMissionRegistry.instance.RegisterProgress("SpaceEdgeOne", 1);
		}
	}
	
	void OnFadeOutForLoopFinished(AbstractGoTween tween)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Up arrow lifts every avatar, AI ones included, by 2000 units; E runs Eat, which AI avatars
	/// ignore.
	/// </summary>
	void UpdateCheats() 
	{
		if(Input.GetKeyDown(KeyCode.E))
		{
			Eat();
		}

		if(Input.GetKeyDown(KeyCode.UpArrow))
		{
			transform.position += Vector3.up * 2000;
		}
	}

	void UpdateInput() 
	{
		if(Input.GetMouseButtonDown(0) && !mEaten)
		{
			PointRocketLauncher(Input.mousePosition);
			GameData.instance.firstRocketFired = true;
		}
	}

	/// <summary>
	/// Fires once every 0.5 s. The first time, the direction is the unit vector from the world
	/// point at screen centre to the avatar. Each shot rotates it by a random angle within ±15°, so
	/// it drifts as a random walk. Adding it to the avatar's screen position gives an aim point
	/// whose offset only sets the angle PointRocketLauncher uses.
	/// </summary>
	void UpdateAI() 
	{
		mAITimer += Time.deltaTime;
		if(mAITimer > 0.5f)
		{
			mAITimer = 0.0f;
			
			if(Mathf.Approximately(mAIShootDirection.magnitude, 0))
			{
				mAIShootDirection = transform.position - mCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2.0f, Screen.height / 2.0f));
				mAIShootDirection.Normalize();
			}
			
			mAIShootDirection = Quaternion.Euler(0,0,Random.Range(-15.0f, 15.0f)) * mAIShootDirection;
			Vector3 aimScreenPoint = mCamera.WorldToScreenPoint(transform.position) + mAIShootDirection;
			
			PointRocketLauncher(aimScreenPoint);
		}
	}

	void RestartLevel()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	void OnCollisionEnter(Collision collision)
	{
		// Colliders are matched by object name; both beams lead to Eat, which ignores repeat hits.
		if(collision.collider.name == "Beam")
		{
			Eat();
			SoundManager.instance.PlayEffect("Powerdown");
			Game.instance.SendAnalyticEvent("KilledViaBeam");
		}

		if(collision.collider.name == "EnergyBeam")
		{
			Eat();
			Game.instance.SendAnalyticEvent("KilledViaEnergyBeam");
			SoundManager.instance.PlayEffect("EnergyBeamDeath");
		}
	}

	public void Eat()
	{
		// Ignored when already dead, for AI avatars and during a loop transition, so the death
		// sequence starts at most once per human avatar.
		if(mEaten)
		{
			return;
		}
		if(aiControlled)
		{
			return;
		}
		if(Game.instance.looping)
		{
			return;
		}

		mEaten = true;

		if(mScreenHalf != -2 && mScreenHalf != 0)
		{
			DailyMissionRegistry.instance.RegisterProgress("Halfsies", 1);
		}

		GameplayUI.instance.HideAllMenus();

		GetComponent<MotionBlur>().enabled = true;
		// Raised sorting orders draw the avatar and launcher above sprites with lower orders.
		avatarSprite.sortingOrder = 200;
		launcherSprite.sortingOrder = 201;
		Camera.main.GetComponent<CameraShaker>().Shake(5.0f);

		// Chain steps, played at timeScale 1.25: wait 0.4, darken to half-transparent black over
		// 0.5, wait 0.1, shrink to zero scale over 0.35 (spawning explosions when done), wait 1,
		// then OnEndingAnimationComplete shows the end menus.
		GoTweenCollectionConfig config = new GoTweenCollectionConfig();
		GoTweenChain chain = new GoTweenChain(config);	
		chain.autoRemoveOnComplete = true;
		chain.timeScale = 1.25f;
		chain.appendDelay(0.4f);

		deathScreenDarkener.SetActive(true);
		SpriteRenderer darkener = deathScreenDarkener.GetComponent<SpriteRenderer>();
		darkener.material.color = new Color(0,0,0,0.0f);
		GoTween chewTween1 = darkener.material.colorTo(0.5f, new Color(0,0,0,0.5f), "_Color");
		chain.append(chewTween1);
		
		GoTween chewTween2 = transform.scaleTo(0.35f, 0.0f);
		chewTween2.setOnCompleteHandler(OnEndingShrinkComplete);
		chain.appendDelay(0.1f);
		chain.append(chewTween2);
		chain.appendDelay(1);
		chain.setOnCompleteHandler(OnEndingAnimationComplete);
		chain.play();

		// With the collider off, no further beam hits register while the body is flung up and to
		// the right.
		GetComponent<BoxCollider>().enabled = false;

		GetComponent<Rigidbody>().AddForce(Vector3.up * 15000 + Vector3.right * 10000);
	}

	private void OnEndingShrinkComplete(AbstractGoTween tween)
	{
		// Four explosions at random offsets within ±20 on x and y, each animating at a random
		// speed between 0.35 and 1.25.
		for(int i = 0; i < 4; ++i)
		{
			float distance = 20.0f;
			Vector3 offset = new Vector3(Random.Range(-distance, distance), Random.Range(-distance, distance));
			GameObject explosion = Instantiate(explosionPrefab);
			explosion.transform.position = transform.position + offset;
			explosion.GetComponent<Animator>().speed = 0.35f + Random.Range(0.0f, 0.9f);
		}
	}

	private void OnEndingAnimationComplete(AbstractGoTween tween)
	{
		Time.timeScale = 1.0f;
		
		StopRecording();
		ShowDefeat();
	}

	private void StopRecording()
	{
		Everyplay.StopRecording();
	}

	/// <summary>
	/// Pops the first completed mission and shows its dialog; returns false when none remain.
	/// </summary>
	private bool ShowMissionCompleteDailog()
	{
		if(GameData.instance.missionsCompleteThisRun.Count > 0)
		{
			DailyMission mission = GameData.instance.missionsCompleteThisRun[0];
			GameData.instance.missionsCompleteThisRun.RemoveAt(0);

			GameObject dialog = GameplayUI.instance.ShowMenu("MenuMissionComplete");
			dialog.GetComponent<MissionCompleteDialog>().SetupWithMission(mission);
			dialog.GetComponent<SimpleDialog>().buttonPressed += OnMissionCompleteDialogButtonPressed;
			return true;
		}

		return false;
	}

	void OnMissionCompleteDialogButtonPressed(SimpleDialog dialog, string button)
	{
		// Unsubscribes first so the handler does not stack. ShowDefeat then pops the next mission,
		// and the defeat menu appears once the list is empty. Re-running the score update on each
		// pass leaves the same values.
		dialog.buttonPressed -= OnMissionCompleteDialogButtonPressed;
		ShowDefeat();
	}

	void ShowDefeat()
	{
		GameData.instance.highScore = Mathf.Max(GameData.instance.score, GameData.instance.highScore);
		GameData.instance.lastScore = GameData.instance.score;

		if(!ShowMissionCompleteDailog())
		{
			GameplayUI.instance.ShowMenu("MenuDefeat");
		}
	}

	private void PointRocketLauncher(Vector3 targetScreen)
	{
		Vector3 initialScreen = mCamera.WorldToScreenPoint(transform.position);

		// Angle in screen space, mapped from (-180,180] to [0,360): a target straight below gives
		// -90, stored as 270. It is kept in mRocketLauncherRotation because LateUpdate reapplies
		// it each frame.
		float angle = Mathf.Atan2(targetScreen.y - initialScreen.y, targetScreen.x - initialScreen.x);
		angle *= Mathf.Rad2Deg;
		if(angle < 0)
		{
			angle = 360 + angle;
		}
		rocketLauncher.transform.rotation = Quaternion.Euler(0, 0, angle);
		mRocketLauncherRotation = angle;

		// Flattened to z = 0 and normalised, so rocket direction and recoil do not depend on click
		// distance.
		Vector3 targetWorld = mCamera.ScreenToWorldPoint(targetScreen) - transform.position;
		targetWorld.z = 0;
		targetWorld.Normalize();
		FireRocket(angle, targetWorld);

		Rigidbody rb = GetComponent<Rigidbody>();
		// Cuts current velocity to a quarter before the push, so each shot mostly sets a new
		// course instead of adding to the old one.
		rb.velocity *= 0.25f;

		float forceMagnitude = 1.0f;
		float force = -16500 * forceMagnitude;
		// The negative factor pushes the body away from the target with magnitude 16500.
		rb.AddForce(targetWorld * force);

		if(!aiControlled)
		{
			// Spin direction follows which side the target lies on; AI avatars get a much smaller
			// torque (20 instead of 3000).
			rb.AddTorque(transform.forward * 3000 * Mathf.Sign(targetWorld.x));
		}
		else
		{
			rb.AddTorque(transform.forward * 20 * Mathf.Sign(targetWorld.x));
		}

		// Starts the launcher kick animation in UpdateKick.
		mKickTimer = 0.0f;
	}

	Vector2 V2(Vector3 v3)
	{
		return new Vector2(v3.x, v3.y);
	}

	private void FireRocket(float angle, Vector3 direction)
	{
		GameObject rocket;
		// AI avatars draw from the background pool and skip mission progress and sound.
		if(aiControlled)
		{
			rocket = backgroundRocketPool.SpawnFromPool();
		}
		else
		{
			rocket = rocketPool.SpawnFromPool();
		}
		rocket.transform.position = transform.FindChild("RocketLauncher").FindChild("RocketSpawn").position;
		rocket.transform.localRotation = Quaternion.Euler(0, 0, angle);
		rocket.GetComponent<ConstantTranslation>().direction = direction;

		if(!aiControlled)
		{
			rocket.GetComponent<MotionBlur>().motionBlurPool = GetComponent<MotionBlur>().motionBlurPool;

			DailyMissionRegistry.instance.RegisterProgress("ShootRockets", 1);
			// A positive y component means the shot went upward in world space.
			if(rocket.GetComponent<ConstantTranslation>().direction.y > 0)
			{
				DailyMissionRegistry.instance.RegisterProgress("ShootUp", 1);
				DailyMissionRegistry.instance.RegisterProgress("ShootUpSingle", 1);
			}
		}

		UnlockableData.UnlockableItem launcher = UnlockableData.instance.FindUnlockableItem(mLauncherIdentifier, UnlockableData.UnlockableItemType.Launcher);
		// Launchers with associated sprites give each rocket one chosen at random; otherwise the
		// rocket keeps its current sprite.
		if(launcher.associatedSprites.Length > 0)
		{
			int index = Random.Range(0, launcher.associatedSprites.Length);
			rocket.GetComponent<Rocket>().sprite.sprite = launcher.associatedSprites[index];
		}

		if(!aiControlled)
		{
			PlayRocketSound();
		}
	}
	
	private void PlayRocketSound()
	{
		UnlockableData.UnlockableItem launcher = UnlockableData.instance.FindUnlockableItem(mLauncherIdentifier, UnlockableData.UnlockableItemType.Launcher);
		// Falls back to the PulseRifle effect when the launcher lists no sounds; otherwise only
		// the first one is played.
		if(launcher.associatedSFX.Length == 0)
		{
			SoundManager.instance.PlayEffect("PulseRifle");
		}
		else
		{
			SoundManager.instance.PlayEffect(launcher.associatedSFX[0]);
		}		
	}

	float mRocketLauncherRotation;

	void LateUpdate()
	{
		// maxHeight updates only while the run is at or above the best loop count and no loop has
		// started in this scene, so heights from lower loops do not count.
		if(!mStartedLooping)
		{
			if(GameData.instance.numLoopsThisRun >= GameData.instance.maxLoops)
			{
				if(!aiControlled)
				{
					GameData.instance.maxHeight = Mathf.Max(GameData.instance.maxHeight, transform.position.y);
				}
			}
		}

		// Reapplied each frame so the launcher keeps its aimed world rotation while the body
		// spins.
		rocketLauncher.transform.rotation = Quaternion.Euler(0, 0, mRocketLauncherRotation);
		// The camera keeps its starting x and follows the avatar's height, capped at mCameraStopY.
		// It stops following after death, for AI avatars and while shaking.
		if(!mEaten && !aiControlled && !Camera.main.GetComponent<CameraShaker>().shaking)
		{
			Vector3 targetPosition = mCamera.transform.position;
			targetPosition.x = mInitialCameraX;
			targetPosition.y = Mathf.Min(transform.position.y, mCameraStopY);
			mCamera.transform.position = targetPosition;
		}

		// Side walls at x = ±165 clamp the avatar back. Touching the wall opposite the one last
		// recorded in Wall.side counts a PingPong.
		if(!aiControlled)
		{
			Vector3 position = transform.position;
			float maxPosition = 165;
			bool foundWall = false;
			if(position.x < -maxPosition)
			{
				foundWall = true;
				position.x = -maxPosition;
			}
			if(position.x > +maxPosition)
			{
				foundWall = true;
				position.x = maxPosition;
			}
			if(foundWall)
			{
				int wall = transform.position.x < 0 ? 0 : 1;
				if(Wall.side != wall)
				{
					Wall.side = wall;
					DailyMissionRegistry.instance.RegisterProgress("PingPong", 1);
				}
			}
			transform.position = position;
		}
	}

	void ChangeSpriteBasedOnRotation()
	{
		UnlockableData.UnlockableItem character = UnlockableData.instance.FindUnlockableItem(mAvatarIdentifier, UnlockableData.UnlockableItemType.Character);
		Rigidbody rigidbody = GetComponent<Rigidbody>();

		// Above speed 20 the avatar switches to its character's first associated sprite, tilted
		// 30° on the switch. It then turns toward the travel direction by at most 2·deltaTime
		// degrees per call.
		if(rigidbody.velocity.magnitude > 20.0f)
		{
			if(avatarSprite.sprite != character.associatedSprites[0])
			{
				avatarSprite.transform.localRotation = Quaternion.Euler(0,0,30.0f);
			}
			avatarSprite.sprite = character.associatedSprites[0];
			float attackAngle = (Mathf.Atan2(rigidbody.velocity.y , rigidbody.velocity.x) * Mathf.Rad2Deg) - 90.0f * (Mathf.Sin(rigidbody.velocity.x) < 0 ? 2 : 1);
			Vector3 eulerAngles = new Vector3(0,0,attackAngle - transform.localRotation.eulerAngles.z);
			avatarSprite.transform.localRotation = Quaternion.RotateTowards(avatarSprite.transform.localRotation, Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z), 2.0f * Time.deltaTime);
		}
	}

	private void FixPhysicsDiscrepancies()
	{
		// Zeroes x and y rotation and z position so the body stays in the 2D plane.
		Vector3 rotation = transform.localRotation.eulerAngles;
		rotation.x = 0;
		rotation.y = 0;
		transform.localRotation = Quaternion.Euler(rotation);

		Vector3 position = transform.position;
		position.z = 0;
		transform.position = position;
	}

	float mKickTimer = -1.0f;
	/// <summary>
	/// mKickTimer is -1 when idle and 0 after a shot; it rises 3 per second, so the kick lasts
	/// about a third of a second. The launcher slides left by 6·sin(πt), peaking at 6 units when t
	/// = 0.5, and snaps back to its base position at t = 1.
	/// </summary>
	void UpdateKick() 
	{
		if(mKickTimer > -0.01f)
		{
			mKickTimer += Time.deltaTime * 3.0f;
			if(mKickTimer >= 1.0f)
			{
				launcherSprite.transform.localPosition = mLauncherBasePosition;
				mKickTimer = -1.0f;
			}
			else
			{
				float kickCurve = 6 * Mathf.Sin(mKickTimer * Mathf.PI);
				launcherSprite.transform.localPosition = mLauncherBasePosition + Vector3.left * kickCurve;
			}
		}
	}
}
