/*
 * Builds the game's two scenes in code. Register gives Host a builder for each scene name. Boot
 * creates one Game object carrying the persistent components. BuildScene first creates the
 * inactive Prefabs root, then prefabs and pools, the player and a background avatar, cameras,
 * enemies, worms, walls and the UI canvas with its menus. Last comes a LevelDirector holding
 * references to all of these. The small helpers each create or change one object and return it, so
 * calls nest, as in Off(Sprite(...).gameObject).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the two scenes in code as Unity would load them from the scene files.
/// Prefabs are kept under an inactive root so they never run; their clones are active.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Set at the start of BuildScene. Prefab, the point popup and the customize cell all parent to
	/// it.
	/// </summary>
	private static Transform mPrefabs;

	public static void Register()
	{
		Host.RegisterScene("Boot", BuildBoot);
		Host.RegisterScene("Scene", BuildScene);
	}

	static void BuildBoot()
	{
		Make("Game", null, typeof(GameData), typeof(Game), typeof(UnlockableData), typeof(DailyMissionRegistry), typeof(SoundManager), typeof(IAPManager));
	}

	/// <summary>
	/// Components are added at creation. SetParent with worldPositionStays false keeps the local
	/// transform as created, so the object sits at its parent's origin. A null parent leaves it at
	/// the scene root.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] comps)
	{
		GameObject go = new GameObject(name, comps);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	/// <summary>
	/// Sets the position relative to the parent, z defaulting to 0, and returns the object for
	/// chaining.
	/// </summary>
	static GameObject At(GameObject go, float x, float y, float z = 0)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Off(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	static GameObject Prefab(string name, params Type[] comps)
	{
		return Make(name, mPrefabs, comps);
	}

	/// <summary>
	/// The sprite argument is a Resources path; the renderer sits on a new child named name.
	/// </summary>
	static SpriteRenderer Sprite(string name, Transform parent, string sprite)
	{
		SpriteRenderer r = Make(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		r.sprite = Resources.Load<Sprite>(sprite);
		return r;
	}

	static BoxCollider Box(GameObject go, float w, float h, bool trigger = false)
	{
		// Reuses a collider already on the object, so a second call resizes it instead of adding
		// another. Depth is always 1.
		BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 1);
		box.isTrigger = trigger;
		return box;
	}

	static ObjectPool Pool(string name, GameObject prefab)
	{
		// Pools live at the scene root and hold their prefab from under Prefabs.
		ObjectPool pool = Make(name, null, typeof(ObjectPool)).GetComponent<ObjectPool>();
		pool.prefab = prefab;
		return pool;
	}

	static GameObject CoinPattern(string name, params float[] xy)
	{
		GameObject pattern = Prefab(name);
		// xy holds x,y pairs. CoinRow's (-20,0, 0,0, 20,0) makes Coin0 at x -20, Coin1 at 0 and
		// Coin2 at 20, all at y 0.
		for (int i = 0; i < xy.Length; i += 2)
		{
			At(Make("Coin" + i / 2, pattern.transform), xy[i], xy[i + 1]);
		}
		return pattern;
	}

	static GameObject Rocket(string name, GameObject explosion, bool solid)
	{
		GameObject go = Prefab(name, typeof(Rocket), typeof(ConstantTranslation), typeof(MotionBlur));
		go.GetComponent<ConstantTranslation>().speed = 300;
		Rocket rocket = go.GetComponent<Rocket>();
		rocket.sprite = Sprite("Sprite", go.transform, "Rocket");
		rocket.explosionPrefab = explosion;
		// Only solid rockets get a collider and body; background rockets have neither.
		if (solid)
		{
			Box(go, 8, 4);
			// Kinematic and without gravity, so physics does not move the rocket; its motion stays
			// with ConstantTranslation.
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			body.useGravity = false;
		}
		return go;
	}

	static Avatar MakeAvatar(string name, float x, float y, ObjectPool rockets, ObjectPool backgroundRockets)
	{
		// Both avatars share this shape: a body with a Rigidbody, the character sprite, and a
		// launcher holding its sprite and a spawn point 20 units along the launcher's x axis.
		GameObject go = At(Make(name, null, typeof(Rigidbody), typeof(Avatar)), x, y);
		Avatar avatar = go.GetComponent<Avatar>();
		avatar.avatarSprite = Sprite("AvatarSprite", go.transform, "CharacterPilot");
		avatar.rocketLauncher = Make("RocketLauncher", go.transform);
		avatar.launcherSprite = Sprite("LauncherSprite", avatar.rocketLauncher.transform, "LauncherBazooka");
		At(Make("RocketSpawn", avatar.rocketLauncher.transform), 20, 0);
		avatar.rocketPool = rockets;
		// Both avatars are given the same two pools.
		avatar.backgroundRocketPool = backgroundRockets;
		return avatar;
	}

	static Beam MakeBeam()
	{
		// One beam prefab, later handed to both the chaser and the wall shooter.
		GameObject go = Prefab("Beam", typeof(Beam), typeof(CurveMeshGenerator), typeof(MeshFilter), typeof(MeshRenderer));
		Beam beam = go.GetComponent<Beam>();
		beam.beamRenderer = go.GetComponent<MeshRenderer>();
		// The collider starts 1 long and 7 high; 7 matches CurveMeshGenerator's default ribbon
		// width.
		beam.boxCollider = Box(go, 1, 7);
		beam.head = Sprite("Head", go.transform, "BeamHead").gameObject;
		return beam;
	}

	static GameObject WarningLine(string name, Transform parent)
	{
		return Make(name, parent, typeof(LineRenderer));
	}

	static GameObject UI(string name, Transform parent, params Type[] comps)
	{
		// RectTransform is given at creation, then the other components are added one at a time,
		// in the order passed.
		GameObject go = Make(name, parent, typeof(RectTransform));
		foreach (Type t in comps)
		{
			go.AddComponent(t);
		}
		return go;
	}

	static Image Picture(string name, Transform parent, string sprite, float x = 0, float y = 0)
	{
		Image image = At(UI(name, parent, typeof(Image)), x, y).GetComponent<Image>();
		image.sprite = Resources.Load<Sprite>(sprite);
		return image;
	}

	/// <summary>
	/// With a key the label gets a Localized component; without one it keeps the text given.
	/// </summary>
	static Text Label(string name, Transform parent, string text, string key = null, float y = 0)
	{
		Text label = At(UI(name, parent, typeof(Text)), 0, y).GetComponent<Text>();
		label.text = text;
		if (key != null)
		{
			label.gameObject.AddComponent<Localized>().key = key;
		}
		return label;
	}

	static GameObject MakeMenu(Transform canvas, string name, bool blocks, string titleKey, params Type[] comps)
	{
		// Menus start hidden, directly under the canvas, where Status looks for active children
		// carrying Menu.
		GameObject go = Off(UI(name, canvas, comps));
		Menu menu = go.AddComponent<Menu>();
		menu.blocksGameplay = blocks;
		menu.requiresBackgroundPanel = true;
		if (titleKey != null)
		{
			// The title sits 200 above the menu centre, with empty text and its key.
			Label("Title", go.transform, "", titleKey, 200);
		}
		return go;
	}

	static GameObject Button(string name, Transform parent, string key, float y)
	{
		GameObject go = At(UI(name, parent, typeof(Image)), 0, y);
		Label("Text", go.transform, "", key);
		return go;
	}

	static void BuildScene()
	{
		// Scene physics settings: one tap pushes the 2-unit-mass avatar by 165 units/s.
		Physics.gravity = new Vector3(0, -150, 0);
		// This must come before any Prefab call, since Prefab parents to mPrefabs.
		mPrefabs = Off(Make("Prefabs", null)).transform;

		GameObject explosion = Prefab("Explosion", typeof(SpriteRenderer), typeof(Animator));
		ObjectPool blurPool = Pool("MotionBlurPool", Prefab("Ghost", typeof(SpriteRenderer)));
		Pool("LightningPool", Prefab("Bolt", typeof(LineRenderer)));
		// Status counts the LineRenderers under this container as lightning bolts.
		GameObject lightningContainer = Make("LightningContainer", null);
		// Player rockets are solid; background rockets are not.
		ObjectPool rockets = Pool("RocketPool", Rocket("Rocket", explosion, true));
		ObjectPool backgroundRockets = Pool("BackgroundRocketPool", Rocket("BackgroundRocket", explosion, false));

		GameObject coin = Prefab("Coin", typeof(Coin), typeof(SpriteRenderer));
		coin.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Coin");
		coin.GetComponent<Coin>().collectedPrefab = Prefab("CoinCollected", typeof(SpriteRenderer));
		// A 10 by 10 trigger, so the coin overlaps rather than blocks.
		Box(coin, 10, 10, true);

		// The player: its own sprite first, so MotionBlur copies it; the darkener lies outside.
		Avatar avatar = MakeAvatar("Avatar", 0, 0, rockets, backgroundRockets);
		GameObject player = avatar.gameObject;
		Rigidbody body = player.GetComponent<Rigidbody>();
		// Mass 2 is the figure the gravity note above assumes.
		body.mass = 2;
		body.drag = 1;
		// The 16 by 20 box makes the player the only avatar with a collider.
		Box(player, 16, 20);
		MotionBlur blur = player.AddComponent<MotionBlur>();
		blur.motionBlurPool = blurPool;
		blur.enabled = false;
		avatar.explosionPrefab = explosion;
		SpriteRenderer darkener = Sprite("DeathScreenDarkener", null, "White");
		// z -5 lies between the main camera at z -10 and the scene at z 0.
		darkener.transform.position = new Vector3(0, 0, -5);
		darkener.transform.localScale = new Vector3(400, 250, 1);
		avatar.deathScreenDarkener = Off(darkener.gameObject);

		// The background figure flies far off on its own parallax layer, without a collider.
		Avatar background = MakeAvatar("BackgroundAvatar", 5000, -40, rockets, backgroundRockets);
		// aiControlled is what marks it as the background avatar in Status.
		background.aiControlled = true;
		Rigidbody backgroundBody = background.GetComponent<Rigidbody>();
		backgroundBody.mass = 20;
		backgroundBody.drag = 2;
		// Without gravity it does not fall; mass 20 and drag 2 make it harder to push than the
		// player.
		backgroundBody.useGravity = false;

		GameObject cameras = Make("Cameras", null);
		GameObject mainCamera = At(Make("Main Camera", cameras.transform, typeof(Camera), typeof(CameraShaker)), 0, 0, -10);
		// The tag is what Camera.main finds, and Status reads that camera's position.
		mainCamera.tag = "MainCamera";
		// Orthographic size 100 shows 200 units from top to bottom.
		mainCamera.GetComponent<Camera>().orthographicSize = 100;
		// This camera sits at x 5000, like the background avatar, so that avatar is in its view.
		At(Make("Parallax3Camera", cameras.transform, typeof(Camera)), 5000, 0, -10).GetComponent<Camera>().orthographicSize = 100;

		// Enemies.
		Beam beam = MakeBeam();
		// The Hazard flag on each enemy prefab decides its kind in the enemies line of Status.
		GameObject go = Prefab("Chaser", typeof(Chaser), typeof(MotionBlur));
		go.AddComponent<Hazard>().isChaser = true;
		Chaser chaser = go.GetComponent<Chaser>();
		chaser.chaseSpeed = 30;
		chaser.beamPrefab = beam;
		chaser.mainSprite = Sprite("chase_a", go.transform, "chase_a");
		chaser.centerSprite = Sprite("chase_a_center", go.transform, "chase_a_center");
		chaser.firePrepSystem = Make("FirePrep", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		chaser.warningLine = WarningLine("WarningLine", go.transform);
		Box(go, 20, 20);
		GameObject chaserPrefab = go;

		go = Prefab("WallShooter", typeof(BeamCannon), typeof(Animator));
		go.AddComponent<Hazard>().isWallClimber = true;
		BeamCannon cannon = go.GetComponent<BeamCannon>();
		cannon.beamPrefab = beam;
		cannon.variant1Container = Sprite("Variant1", go.transform, "wall_walker_1").gameObject;
		// Variant 1 shows at first; variant 2 starts off.
		cannon.variant2Container = Off(Sprite("Variant2", go.transform, "wall_walker_2").gameObject);
		cannon.warningLines = new GameObject[] { WarningLine("WarningLine1", go.transform), WarningLine("WarningLine2", go.transform) };
		go.GetComponent<Animator>().AddStateEvent("wall_walker_fire", 0.5f, "OnChildAnimationFinished", "fire");
		Box(go, 20, 30);
		GameObject wallShooterPrefab = go;

		go = Prefab("EnergyBalls", typeof(EnergyBalls), typeof(Lightning));
		go.AddComponent<Hazard>().isEnergyBall = true;
		EnergyBalls balls = go.GetComponent<EnergyBalls>();
		balls.ball1 = Sprite("Ball1", go.transform, "EnergyBall").transform;
		balls.ball2 = Sprite("Ball2", go.transform, "EnergyBall").transform;
		// The beam between the balls is a solid 40 by 6 box, not a trigger.
		balls.energyBeam = Box(Make("EnergyBeam", go.transform), 40, 6);
		GameObject energyBallPrefab = go;

		go = Prefab("SpikeBall", typeof(ConstantRotation));
		go.AddComponent<Hazard>().isSpikeBall = true;
		Sprite("Sprite", go.transform, "SpikeBall");
		Box(go, 20, 20);
		GameObject spikeBallPrefab = go;

		GameObject worms = Make("Worms", null);
		for (int i = 0; i < 3; i++)
		{
			// Three worms at x -100, 0 and 100, far below at y -1000.
			Sandworm worm = At(Make("Sandworm" + i, worms.transform, typeof(Sandworm)), -100 + 100 * i, -1000).GetComponent<Sandworm>();
			// Height is the worm's length and the centre is raised by half of it. So the trigger
			// spans from the worm's origin up by its length: a length of 60 covers local y 0 to
			// 60.
			Box(worm.gameObject, 30, worm.length, true).center = new Vector3(0, worm.length / 2, 0);
			At(Sprite("Sprite", worm.transform, "Sandworm").gameObject, 0, worm.length / 2);
		}

		GameObject walls = Make("Walls", null);
		// Walls 350 apart, at x -175 and 175.
		At(Sprite("WallLeft", walls.transform, "Wall").gameObject, -175, 0);
		At(Sprite("WallRight", walls.transform, "Wall").gameObject, 175, 0);
		GameObject finishLine = Off(Sprite("FinishLine", null, "FinishLine").gameObject);

		GameObject chain = At(Make("BallAndChain", null, typeof(BallAndChain)), 0, -500);
		chain.GetComponent<BallAndChain>().chainRoot = Sprite("ChainRoot", chain.transform, "Chain").gameObject;

		// The canvas: screen space, its centre in the middle of the 1280x720 screen.
		GameObject canvas = At(UI("Canvas", null, typeof(GameplayUI)), 640, 360);
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
		GameplayUI ui = canvas.GetComponent<GameplayUI>();
		ui.backgroundPanel = Off(Picture("BackgroundPanel", canvas.transform, "Panel").gameObject);
		// The point popup prefab is a label kept under Prefabs.
		ui.pointPopupPrefab = Label("PointPopup", mPrefabs, "");
		Label("FPS", canvas.transform, "", null, 340);
		// Status reads this object's active state and image colour for the sandworm alert.
		SnakeAlert alert = Off(Picture("SnakeAlert", canvas.transform, "SnakeAlert", 0, -300).gameObject).AddComponent<SnakeAlert>();

		// Bracketed strings are Localized keys; both these menus block gameplay.
		MakeMenu(canvas.transform, "MenuPause", true, "[PAUSED]");
		MakeMenu(canvas.transform, "MenuDefeat", true, "[GAME_OVER]");
		// A label whose key has no text yet: it keeps the scene's text and logs the key once.
		Label("Info", MakeMenu(canvas.transform, "MenuUnlock", true, "[UNLOCK]").transform, "Unlock with coins", "[UNLOCK_INFO]").GetComponent<Localized>().updateTime = Localized.LocalizedUpdateTime.Awake;

		go = MakeMenu(canvas.transform, "MenuMissionComplete", true, "[MISSION_COMPLETE]", typeof(MissionCompleteDialog), typeof(SimpleDialog));
		Localized description = Label("Description", go.transform, "", "[MISSION_COMPLETE]").GetComponent<Localized>();
		description.dataSource = go;
		go.GetComponent<MissionCompleteDialog>().descriptionLabel = description;
		Button("OKButton", go.transform, "[OK]", -200);

		go = MakeMenu(canvas.transform, "MenuDialogOK", true, null, typeof(SimpleDialog));
		go.GetComponent<SimpleDialog>().text = Label("Text", go.transform, "");
		Button("OKButton", go.transform, "[OK]", -200);

		go = MakeMenu(canvas.transform, "MenuCredits", true, null, typeof(MenuCredits));
		GameObject mask = UI("Mask", go.transform, typeof(RectMask2D), typeof(CreditsScroller));
		((RectTransform)mask.transform).sizeDelta = new Vector2(600, 400);
		Text credits = Label("Credits", mask.transform, "", "[CREDITS]");
		credits.GetComponent<Localized>().updateTime = Localized.LocalizedUpdateTime.Awake;
		// The text is 800 high in a 400-high mask, so at most half of it shows at once.
		credits.rectTransform.sizeDelta = new Vector2(600, 800);
		mask.GetComponent<CreditsScroller>().credits = credits;

		go = MakeMenu(canvas.transform, "MenuCustomize", true, null, typeof(MenuCustomize));
		MenuCustomize customize = go.GetComponent<MenuCustomize>();
		customize.title = Label("Title", go.transform, "", null, 200);
		customize.avatar = avatar;
		customize.gem = Picture("Gem", go.transform, "GemCommon", 0, 160);
		// The common indicator reuses the sprite already loaded into the gem, so the gem starts on
		// it.
		customize.commonIndicatorSprite = customize.gem.sprite;
		customize.uncommonIndicatorSprite = Resources.Load<Sprite>("GemUncommon");
		customize.rareIndicatorSprite = Resources.Load<Sprite>("GemRare");
		customize.root = UI("Root", go.transform);
		Button("CharacterButton", customize.root.transform, "[CHAR_PILOT]", 60);
		Button("LauncherButton", customize.root.transform, "[LAUNCHER_BAZOOKA]", -60);
		customize.currentCharacter = Picture("CurrentCharacter", customize.root.transform, "CharacterPilot", -100, 60);
		customize.currentLauncher = Picture("CurrentLauncher", customize.root.transform, "LauncherBazooka", 100, -60);
		customize.currentLauncher.transform.localRotation = Quaternion.Euler(0, 0, 30);
		// The cell prefab is an Image under Prefabs. Status reads each cell's sprite and alpha.
		customize.customizeSelectCellPrefab = UI("Cell", mPrefabs, typeof(Image));
		customize.characterSelect = Off(UI("CharacterSelect", go.transform));
		customize.launcherSelect = Off(UI("LauncherSelect", go.transform));
		// A list: a snapping viewport over its content, and the highlight on the chosen cell.
		ScrollRectSnapper SelectList(GameObject select, string content, out RectTransform contentRect, out Transform highlight)
		{
			// The highlight is a sibling of the viewport, so Status finds it through the list's
			// parent by the name Highlight.
			ScrollRectSnapper snapper = UI("Viewport", select.transform, typeof(ScrollRectSnapper)).GetComponent<ScrollRectSnapper>();
			// The content is a child of the viewport, set both on the snapper and in the out
			// parameter.
			contentRect = snapper.content = (RectTransform)UI(content, snapper.transform).transform;
			highlight = Picture("Highlight", select.transform, "Highlight").transform;
			return snapper;
		}
		customize.characterScrollRectSnapper = SelectList(customize.characterSelect, "CharacterContent", out customize.characterContentRect, out customize.activeCharacterHighlight);
		customize.launcherScrollRectSnapper = SelectList(customize.launcherSelect, "LauncherContent", out customize.launcherContentRect, out customize.activeLauncherHighlight);
		// With no key, this label stays empty and is not localized.
		customize.selectButton = Off(Button("SelectButton", go.transform, null, -200));
		customize.unlockButton = Button("UnlockButton", go.transform, "[UNLOCK]", -250);
		customize.unlockSmallButton = Off(Button("UnlockSmallButton", go.transform, "[UNLOCK]", -250));
		customize.infoButton = Off(Button("InfoButton", go.transform, "[INFO]", -300));

		// The director, wired to everything above.
		LevelDirector director = Make("Scene", null, typeof(LevelDirector)).GetComponent<LevelDirector>();
		// director.avatar takes the GameObject, not the Avatar component.
		director.avatar = player;
		director.chaserPrefab = chaserPrefab;
		director.wallShooterPrefab = wallShooterPrefab;
		director.energyBallPrefab = energyBallPrefab;
		director.spikeBallPrefab = spikeBallPrefab;
		// Enemies and collectibles get fresh, empty root containers.
		director.enemyContainer = Make("Enemies", null);
		director.collectibleContainer = Make("Collectibles", null);
		director.coinPool = Pool("CoinPool", coin);
		// Each pattern is centred on 0,0: a row and a column of three 20 apart, a diamond of four,
		// a square of four at plus or minus 10, and a single coin.
		director.coinPatternPrefabs = new GameObject[] {
			CoinPattern("CoinRow", -20, 0, 0, 0, 20, 0),
			CoinPattern("CoinColumn", 0, -20, 0, 0, 0, 20),
			CoinPattern("CoinDiamond", 0, 20, -20, 0, 20, 0, 0, -20),
			CoinPattern("CoinSquare", -10, -10, 10, -10, -10, 10, 10, 10),
			CoinPattern("CoinSingle", 0, 0),
		};
		// Ten coins in two rows of five, x from -40 to 40 in steps of 20, at y -20 and 20.
		director.bigCoinPatternPrefabs = new GameObject[] {
			CoinPattern("CoinBlock", -40, -20, -20, -20, 0, -20, 20, -20, 40, -20, -40, 20, -20, 20, 0, 20, 20, 20, 40, 20),
		};
		director.wormContainer = worms;
		director.wallContainer = walls;
		director.cameraContainer = cameras;
		director.snakeAlert = alert;
		director.lightningContainer = lightningContainer;
		director.finishLine = finishLine;
	}
}
