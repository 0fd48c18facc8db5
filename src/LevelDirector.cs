/*
 * Runs one endless vertical run: each frame it shows or hides the gameplay containers, adds to
 * score and mission progress, and, when the area ahead is clear, spawns either a coin pattern or
 * an enemy group a fixed distance above the avatar. Enemy kinds and their variants come from
 * RandomItemUsingCounter, which weights each name against a shared counter dictionary so that
 * recent picks become less likely. Sandworm attacks run as a timed sequence across frames:
 * StartSnakeCharge fills the charge order, UpdateSnakeCharge fires one worm per interval, and
 * UpdateSnakeAlert shows a marker above the next worm. Spawning is paused while a snake sequence
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDirector : MonoBehaviour {

	public GameObject avatar;
	
	public GameObject energyBallPrefab;
	public GameObject wallShooterPrefab;
	public GameObject chaserPrefab;
	public GameObject spikeBallPrefab;
	public GameObject enemyContainer;
	public GameObject collectibleContainer;
	public GameObject[] coinPatternPrefabs;
	public GameObject[] bigCoinPatternPrefabs;
	
	public GameObject wormContainer;
	public GameObject wallContainer;
	public GameObject cameraContainer;
	public SnakeAlert snakeAlert;
	public GameObject lightningContainer;
	public ObjectPool coinPool;

	private bool mDebugDisableChallenges = false;
	/// <summary>
	/// True only while a GameplayUI instance exists and it reports no blocking menu open; Update
	/// and UpdateScore both stop gameplay work when this is false.
	/// </summary>
	public bool isGameActive {
		get { return GameplayUI.instance != null && !GameplayUI.instance.GameplayBlockingMenuOpen(); }
	}
	/// <summary>
	/// Chance that the next spawn is coins rather than enemies. At 1.0 the first spawn is always
	/// coins; a coin spawn resets it to 0, and each enemy spawn adds 0.1, so after three enemy
	/// groups in a row the next spawn is coins with a 0.3 chance.
	/// </summary>
	private float mRestProbability = 1.0f;
	/// <summary>
	/// Starts at 100 so the first spawn lands closer to the avatar; Update raises it to 200 after
	/// the first spawn.
	/// </summary>
	private float mSpawnOffset = 100.0f; // offset at which the spawn is start in reference to player position

	private float mHoldSteadyTime;
	/// <summary>
	/// Counts down only on frames where NeedSpawn allows a spawn, and is refilled from SpawnTime
	/// once it drops below zero.
	/// </summary>
	private float mSpawnTimer;
	private bool mFirstSpawn = false;

	private float mScoreUpdateTimer;

	/*
	 * Spawn counters
	 */
	private Dictionary<string, int>	mSpawnCounters = new Dictionary<string, int>();
	private bool mEnergyBallsFirstSpawn = true;
	
	/*
	 * Snake sizes
	 */
	private bool mSnakesCharging = false;
	public bool snakesCharging { get { return mSnakesCharging; } }
	private float mSnakeChargeTimer = 0.0f;
	/// <summary>
	/// Indices into wormContainer's first three children, in the order they will charge; only the
	/// first mNumSnakesCharging entries are used.
	/// </summary>
	private int[] mSnakeChargeSequence = new int[3];
	private int mSnakeChargePositionInSequence = 0;
	private bool mSnakesFollow = false;
	private int mSnakeChaseCount = 0;
	private int mNumSnakesCharging = 0;
	
	/*
	 * Spawn probability tables
	 */ 
	private string[] mProbabilityTableMain = 
		new string[] { "wallshooter", "energyball", "chaser", "snakes" };
	
	private string[] mProbabilityTableEnergyBall =
		new string[] { "energyball1", "energyball2", "energyball3", "energyball4", "energyball5", "energyball6", "energyball8" };
	
	private string[] mProbabilityTableWallShooter =
		new string[] { "wallshooter1", "wallshooter2", "wallshooter3", "wallshooter4", "wallshooter5", "wallshooter6", "wallshooter7" };

	private string[] mProbabilityTableChaser =
		new string[] { "chaser1", "chaser2", "chaser3", "chaser4", "chaser5", "chaser6", "chaser7" };

	private string[] mProbabilityTableWallShooterFirst =
		new string[] { "wallshooter1", "wallshooter2" };

	private string[] mProbabilityTableChaserFirst =
		new string[] { "chaser1", "chaser2" };

	/// <summary>
	/// Scratch buffer reused by every RandomItemUsingCounter call, so no table passed to it may
	/// have more than 1000 entries.
	/// </summary>
	private int[] mFrequencyTable = new int[1000];
	private int mDifficultyCurve = 0; // 0: first encounter, 1: easy, 2: easy..., 3: hard..., 4: hardest...
	/// <summary>
	/// Sprite sorting order for the next spike ball; it cycles from 2 to 20 so that overlapping
	/// balls draw in a fixed order.
	/// </summary>
	private int mSpikeBallOrderInLayer = 2;
	private float mPreviousAvatarY = 0;

	void Start () {
		// Initialize spawn counters
		mSpawnCounters.Add("wallshooter2", 80);
		mSpawnCounters.Add("wallshooter3", 80);
		mSpawnCounters.Add("wallshooter4", 80);
		mSpawnCounters.Add("wallshooter5", 140);
		mSpawnCounters.Add("wallshooter6", 140);
		mSpawnCounters.Add("wallshooter7", 140);
		mSpawnCounters.Add("chaser2", 40);
		mSpawnCounters.Add("chaser3", 40);
		mSpawnCounters.Add("chaser4", 40);
		mSpawnCounters.Add("chaser5", 40);
		mSpawnCounters.Add("chaser6", 80);
		mSpawnCounters.Add("chaser7", 80);
		
		mSpawnCounters.Add("energyball5", 120);
		mSpawnCounters.Add("energyball", 100);

		// Initialize camera position
		Vector3 cameraPos = Camera.main.transform.position;
		// Moves the main camera vertically onto the avatar and records the avatar's height as the
		// baseline for the HoldSteady mission.
		cameraPos.y = avatar.transform.position.y;
		Camera.main.transform.position = cameraPos;
		mPreviousAvatarY = avatar.transform.position.y;

		// Adjust camera according to aspect ratio
		for (int i = 0; i < cameraContainer.transform.childCount; i++)
		{
			// Only children that carry a Camera are resized; other children are skipped.
			Transform cameraTransform = cameraContainer.transform.GetChild(i);
			Camera camera = cameraTransform.GetComponent<Camera>();
			if (camera != null)
			{
				AdjustCameraForAspectRatio(camera);
			}
		}

		// Change avatar
		if (Game.instance.looping)
		{
			// When looping use the run-based choice
			avatar.GetComponent<Avatar>().ChangeAvatar(GameData.instance.chosenCharacterAtRunStart);
			avatar.GetComponent<Avatar>().ChangeLauncher(GameData.instance.chosenLauncherAtRunStart);
		}
		else
		{
			avatar.GetComponent<Avatar>().ChangeAvatar(GameData.instance.chosenCharacter);
			avatar.GetComponent<Avatar>().ChangeLauncher(GameData.instance.chosenLauncher);
		}
		
		// A high score above 3000 starts the run at curve 2, so a single wall shooter pattern is
		// enough to reach the full tables.
		if (GameData.instance.highScore > 1000)
		{
			mDifficultyCurve = 1;
		}
		if (GameData.instance.highScore > 3000)
		{
			mDifficultyCurve = 2;
		}
	}

	void UpdateFinishLine()
	{
		// A run with no stored max height is marked as already having a finish line, so this
		// method never places one during that run.
		if (GameData.instance.maxHeight < 1 && !GameData.instance.finishLineCreatedThisRun)
		{
			GameData.instance.finishLineCreatedThisRun = true;
			return;
		}

		if (finishLine == null || Game.instance.looping)
		{
			return;
		}
			
		if (GameData.instance.finishLineCreatedThisRun)
		{
			return;
		}
		
		// The line appears only on the last allowed loop, and only when the stored max height is
		// over 50; it is then placed at that height with z = 6 and marked as created so it is not
		// moved again.
		if (GameData.instance.numLoopsThisRun == GameData.instance.maxLoops && GameData.instance.maxHeight > 50)
		{
			finishLine.SetActive(true);
			finishLine.transform.position = new Vector3(0, GameData.instance.maxHeight, 6);
			GameData.instance.finishLineCreatedThisRun = true;
		}
		else
		{
			finishLine.SetActive(false);
		}
	}

   public GameObject finishLine;

   private void UpdateDailyMissions ()
	{
		// Survive
		DailyMissionRegistry.instance.SetProgress ("Survive", (int)GameData.instance.playtimeThisRun);

		// Hold Steady
		mHoldSteadyTime += Time.deltaTime;
		// Skipped while the baseline is still 0. Any rise of more than one unit since the previous
		// frame restarts the HoldSteady timer, so its progress goes back to 0.
		if (mPreviousAvatarY != 0)
		{
			if (avatar.transform.position.y > mPreviousAvatarY + 1.0f)
			{
				mHoldSteadyTime = 0;
				DailyMissionRegistry.instance.SetProgress ("HoldSteady", (int)mHoldSteadyTime);
			}
			else
			{
				DailyMissionRegistry.instance.SetProgress ("HoldSteady", (int)mHoldSteadyTime);
			}
		}
		mPreviousAvatarY = avatar.transform.position.y;
	}


   int mScreenshotIndex = 0;

   private void UpdateCheats ()
	{
		if (Input.GetKeyDown (KeyCode.S))
		{
			// Debug key: each press of S writes a numbered PNG to the desktop, and the index
			// increases so earlier captures are not overwritten.
			Application.CaptureScreenshot (System.IO.Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Desktop), "screenshot" + mScreenshotIndex + ".png"));
			mScreenshotIndex++;
		}
	}

	private void UpdateSnakeAlert ()
	{
		// The alert appears after one second of a charge interval and turns imminent after two
		// seconds; UpdateSnakeCharge fires the worm at 2.5 seconds.
		bool alertActive = mSnakeChargeTimer > 1.0f && mSnakesCharging && mSnakeChargePositionInSequence < 3;
		snakeAlert.gameObject.SetActive (alertActive);
		bool alertImminent = mSnakeChargeTimer > 2.0f;
		snakeAlert.imminent = alertImminent;
		// Once every charging worm has fired, there is no next worm to track and the alert keeps
		// its last position.
		if (mSnakeChargePositionInSequence >= mNumSnakesCharging)
			return;
		int wormIndex = mSnakeChargeSequence[mSnakeChargePositionInSequence];
		// Only the screen x of the next worm is copied, so the alert stays at its own height and
		// slides sideways to sit over the worm.
		Vector3 wormPos = wormContainer.transform.GetChild (wormIndex).transform.position;
		Vector3 wormScreenPos = Camera.main.WorldToScreenPoint (wormPos);
		snakeAlert.transform.position = new Vector3 (wormScreenPos.x, snakeAlert.transform.position.y, snakeAlert.transform.position.z);
	}

	void Update () {
		UpdateCheats ();
		UpdateSnakeAlert ();
		bool gameActive = isGameActive;
		// Each rendering decrease level hides one more group: above 0 enemies, above 1 worms,
		// above 2 the avatar, above 3 collectibles. Walls and lightning stay visible whenever the
		// game is active.
		bool reducedDetailLevel0 = GameplayUI.instance.renderingDecreaseLevel > 0; 
		bool reducedDetailLevel1 = GameplayUI.instance.renderingDecreaseLevel > 1; 
		bool reducedDetailLevel2 = GameplayUI.instance.renderingDecreaseLevel > 2; 
		bool reducedDetailLevel3 = GameplayUI.instance.renderingDecreaseLevel > 3;
		avatar.SetActive(gameActive && !reducedDetailLevel2);
		wormContainer.SetActive(gameActive && !reducedDetailLevel1 && !mDebugDisableChallenges);
		enemyContainer.SetActive(gameActive && !reducedDetailLevel0);
		wallContainer.SetActive(gameActive);
		collectibleContainer.SetActive(gameActive && !reducedDetailLevel3);
		lightningContainer.SetActive(gameActive);
		if (!gameActive)
		{
			snakeAlert.gameObject.SetActive (false);
		}
		// Called before the inactive return so the EarnPoints mission gets the current score even
		// while a menu is open.
		UpdateScore ();

		if (!gameActive)
		{
			return;
		}
		
		UpdateFinishLine ();
		GameData.instance.playtimeThisRun += Time.deltaTime;
		UpdateDailyMissions ();

		UpdateSnakeCharge ();

		if (NeedSpawn ())
		{
			mSpawnTimer -= Time.deltaTime;
			if (mSpawnTimer < 0)
			{
				mSpawnTimer = SpawnTime ();
				
				// Coins go at x = 0 on the spawn line. Because mRestProbability then drops to 0,
				// the following spawn is always an enemy group.
				if (Random.Range(0, 1.0f) < mRestProbability)
				{
					// Spawn coins
				    Vector3 spawnPosition = avatar.transform.position + Vector3.up * mSpawnOffset;
					spawnPosition.x = 0;
					SpawnRandomCoinPrefab (spawnPosition, false, true); 

					mRestProbability = 0;
					// On the very first coin spawn the offset is raised to 200, and an energy ball
					// set may also be spawned at that farther offset.
					if (!mFirstSpawn)
					{
						mFirstSpawn = true;
						mSpawnOffset = 200;
						if (mEnergyBallsFirstSpawn && !mDebugDisableChallenges)
						{
							SpawnEnergyBallSet ();
						}
					}
				}
				else
				{
					SpawnEnemy ();
					mRestProbability += 0.1f; // Increase probability of resting
				}
				// Set on every spawn, so only the first spawn ever uses the initial offset of 100.
				mSpawnOffset = 200;
			}
		}
	}

	private void UpdateScore ()
	{
		// Update score
		if (isGameActive && !(avatar.GetComponent<Avatar>().eaten))
		{
			mScoreUpdateTimer += Time.deltaTime;
			if (mScoreUpdateTimer > 0.5f)
			{
				GameData.instance.score += 1 * GameData.instance.scoreMultiplier;
				mScoreUpdateTimer = 0.0f;
				if (EnemyTime.multiplier < GameData.kDifficultyCap)
				{
					EnemyTime.multiplier += GameData.kDifficultyIncrease;
				}
			}
		}
		DailyMissionRegistry.instance.SetProgress ("EarnPoints", GameData.instance.score);
	}

	/// <summary>
	/// Spawning waits while any chaser or wall climber is alive, while an energy or spike ball is
	/// more than 50 units above the avatar, and while any enemy is within 80 units of the next
	/// spawn point. Each child of enemyContainer is read as a Hazard.
	/// </summary>
	private bool NeedSpawn () {
		if (mDebugDisableChallenges)
			return false;
		// Block spawn while snake is charging
		if (mSnakesCharging)
		{
			return false;
		}
		// Check if there is a chaser or wallclimber, if yes forbid new spawns 
		for (int i = 0; i < enemyContainer.transform.childCount; ++i)
		{
			Transform enemyTransform = enemyContainer.transform.GetChild(i);
			Vector3 enemyPos = enemyTransform.position;
			Hazard hazard = enemyTransform.GetComponent<Hazard>();
			if (hazard.isChaser || hazard.isWallClimber)
			{
				return false;		
			} 
			else if (hazard.isEnergyBall || hazard.isSpikeBall)
			{
				if (avatar.transform.position.y + 50 < enemyTransform.transform.position.y)
				{
					return false;
				}
			}
			
			Vector3 spawnPos = avatar.transform.position + Vector3.up * mSpawnOffset;
			float distance = Vector3.Distance (enemyPos, spawnPos);
			
			if (distance < 80)
			{
				return false;
			}
		}
		return true;
	}

	private float SpawnTime() {
		return 1.0f;
	}

	private bool EnergyBallsMove() {
		return false;
	}

	private void SpawnEnemy(){
		// Chose enemy type from a range for now
		string nextItem = RandomItemUsingCounter(mProbabilityTableMain);
		if (nextItem == "energyball")
		{
			SpawnEnergyBallSet ();
		}
		if (nextItem == "wallshooter")
		{
			SpawnWallShooterPattern ();
		}
		if (nextItem == "chaser")
		{
			SpawnChaser ();
		}
		if (nextItem == "snakes")
		{
			// A snakes pick only starts a charge when no worm is visible; otherwise this spawn
			// turn produces nothing.
			if (CanSnakesCharge ())
			{
				StartSnakeCharge ();
			}
		}
	}

	private void SpawnSpikeBallField() {
		float basePosition = -150;
		// Random.Range with ints excludes the upper bound, so this gives 7 or 8 balls. emptyZone
		// can equal the count, and in that case no slot is left empty.
		int numberOfSpikeBalls = Random.Range (7, 9);
		int emptyZone = Random.Range (0, numberOfSpikeBalls + 1);
		for (int i = 0; i < numberOfSpikeBalls; i++)
		{
			// Each ball gets its own height somewhere in the 200 units above the spawn line.
			float randomHeight = Random.Range (avatar.transform.position.y + mSpawnOffset, avatar.transform.position.y + mSpawnOffset + 200.0f);
			if (i != emptyZone)
			{
				GameObject newSpikeBall = Instantiate (spikeBallPrefab);
				newSpikeBall.transform.parent = enemyContainer.transform;
				newSpikeBall.transform.position = new Vector3 (basePosition, randomHeight, 0.0f);
				newSpikeBall.transform.rotation = Quaternion.Euler (0.0f, 0.0f, Random.Range (0, 360.0f));
				newSpikeBall.GetComponent<ConstantRotation> ().speed = Random.Range (-30.0f, 30.0f);
				newSpikeBall.GetComponentInChildren<SpriteRenderer> ().sortingOrder = mSpikeBallOrderInLayer;
			}
			// The sorting order and x position advance even for the empty slot, so the gap keeps
			// its place in the even spread.
			mSpikeBallOrderInLayer++;
			if (mSpikeBallOrderInLayer > 20)
				mSpikeBallOrderInLayer = 2;
			// Spreads the balls evenly from x = -150 to x = 150; with 7 balls the step is 300 / 6
			// = 50, giving -150, -100 and so on up to 150.
			basePosition += 300.0f / (numberOfSpikeBalls - 1);
		}
	}

	private bool CanSnakesCharge ()
	{
		if (mSnakesCharging) {
			return false;		
		}
		
		// If any snake visible no charging
		for (int i = 0; i < 3; i++) {
			Sandworm s = wormContainer.transform.GetChild (i).GetComponent<Sandworm> ();
			if (s.Visible ()) {
				return false;		
			}
		}
		
		return true;
	}
	
	private void StartSnakeCharge ()
	{
		if (mSnakesCharging) {
			return;
		}
		SoundManager.instance.PlayEffect ("SandwormGrowl", false);
		mSnakesCharging = true;
		mSnakesFollow = Random.Range (0, 2) == 0;
		// Two or three worms charge. The loops below make each worm differ from the one before it,
		// but the third may repeat the first, for example 1, 2, 1.
		mNumSnakesCharging = Random.Range (2, 4);
		mSnakeChaseCount++;
		mSnakeChargePositionInSequence = 0;
		mSnakeChargeSequence [0] = Random.Range (0, 3);
		mSnakeChargeSequence [1] = Random.Range (0, 3);
		mSnakeChargeSequence [2] = Random.Range (0, 3);
		while (mSnakeChargeSequence[1] == mSnakeChargeSequence[0])
			mSnakeChargeSequence[1] = Random.Range (0, 3);
		while (mSnakeChargeSequence[2] == mSnakeChargeSequence[1])
			mSnakeChargeSequence[2] = Random.Range (0, 3);
		// In follow mode the order is fixed at 0, 1, 2, and the next worm tracks the avatar's x
		// before it charges.
		if (mSnakesFollow)
		{
			mSnakeChargeSequence [0] = 0;
			mSnakeChargeSequence [1] = 1;
			mSnakeChargeSequence [2] = 2;
		}
		mSnakeChargeTimer = 0.0f;
	}
	
	private void UpdateSnakeCharge ()
	{
		if (!mSnakesCharging) {
			return;		
		}
		
		for (int i = 0; i < 3;i++) {
			Transform wormTransform = wormContainer.transform.GetChild (i);
			Sandworm sandworm = wormTransform.GetComponent<Sandworm> ();
			// Worms that are not charging are parked below the screen. Screen y of
			// -Screen.height/2 lies half a screen below the bottom edge, and subtracting the
			// worm's length keeps its whole body out of view.
			if (!(sandworm.Charging ())) {
				float length = sandworm.Length ();
				Vector3 pos = wormTransform.transform.position;
				Vector3 screenPos = Camera.main.WorldToScreenPoint (pos);
				screenPos.y = -Screen.height / 2.0f;
				pos.y = Camera.main.ScreenToWorldPoint (screenPos).y - length;			
				wormTransform.position = pos;
			}
		}
		
		// Uses EnemyTime.deltaTime, so the charge rhythm follows the enemy time multiplier that
		// UpdateScore increases.
		mSnakeChargeTimer += EnemyTime.deltaTime;
		// Every 2.5 enemy-time seconds the next worm in the sequence charges. The sequence ends,
		// and spawning resumes, once mNumSnakesCharging worms have fired.
		if (mSnakeChargeTimer > 2.5f) {
			int wormToCharge = mSnakeChargeSequence [mSnakeChargePositionInSequence];
			Sandworm worm = wormContainer.transform.GetChild (wormToCharge).GetComponent<Sandworm> ();
			worm.Charge ();
			
			mSnakeChargePositionInSequence++;
			if (mSnakeChargePositionInSequence >= mNumSnakesCharging) {
				mSnakesCharging = false;
			}
			
			mSnakeChargeTimer = 0.0f;
		} else if (mSnakeChargeTimer < 2.25f && mSnakesFollow) {
			int wormToFollow = mSnakeChargeSequence [mSnakeChargePositionInSequence];
			Sandworm worm = wormContainer.transform.GetChild (wormToFollow).GetComponent<Sandworm> ();
			
			Vector3 position = worm.transform.position;
			position.x = avatar.transform.position.x;
			worm.transform.position = position;
		}
	}
	
	private void SpawnChaser ()
	{
		float offsetMul = -1.0f;
		string nextItem = null;
		
		// mDifficultyCurve only rises in SpawnWallShooterPattern, so chasers keep the two-item
		// first table until enough wall shooter patterns have been spawned.
		if (mDifficultyCurve < 3) {
			nextItem = RandomItemUsingCounter (mProbabilityTableChaserFirst);
		} else {
			nextItem = RandomItemUsingCounter (mProbabilityTableChaser);
		}
		
		if (nextItem == "chaser1") {
			SpawnSingleChaser ();
		}

		if (nextItem == "chaser2") {
			SpawnSingleChaser ();
			SpawnSingleChaser ();
		}
		if (nextItem == "chaser3") {
			SpawnSingleChaser ();
			SpawnSingleChaser ();
			SpawnSingleChaser ();
		}
		if (nextItem == "chaser4") {
			SpawnSingleChaser (offsetMul);
			SpawnSingleChaser (offsetMul);
			SpawnSingleChaser ();
			SpawnSingleChaser ();
		}
		if (nextItem == "chaser5") {
			SpawnSingleChaser ();
			SpawnSingleChaser (offsetMul);
		}
		if (nextItem == "chaser6") {
			SpawnSingleChaser (offsetMul);
			SpawnSingleChaser (offsetMul);
			SpawnSingleChaser ();
		}
		if (nextItem == "chaser7") {
			SpawnDualWallShooters ();
			SpawnSingleChaser (-1.0f);
			SpawnSingleChaser (1.0f);
		}
	}

	
	/// <summary>
	/// A positive multiplier places the chaser mSpawnOffset above the avatar at a random x between
	/// -100 and 100. A negative one places it the same distance below, at x = -250 or 250, and
	/// turns it 180 degrees plus or minus 45 so it points inward.
	/// </summary>
	private void SpawnSingleChaser (float offsetMul = 1.0f)
	{
		// Chasers
		float xrandom = Random.Range (-100.0f, 100.0f);
		
		if (offsetMul < 0)
		{
			if (Random.Range (0, 2) == 0)
			{
				xrandom = -250;
			}
			else
			{
				xrandom = 250;
			}
		}
		
		GameObject newChaser = Instantiate (chaserPrefab);
		newChaser.transform.parent = enemyContainer.transform;
		newChaser.transform.position = new Vector3 (xrandom, avatar.transform.position.y + mSpawnOffset * offsetMul, 0);
		newChaser.GetComponent<MotionBlur> ().motionBlurPool = GameObject.Find ("MotionBlurPool").GetComponent<ObjectPool> ();
		if (offsetMul < 0)
		{
			float xrot = 0;
			if (xrandom < 0)
			{
				xrot = -45;
			} else {
				xrot = 45;
			}
			newChaser.transform.Rotate (0, 0, 180 + xrot);
		}
	}
	
	
	private void IncrementSpawnCounter (string name, int amount)
	{
		// Names that are not yet in the dictionary start from 0 before the increment.
		if (!(mSpawnCounters.ContainsKey (name)))
		{
			mSpawnCounters.Add (name, 0);
		}
		mSpawnCounters [name] += amount;
	}

	void SpawnEnergyBallSet () {
		// Half the time a spike ball field replaces the energy balls entirely.
		if (Random.Range (0, 2) == 0)
		{
			SpawnSpikeBallField ();
			return;
		}
		int amount = 90;
		int numberOfItems = Random.Range (3, 5);
		// Three or four patterns are stacked 90 units apart. The offset is restored afterwards, so
		// later spawns in the same frame use the original spawn line.
		for (int i = 0; i < numberOfItems; i++)
		{
			SpawnEnergyBallPattern ();
			mSpawnOffset += amount;
		}
		mSpawnOffset -= amount * numberOfItems;
	}

	private void SpawnWallShooterPattern () {
		string nextItem = null;
		if (mDifficultyCurve < 3)
			nextItem = RandomItemUsingCounter (mProbabilityTableWallShooterFirst);
		else 
			nextItem = RandomItemUsingCounter (mProbabilityTableWallShooter);
		
		// Raised on every wall shooter pattern; once it reaches 3, both wall shooters and chasers
		// draw from their full tables.
		mDifficultyCurve++;
		
		if (nextItem == "wallshooter1") {
			SpawnDualWallShooters ();
		}
		else if (nextItem == "wallshooter2") {
			SpawnQuadWallShooters ();
		}
		else if (nextItem == "wallshooter3") {
			SpawnMix ();
		}
		else if (nextItem == "wallshooter4") {
			SpawnHardMix ();
		}
		else if (nextItem == "wallshooter5") {
			SpawnTriWallShooter (0);
		}
		else if (nextItem == "wallshooter6") {
			SpawnTriWallShooter (1);
		}
		else if (nextItem == "wallshooter7") {
			SpawnDualWallShooters ();
			SpawnSingleChaser (-1.0f);
			SpawnSingleChaser (1.0f);
		}
	}
	
	private void SpawnMix ()
	{
		SpawnDualWallShooters ();
		SpawnSingleChaser ();
	}
	
	private void SpawnHardMix ()
	{
		SpawnDualWallShooters ();
		SpawnSingleChaser ();
		SpawnSingleChaser ();
	}
	
	private void SpawnTriWallShooter (int side)
	{
		int variant = Random.Range (0, 2);
		BeamCannon bc1 = SpawnWallShooter (side, variant);
		BeamCannon bc2 = SpawnWallShooter (side, variant);
		BeamCannon bc3 = SpawnWallShooter (side, variant);
		// Shifting each movementTimer by a different phase keeps the three cannons out of step
		// with each other.
		bc2.movementTimer += Mathf.PI;
		bc3.movementTimer += Mathf.PI / 2.0f;
		bc1.target = 80;
		bc2.target = 10;
		bc3.target = -40;
	}
	
	private void SpawnDualWallShooters ()
	{
		BeamCannon bc1 = SpawnWallShooter (0, 0);
		BeamCannon bc2 = SpawnWallShooter (1, 1);
		bc2.movementTimer += Mathf.PI;
		bc1.SetVariant (2);
		bc2.SetVariant (2);
		// Half the time the second cannon gets target -40; otherwise, a further half of the time,
		// the first one does. Each case therefore happens with a chance of 1 in 2 and 1 in 4, and
		// one time in four neither target is changed.
		if (Random.Range (0, 2) == 0)
		{
			bc2.target = -40;
		}
		else if (Random.Range (0, 2) == 0)
		{
			bc1.target = -40;
		}
	}
	
	private void SpawnQuadWallShooters ()
	{
		BeamCannon bc1 = SpawnWallShooter (0, 0);
		BeamCannon bc2 = SpawnWallShooter (0, 0);
		BeamCannon bc3 = SpawnWallShooter (1, 1);
		BeamCannon bc4 = SpawnWallShooter (1, 1);
		
		// Shifts the second cannon on each side by 50 units along its local x axis, so the two on
		// a side do not overlap.
		bc2.transform.Translate (50, 0, 0);
		bc4.transform.Translate (-50, 0, 0);
		bc2.movementTimer += Mathf.PI;
		bc4.movementTimer += Mathf.PI;
		
		bc2.direction = -1;
		bc3.direction = -1;
		
		bc1.SetVariant (1);
		bc2.SetVariant (1);
		bc3.SetVariant (1);
		bc4.SetVariant (1);
		
		if (GameData.instance.highScore > 500 && Random.Range (0, 2) == 0)
		{
			bc4.target = -40;
		}
	}
	
	private BeamCannon SpawnWallShooter (int horizontalSide, int verticalSide)
	{
		GameObject wallShooter = Instantiate (wallShooterPrefab);
		wallShooter.transform.parent = enemyContainer.transform;
		Vector3 shooterPosition = avatar.transform.position + Vector3.up * mSpawnOffset;
		// Side 0 places the shooter at x = -160 and any other value at x = 160. The right one is
		// mirrored by flipping its x scale.
		shooterPosition.x = horizontalSide == 0 ? -160 : 160;
		if (shooterPosition.x > 0)
		{
			wallShooter.transform.localScale = new Vector3 (wallShooter.transform.localScale.x * -1, wallShooter.transform.localScale.y, wallShooter.transform.localScale.z);
		}
		wallShooter.transform.position = shooterPosition;
		return wallShooter.GetComponent<BeamCannon>();
	}
	
	
	void SpawnEnergyBallPattern () {
		// With Start's counters, energyball5 starts at 120 and the others at 0, so its weight is 2
		// against 122 for each of the rest.
		string nextItem = RandomItemUsingCounter (mProbabilityTableEnergyBall);
		
		if (nextItem == "energyball1") {
			EnergyBalls energyBall1 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			EnergyBalls energyBall2 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall1.transform.parent = enemyContainer.transform;
			energyBall2.transform.parent = enemyContainer.transform;
			energyBall1.transform.position = new Vector3 (-90, avatar.transform.position.y + mSpawnOffset);
			energyBall2.transform.position = new Vector3 ( 90, avatar.transform.position.y + mSpawnOffset);
			energyBall1.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.Horizontal, 40);
			energyBall2.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.Horizontal, 40);
			energyBall1.StartExpandContractMovement (10, 2.0f, 15);
			energyBall2.StartExpandContractMovement (10, 2.0f, 15);
			// A coin pattern appears between the two balls one time in six.
			if (Random.Range (0, 6) == 0) {
				SpawnRandomCoinPrefab (new Vector3 (0, avatar.transform.position.y + mSpawnOffset), false, false);
			} 
		} else if (nextItem == "energyball2") {
			EnergyBalls energyBall1 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			EnergyBalls energyBall2 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			EnergyBalls energyBall3 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			
			energyBall1.transform.parent = enemyContainer.transform;
			energyBall2.transform.parent = enemyContainer.transform;
			energyBall3.transform.parent = enemyContainer.transform;
			
			energyBall1.transform.position = new Vector3 (-110, avatar.transform.position.y + mSpawnOffset);
			energyBall2.transform.position = new Vector3 (0,    avatar.transform.position.y + mSpawnOffset);
			energyBall3.transform.position = new Vector3 (110,  avatar.transform.position.y + mSpawnOffset);
			if (Random.Range (0, 6) == 0) {
				SpawnCoinPrefab (coinPatternPrefabs[4], new Vector3 (-55, avatar.transform.position.y + mSpawnOffset + 30), false);
			} 
			if (Random.Range (0, 6) == 0) {
				SpawnCoinPrefab (coinPatternPrefabs[4], new Vector3 (55, avatar.transform.position.y + mSpawnOffset + 30), false);
			} 
		} else if (nextItem == "energyball3") {
			// Balls in middle
			EnergyBalls energyBall1 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall1.transform.parent = enemyContainer.transform;
			energyBall1.transform.position = new Vector3 (0, avatar.transform.position.y + mSpawnOffset);
			// The value passed to SetupInitialPositions grows from 40 up to 280 across these
			// patterns.
			energyBall1.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.Horizontal, 110);
			
			float spinSpeed = Random.Range (20.0f, 40.0f);
			int spinSign = Random.Range (0, 2) == 0 ? 1 : -1;
			energyBall1.StartSpinMovement (spinSpeed * spinSign);
		} else if (nextItem == "energyball4") {
			// Balls spinning horizontal
			EnergyBalls energyBall1 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall1.transform.parent = enemyContainer.transform;
			energyBall1.transform.position = new Vector3 (-90, avatar.transform.position.y + mSpawnOffset);
			energyBall1.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.Horizontal, 50);
			
			float spinSpeed = Random.Range (20.0f, 40.0f);
			int spinSign = Random.Range (0, 2) == 0 ? 1 : -1;
			energyBall1.StartSpinMovement (spinSpeed * spinSign);
			
			
			EnergyBalls energyBall2 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall2.transform.parent = enemyContainer.transform;
			energyBall2.transform.position = new Vector3 ( 90, avatar.transform.position.y + mSpawnOffset);
			energyBall2.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.Horizontal, 50);
			
			spinSpeed = Random.Range (20.0f, 40.0f);
			spinSign = Random.Range (0, 2) == 0 ? 1 : -1;
			energyBall2.StartSpinMovement (spinSpeed * spinSign);
		
		} else if (nextItem == "energyball5") {
			// Balls in middle
			EnergyBalls energyBall1 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall1.transform.parent = enemyContainer.transform;
			energyBall1.transform.position = new Vector3 (0, avatar.transform.position.y + mSpawnOffset);
			energyBall1.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.Horizontal, 280);
			energyBall1.StartExpandContractMovement (5.0f, 1.0f, 100);
		} else if (nextItem == "energyball6") {
			// Balls at edges
			EnergyBalls energyBall1 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall1.transform.parent = enemyContainer.transform;
			energyBall1.transform.position = new Vector3 (-110, avatar.transform.position.y + mSpawnOffset);
			energyBall1.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 85);
			
			EnergyBalls energyBall2 = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall2.transform.parent = enemyContainer.transform;
			energyBall2.transform.position = new Vector3 ( 110, avatar.transform.position.y + mSpawnOffset);
			energyBall2.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 85);
		} else if (nextItem == "energyball7") {
			EnergyBalls energyBall = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall.transform.parent = enemyContainer.transform;
			energyBall.transform.position = new Vector3 (Random.Range (-110.0f, 110.0f), avatar.transform.position.y + mSpawnOffset);
			energyBall.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 80);
		}
		else if (nextItem == "energyball8") {
			EnergyBalls energyBall = Instantiate (energyBallPrefab).GetComponent<EnergyBalls> ();
			energyBall.transform.parent = enemyContainer.transform;
			energyBall.transform.position = new Vector3 (Random.Range (-110.0f, 110.0f), avatar.transform.position.y + mSpawnOffset);
			energyBall.SetupInitialPositions (EnergyBalls.EnergyBallInitialOrientation.RandomOrientation, 80);
			energyBall.StartExpandContractMovement (15.0f, 2.0f, 40);
		}
	}

	private void SpawnRandomCoinPrefab (Vector3 origin, bool enableForces, bool big)
	{
		// A small pattern is always drawn first, and is replaced when big is set. Both arrays must
		// be non-empty.
		GameObject prefab = coinPatternPrefabs[Random.Range (0, coinPatternPrefabs.Length)];
		if (big)
		{
			prefab = bigCoinPatternPrefabs[Random.Range (0, bigCoinPatternPrefabs.Length)];
		}
		SpawnCoinPrefab (prefab, origin, enableForces);
	}
	
	private void SpawnCoinPrefab (GameObject prefab, Vector3 origin, bool enableForces)
	{
		// The prefab serves only as a layout: each of its children becomes one pooled coin, placed
		// at the origin plus that child's local position under collectibleContainer.
		for (int i = 0; i < prefab.transform.childCount; i++)
		{
			Transform child = prefab.transform.GetChild (i);
			GameObject newCoin = coinPool.SpawnFromPool (collectibleContainer.transform);
			newCoin.transform.position = origin + child.localPosition;
		}
	}

	string RandomItemUsingCounter (string[] table) {
		int total = 0;
		int[] frequency = mFrequencyTable;
		
		// Create frequency data
		for (int i = 0; i < table.Length; i++)
		{
			int itemSpawnCount = 0; // which repeat multiplier status the item is in
			// Names with no counter entry count as 0 and so get the highest weight.
			mSpawnCounters.TryGetValue (table[i], out itemSpawnCount);
			frequency[i] = itemSpawnCount;
		}

		int highestCount = int.MinValue;
		for (int i = 0; i < table.Length; i++)
		{
			highestCount = Mathf.Max (highestCount, frequency[i]);
		}
		// The +2 keeps every weight at least 2, even for the item with the highest count, so any
		// entry can still be picked and the total is positive.
		highestCount += 2;
		
		for (int i = 0; i < table.Length; i++)
		{
			frequency[i] = highestCount - frequency[i];
		}

		
		// Generate cumulative frequency 
		for (int i = 1; i < table.Length; i++)
		{
			frequency[i] += frequency[i - 1];
		}
		
		// Get total of frequency values
		total = frequency [table.Length - 1];
		
		// Do a roll 
		int index = Random.Range (0, total);
		for (int i = 0; i < table.Length; i++)
		{
			if (index < frequency [i])
			{
				// The picked item's counter grows by 100, which lowers its weight relative to the
				// others on the following picks.
				IncrementSpawnCounter (table [i], 100);
				return table [i];
			}
		}
		IncrementSpawnCounter (table [0], 100);
		return table [0];
	}

	private void AdjustCameraForAspectRatio (Camera camera)
	{
		float originalSize = camera.orthographicSize;
		// Aspect ratio the camera size was set for. The orthographic half-width equals size times
		// aspect, so scaling size by 1.775 over the current ratio keeps the visible width fixed.
		// For example, a size of 320 on a 4:3 screen becomes 320 × 1.775 / 1.333, which is about
		// 426.
		float originalRatio = 1.775f;
		
		float currentRatio = (float)Screen.width / Screen.height;
		float newSize = originalSize * originalRatio / currentRatio;
		
		camera.orthographicSize = newSize;
	}
}
