using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlightTests
{
	/// <summary>
	/// dx and dy are screen pixels added to the avatar's screen point, so the aim stays relative to
	/// the avatar wherever the camera is.
	/// </summary>
	static void Tap(Avatar a, float dx, float dy, int frames)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(a.transform.position);
		Host.Tap(s.x + dx, s.y + dy);
		Host.Step(frames);
	}

	static int Hazards => Harness.director.enemyContainer.transform.childCount;

	static int Coins => Harness.director.collectibleContainer.GetComponentsInChildren<Coin>().Length;

	[Fact]
	public void TapAimsFiresPushesKicksAndTheWallsClamp()
	{
		Harness.Start(seed: 1, testMode: true);
		Avatar a = Harness.avatar;
		Host.Step(10);
		// A tap 200 px left and 200 px up points at 135 degrees. So the launcher's z angle is
		// checked within 130 to 140, and the rocket's direction against cos 135 = -0.707 and sin
		// 135 = 0.707.
		Tap(a, -200, 200, 1);
		Assert.InRange(a.rocketLauncher.transform.eulerAngles.z, 130, 140);
		Rocket r = a.rocketPool.GetComponentInChildren<Rocket>();
		Vector3 d = r.GetComponent<ConstantTranslation>().direction;
		Assert.Equal(a.transform.Find("RocketLauncher/RocketSpawn").position, r.transform.position);
		Assert.True(d.x < -0.7f && d.y > 0.7f && Harness.Mission("ShootRockets").progress == 1 && Harness.Mission("ShootUp").progress == 1);
		float x = a.transform.position.x;
		// Eight frames later the launcher sprite has kicked back left and the avatar has moved
		// right, away from the aim.
		Host.Step(8);
		Assert.True(a.launcherSprite.transform.localPosition.x < -5 && a.transform.position.x > x + 5);
		Tap(a, 0, -100, 1);
		Assert.True(Harness.Mission("ShootRockets").progress == 2 && Harness.Mission("ShootUp").progress == 1);
		for (int i = 0; i < 24; i++)
		{
			// Twelve taps to the right, then twelve to the left, push the avatar the other way.
			// The walls hold it within 165 of centre, while the camera keeps x 0 and follows its
			// y. At i 11 it sits on -165 with PingPong 11/12+1 = 1; at i 23 it sits on 165 with
			// 23/12+1 = 2.
			Tap(a, i < 12 ? 300 : -300, 0, 10);
			Vector3 c = Camera.main.transform.position;
			Assert.True(Mathf.Abs(a.transform.position.x) <= 165 && c.x == 0 && c.y == a.transform.position.y);
			if (i % 12 == 11)
			{
				Assert.True(a.transform.position.x == (i < 12 ? -165 : 165) && Harness.Mission("PingPong").progress == i / 12 + 1);
			}
		}
	}

	[Fact]
	public void ScoreAndDifficultyTickEveryHalfSecondUnlessBlocked()
	{
		Harness.Start(seed: 2, testMode: true);
		GameData.instance.scoreMultiplier = 3;
		int s = GameData.instance.score;
		for (int f = 0; f < 30 && GameData.instance.score == s; f++)
		{
			Host.Step(1);
		}
		s = GameData.instance.score;
		float m = EnemyTime.multiplier;
		// 52 frames of 0.02 s span two half-second ticks, at frames 25 and 50. At multiplier 3
		// they add 6 to the score and together 0.0045 to EnemyTime.multiplier.
		Host.Step(52);
		Assert.Equal(s + 6, GameData.instance.score);
		Assert.Equal(m + 0.0045f, EnemyTime.multiplier, 4);
		Commands.Run("press Canvas ShowMenu MenuPause");
		s = GameData.instance.score;
		m = EnemyTime.multiplier;
		Host.Step(100);
		Assert.True(s == GameData.instance.score && m == EnemyTime.multiplier && GameplayUI.instance.backgroundPanel.activeSelf);
		Commands.Run("press Canvas OpenPreviousMenu");
		EnemyTime.multiplier = 1.75f;
		Host.Step(60);
		Assert.True(GameData.instance.score > s && EnemyTime.multiplier == 1.75f && !GameplayUI.instance.backgroundPanel.activeSelf);
	}

	[Fact]
	public void CoinsFirstThenHazardsAheadOnlyWhenNeedSpawnAllows()
	{
		Harness.Start(seed: 3, testMode: true);
		Avatar a = Harness.avatar;
		Rigidbody b = a.GetComponent<Rigidbody>();
		b.useGravity = false;
		b.velocity = Vector3.zero;
		a.GetComponent<BoxCollider>().enabled = false;
		Transform pattern = Harness.director.bigCoinPatternPrefabs[0].transform;
		Coin[] coins = Harness.director.collectibleContainer.GetComponentsInChildren<Coin>();
		Assert.Equal(pattern.childCount, coins.Length);
		// Coins are expected at one origin plus each pattern child's local position, with that
		// origin 95 to 105 above the avatar.
		Vector3 o = coins[0].transform.position - pattern.GetChild(0).localPosition;
		Assert.InRange(o.y - a.transform.position.y, 95, 105);
		for (int i = 0; i < coins.Length; i++)
		{
			Assert.Equal(o + pattern.GetChild(i).localPosition, coins[i].transform.position);
		}
		int n = Hazards;
		Assert.True(n >= 3 && Harness.director.enemyContainer.GetComponentsInChildren<Hazard>().All(h => (h.isEnergyBall || h.isSpikeBall) && h.transform.position.y > o.y + 50));
		Host.Step(150);
		Assert.True(Hazards == n && Coins == coins.Length);
		string kinds = "";
		for (int k = 0; k < 20; k++)
		{
			foreach (Transform e in Harness.director.enemyContainer.transform)
			{
				UnityEngine.Object.Destroy(e.gameObject);
			}
			Host.Step(1);
			n = Hazards;
			int c = Coins;
			for (int f = 0; f < 60 && Hazards == n && Coins == c && !Harness.director.snakesCharging; f++)
			{
				Host.Step(1);
			}
			Hazard h = Harness.director.enemyContainer.GetComponentsInChildren<Hazard>().LastOrDefault();
			// Records one letter per round: C chaser, W wall climber, E other hazard, S snakes
			// charging, c coins, - nothing.
			kinds += Hazards > n ? (h.isChaser ? "C" : h.isWallClimber ? "W" : "E") : Harness.director.snakesCharging ? "S" : Coins > c ? "c" : "-";
			Assert.True(Hazards == n || h.transform.position.y > a.transform.position.y + 150);
			n = Hazards;
			// Then come 100 frames, or up to 1000 while snakes charge, in which a chaser, wall
			// climber or snake round may bring no further hazard.
			for (int f = 0; f < 100 || (Harness.director.snakesCharging && f < 1000); f++)
			{
				Host.Step(1);
				Assert.True(Hazards == n || !"CWS".Contains(kinds[k]));
			}
			Assert.False(Harness.director.snakesCharging, kinds);
		}
		Assert.True("CWSEc".All(kinds.Contains), kinds);
	}

	[Fact]
	public void ACoinPaysTheMultiplierAndGoesBackToThePool()
	{
		Harness.Start(seed: 4, testMode: true);
		Avatar a = Harness.avatar;
		GameData.instance.coinMultiplier = 3;
		int coins = GameData.instance.coins;
		GameObject coin = Harness.director.coinPool.SpawnFromPool(Harness.director.collectibleContainer.transform);
		coin.transform.position = a.transform.position;
		Host.Step(2);
		// The coin is expected to be inactive yet still owned by coinPool, and the next spawn
		// gives the same object back.
		Assert.True(!coin.activeSelf && coin.GetComponent<PoolableObject>().pool == Harness.director.coinPool);
		Assert.True(GameData.instance.coins == coins + 3 && GameData.instance.coinsThisRun == 3 && Harness.Mission("CollectCoins").progress == 3);
		Assert.NotNull(Harness.director.collectibleContainer.transform.Find("CoinCollected(Clone)"));
		Assert.Same(coin, Harness.director.coinPool.SpawnFromPool(Harness.director.collectibleContainer.transform));
	}

	[Fact]
	public void ChaserHoversWarnsFiresThreeBeamsAndLeavesOrDiesToAVisibleRocketHit()
	{
		Harness.Start(seed: 5, testMode: true);
		Avatar a = Harness.avatar;
		a.GetComponent<Rigidbody>().isKinematic = true;
		a.GetComponent<BoxCollider>().enabled = false;
		foreach (Transform e in Harness.director.enemyContainer.transform)
		{
			UnityEngine.Object.Destroy(e.gameObject);
		}
		Chaser c = Harness.Put(Harness.director.chaserPrefab, a.transform.position + new Vector3(0, 150)).GetComponent<Chaser>();
		bool warned = false;
		int beams = 0, vertices = 0;
		Beam last = null;
		// Each new Beam must follow a shown warning line. From frame 100 until the third beam, the
		// chaser must keep 45 to 140 from the avatar.
		for (int f = 0; f < 1500 && c != null; f++)
		{
			Host.Step(1);
			if (c == null)
			{
				break;
			}
			Beam b = c.GetComponentInChildren<Beam>();
			if (b != null && b != last)
			{
				Assert.True(warned && b.name == "Beam" && b.boxCollider.size.x < 150);
				beams++;
				warned = false;
			}
			warned |= c.warningLine.activeSelf;
			vertices = Math.Max(vertices, b == null ? 0 : b.GetComponent<MeshFilter>().mesh.vertexCount);
			float d = Vector3.Distance(c.transform.position, a.transform.position);
			Assert.True(beams == 3 || f < 100 || d > 45 && d < 140);
			last = b;
			// While it leaves, slow frames: two physics steps each.
			Time.timeScale = beams == 3 ? 2f : 1f;
		}
		Time.timeScale = 1f;
		Assert.True(c == null && beams == 3 && vertices > 200 && Harness.Mission("Pacifist").progress == 1);

		GameData.instance.scoreMultiplier = 2;
		int score = GameData.instance.score;
		// y runs -150 then -40, and adding 110 gives 70, which ends the loop. The chaser at -150
		// is expected to survive with the rocket still active; the one at -40 is expected to die
		// and take the rocket.
		for (int y = -150; y < 0; y += 110)
		{
			c = Harness.Put(Harness.director.chaserPrefab, a.transform.position + new Vector3(40, y)).GetComponent<Chaser>();
			GameObject r = a.rocketPool.SpawnFromPool();
			r.transform.position = c.transform.position;
			Host.Step(2);
			Assert.True(y < -100 ? c != null && r.activeSelf : c == null && !r.activeSelf);
		}
		// The kill is expected to show +200 at scoreMultiplier 2. The extra 2 leaves room for one
		// half-second tick of 2 within the four stepped frames.
		Assert.InRange(GameData.instance.score - score, 200, 202);
		Assert.Equal("+200", GameplayUI.instance.transform.Find("PointPopup(Clone)").GetComponent<Text>().text);
		Assert.True(GameObject.Find("Explosion(Clone)") != null && Harness.Mission("DestroyChasers").progress == 1 && Harness.Mission("DestroyAbove").progress == 1 && Harness.Mission("DestroyAboveSingle").progress == 1);
	}
}
