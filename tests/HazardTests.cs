/*
 * Drives hazards in the running level frame by frame and checks what they do to the avatar, the
 * score and the missions. Each test starts a new game through Harness.Start, mostly via StartStill
 * so the avatar stays where it is put. It then places or triggers a hazard, steps the host a
 * counted number of frames, and asserts on positions, frame windows, printed log lines and mission
 * progress. Harness.Output captures what the game prints during chosen steps, so sounds and events
 * can be counted.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HazardTests
{
	/// <summary>
	/// Colour of the death-screen darkener's material; its alpha shows how far the fade has gone.
	/// </summary>
	static Color Dark(Avatar a) => a.deathScreenDarkener.GetComponent<SpriteRenderer>().material.color;

	// Every mission active; the avatar hangs still at its start.
	static Avatar StartStill(int seed, bool keepSave = false)
	{
		// testMode makes every daily count, so the mission progress asserted below moves even for
		// dailies not picked today.
		Harness.Start(keepSave, seed, testMode: true);
		Rigidbody body = Harness.avatar.GetComponent<Rigidbody>();
		// Gravity off and velocity zeroed so positions the tests set hold across steps; without
		// this the avatar would fall away from hazards placed beside it.
		body.useGravity = false;
		body.velocity = Vector3.zero;
		return Harness.avatar;
	}

	[Fact]
	public void WallShooterTracksFlashesFiresTwiceAndLeavesOrDiesToARocket()
	{
		Avatar a = StartStill(1);
		// Cannon at x 160 with a pooled rocket moved onto it: two steps are enough for the cannon
		// to be destroyed (Unity's == null turns true), the rocket to go inactive, one
		// wall-climber kill to count and at least 100 points to be added.
		BeamCannon hit = Harness.Put(Harness.director.wallShooterPrefab, new Vector3(160, 0)).GetComponent<BeamCannon>();
		GameObject r = a.rocketPool.SpawnFromPool();
		r.transform.position = hit.transform.position;
		Host.Step(2);
		Assert.True(hit == null && !r.activeSelf && Harness.Mission("DestroyWallClimbers").progress == 1 && GameData.instance.score >= 100);

		BeamCannon c = Harness.Put(Harness.director.wallShooterPrefab, new Vector3(-160, 0)).GetComponent<BeamCannon>();
		// target is the height this cannon tracks; at frame 90 its sine bob of amplitude 30 is
		// removed from y, and what remains must fall in 55 to 61.
		c.target = 60;
		float baseY = 0;
		int beams = 0, first = 0;
		bool had = false, flashed = false;
		string log = Harness.Output(() =>
		{
			// Up to 600 frames, ending early once the cannon has been destroyed.
			for (int f = 1; f < 600 && c != null; f++)
			{
				Host.Step(1);
				// Checked again after the step because the cannon can be destroyed during it, and
				// reading its transform then would fail.
				if (c == null) break;
				if (f == 90) baseY = c.transform.position.y - Mathf.Sin(c.movementTimer) * 30;
				Beam b = c.GetComponentInChildren<Beam>();
				// A beam counts only on the frame it appears (had was false), so a beam lasting
				// many frames is one shot; both warning lines must already have been seen lit.
				if (b != null && !had) { beams++; first = first == 0 ? f : first; Assert.True(flashed && b.name == "Beam"); }
				// Accumulates: once both warning lines were on together, every later beam passes
				// the flash check.
				flashed |= c.warningLines[0].activeSelf && c.warningLines[1].activeSelf;
				had = b != null;
			}
		});
		Assert.InRange(baseY, 55, 61);
		// The first beam must appear between frames 128 and 138.
		Assert.InRange(first, 128, 138);
		// Exactly two beams, the cannon gone and Pacifist progress at 1.
		Assert.True(c == null && beams == 2 && Harness.Mission("Pacifist").progress == 1);
		// Three pieces after the split means Laser1 was printed exactly twice.
		Assert.Equal(3, log.Split("Laser1").Length);
	}

	[Fact]
	public void EnergyPairsMoveBoltAndKillSpikeFieldHasOneGap()
	{
		Avatar a = StartStill(2);
		// Avatar moved to x -160 before the field spawns.
		a.transform.position = new Vector3(-160, 100, 0);
		Commands.Run("press Scene SpawnSpikeBallField");
		Transform[] spikes = Harness.director.enemyContainer.GetComponentsInChildren<ConstantRotation>().Select(c => c.transform).ToArray();
		float[] xs = spikes.Select(t => t.position.x).OrderBy(x => x).ToArray();
		// The smallest gap between neighbouring spikes is the slot width, and 300 / step + 1 gives
		// the number of slots across the field.
		float step = xs.Zip(xs.Skip(1), (l, r) => r - l).Min();
		int slots = Mathf.RoundToInt(300 / step) + 1;
		// One slot stays empty: for example a step of 50 gives 7 slots and 6 spikes.
		Assert.True((slots == 7 || slots == 8) && xs.Length == slots - 1);
		// Every spike lies on the grid that starts at x -150: (x + 150) / step is a whole number
		// to three decimals.
		Assert.All(xs, x => Assert.Equal(0, (x + 150) / step - Mathf.Round((x + 150) / step), 3));
		Quaternion[] turn = spikes.Select(t => t.rotation).ToArray();
		EnergyBalls[] pairs = Harness.director.enemyContainer.GetComponentsInChildren<EnergyBalls>();
		// Half-separation and angle of each pair, recorded to compare after 100 frames.
		float[] sep = pairs.Select(p => p.ball2.localPosition.x).ToArray();
		float[] rot = pairs.Select(p => p.transform.eulerAngles.z).ToArray();
		Host.Step(100);
		Assert.All(spikes, t => Assert.NotEqual(turn[Array.IndexOf(spikes, t)], t.rotation));
		// The balls stay mirrored about the pair's centre, and the beam's width is twice ball2's
		// offset, so it spans both balls.
		Assert.All(pairs, p => Assert.True(p.ball1.localPosition == -p.ball2.localPosition && p.energyBeam.size.x == p.ball2.localPosition.x * 2));
		Assert.Contains(pairs, p => p.ball2.localPosition.x > sep[Array.IndexOf(pairs, p)]);
		Assert.Contains(pairs, p => p.transform.eulerAngles.z != rot[Array.IndexOf(pairs, p)]);
		LineRenderer[] bolts = Harness.director.lightningContainer.GetComponentsInChildren<LineRenderer>();
		Assert.True(bolts.Length >= 5);
		// Every bolt runs from some pair's ball1 to that same pair's ball2.
		Assert.All(bolts, l => Assert.Contains(pairs, p => p.ball1.position == l.GetPosition(0) && p.ball2.position == l.GetPosition(l.positionCount - 1)));

		a.transform.position = new Vector3(20, 100, 0);
		Host.Step(1);
		a.transform.position = pairs[2].transform.position;
		Assert.Contains("KilledViaEnergyBeam", Harness.Output(() => Host.Step(2)));
		// The beam kill eats the avatar while Halfsies stays at 0.
		Assert.True(a.eaten && Harness.Mission("Halfsies").progress == 0);
	}

	[Fact]
	public void SnakeAlertWarnsThenWormsChargeAtTheAvatarAndEatIt()
	{
		Avatar a = StartStill(3);
		a.transform.position = new Vector3(-40, 0, 0);
		BoxCollider body = a.GetComponent<BoxCollider>();
		// Collider off so the worms can pass the avatar while the charge order is watched; it goes
		// back on once two worms have charged and worm 1 has stopped, so a later charge can eat
		// it.
		body.enabled = false;
		Sandworm[] worms = Harness.director.wormContainer.GetComponentsInChildren<Sandworm>();
		GameObject alert = Harness.director.snakeAlert.gameObject;
		Commands.Run("press Scene StartSnakeCharge");
		string order = "";
		int shown = 0, red = 0;
		bool[] was = new bool[3];
		for (int f = 1; f < 500 && !a.eaten; f++)
		{
			Host.Step(1);
			if (shown == 0 && alert.activeSelf)
			{
				shown = f;
				// When the alert first shows, it sits within one pixel of worm 0's screen x.
				Assert.Equal(Camera.main.WorldToScreenPoint(worms[0].transform.position).x, alert.transform.position.x, 1);
			}
			// Keeps the first frame the alert turned red; later frames leave it unchanged.
			red = red == 0 && alert.GetComponent<UnityEngine.UI.Image>().color.Equals(Color.red) ? f : red;
			for (int i = 0; i < 3; i++)
			{
				if (worms[i].Charging() && !was[i])
				{
					order += i;
					// Each worm begins its charge at the avatar's x of -40.
					Assert.Equal(-40, worms[i].transform.position.x);
				}
				was[i] = worms[i].Charging();
			}
			body.enabled |= order.Length == 2 && !worms[1].Charging();
		}
		Assert.InRange(shown, 50, 53);
		Assert.InRange(red, 100, 103);
		// Worms charge in index order 0, 1, 2 and the avatar ends up eaten.
		Assert.True(order == "012" && a.eaten);
	}

	[Fact]
	public void BeamDeathPlaysOutAndKeepsTheScore()
	{
		Avatar a = StartStill(1);
		a.transform.position = new Vector3(-20, 0, 0);
		// Score set before the death so the end checks have a known value, 400.
		GameData.instance.score = 400;
		Host.Step(1);
		// A beam from the cannon's prefab, named Beam and placed 40 units left of the avatar at x
		// -20; two steps later it has killed the avatar.
		Beam beam = UnityEngine.Object.Instantiate(Harness.director.wallShooterPrefab.GetComponent<BeamCannon>().beamPrefab);
		beam.name = "Beam";
		beam.transform.position = new Vector3(-60, 0, 0);
		string log = Harness.Output(() => Host.Step(2));
		Assert.True(a.eaten && a.deathScreenDarkener.activeSelf && a.GetComponent<MotionBlur>().enabled && Camera.main.GetComponent<CameraShaker>().shaking);
		Assert.True(log.Contains("KilledViaBeam") && log.Contains("Powerdown"));
		Host.Step(70);
		// After 70 more frames the avatar has shrunk to nothing and the darkener has settled at
		// half alpha.
		Assert.Equal(Vector3.zero, a.transform.localScale);
		Assert.Equal(new Color(0, 0, 0, 0.5f), Dark(a));
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<Animator>().Count(x => x.name == "Explosion(Clone)"));
		Assert.NotEmpty(GameObject.Find("MotionBlurPool").GetComponentsInChildren<SpriteRenderer>());
		Assert.Null(GameObject.Find("MenuMissionComplete"));
		// Only EarnPoints and Halfsies complete in this run, and no completion dialog is shown.
		Assert.Equal(new[] { "EarnPoints", "Halfsies" }, GameData.instance.missionsCompleteThisRun.Select(m => m.progressKey));
		Assert.Contains("Everyplay", Harness.Output(() => Host.Step(30)));
		// The 400 carries into both highScore and lastScore.
		Assert.True(GameData.instance.highScore == 400 && GameData.instance.lastScore == 400);
	}

	[Fact]
	public void ClimbingPastTheTopLoopsWithTheSameLookAndTheFinishLine()
	{
		// A first start writes a save with maxLoops 1 and maxHeight 3000, and the second start
		// keeps it.
		Harness.Start();
		GameData.instance.maxLoops = 1;
		GameData.instance.maxHeight = 3000;
		GameData.instance.Save();
		Avatar a = StartStill(1, true);
		Sprite look = a.avatarSprite.sprite, gun = a.launcherSprite.sprite;
		// The choice changes mid-run, yet the looped avatar must keep the sprites the run started
		// with.
		GameData.instance.chosenCharacter = GameData.instance.chosenLauncher = 2;
		Harness.ClimbPastTheTop();
		// Looping starts at once: darkener on, finish line hidden.
		Assert.True(Game.instance.looping && a.deathScreenDarkener.activeSelf && !Harness.director.finishLine.activeSelf);
		Host.Step(40);
		// 40 frames in, the fade is at 0.7 to 0.9 alpha; 15 frames later the old avatar has been
		// replaced by a new one under near-full dark.
		Assert.InRange(Dark(a).a, 0.7f, 0.9f);
		Host.Step(15);
		Avatar b = Harness.avatar;
		Assert.True(a == null && b.avatarSprite.sprite == look && b.launcherSprite.sprite == gun && Game.instance.looping && Dark(b).a > 0.9f);
		Assert.True(Harness.Mission("LooperSingle").progress == 1 && Harness.Mission("SpaceEdgeOne", true).progress == 1 && GameData.instance.numLoopsThisRun == 1);
		Host.Step(55);
		// 55 frames later looping has ended, the fade is gone and the finish line is back at the
		// saved max height 3000, z 6.
		Assert.True(!Game.instance.looping && Dark(b).a < 0.01f && Harness.director.finishLine.activeSelf);
		Assert.Equal(new Vector3(0, 3000, 6), Harness.director.finishLine.transform.position);
	}

	[Fact]
	public void BackgroundAvatarFiresFromItsPoolWithDriftingAimAndNeverDies()
	{
		Harness.Start();
		Avatar b = GameObject.Find("BackgroundAvatar").GetComponent<Avatar>();
		Vector3[] aims = new Vector3[4];
		for (int i = 0; i < 4; i++)
		{
			// Every 26 frames one more rocket flies from the background avatar's own pool, near x
			// 5000.
			Host.Step(26);
			ConstantTranslation[] flying = b.backgroundRocketPool.GetComponentsInChildren<ConstantTranslation>();
			Assert.Equal(i + 1, flying.Length);
			aims[i] = flying.Last().direction;
			Assert.InRange(flying.Last().transform.position.x, 4900, 5100);
		}
		// The first shot points mostly down, and all four aims differ.
		Assert.True(aims[0].y < -0.9f && aims.Distinct().Count() == 4);
		// The player's RocketPool has no rockets.
		Assert.Empty(GameObject.Find("RocketPool").GetComponentsInChildren<Rocket>());
		// key E kills the player; calling Eat on the background avatar leaves it alive.
		Commands.Run("key E");
		b.Eat();
		Assert.True(Harness.avatar.eaten && !b.eaten);
	}
}
