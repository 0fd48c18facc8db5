/*
 * Drives one run end to end through the harness: start the scene, tap to fire, check recoil,
 * score, coins and hazards, then expect the defeat menu. It finally checks that the high score and
 * coins match after a restart that keeps the save.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void SamplePathPlaysDiesAndKeepsTheHighScore()
	{
		Harness.Start();
		Assert.Equal("Scene", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.Find("Game"));
		Commands.Run("wait 100");
		Rigidbody body = Harness.avatar.GetComponent<Rigidbody>();
		Commands.Run("tap 400 300");
		GameObject rocket = GameObject.Find("RocketPool").GetComponentInChildren<Rocket>().gameObject;
		Vector3 aim = rocket.GetComponent<ConstantTranslation>().direction;
		Commands.Run("wait 1");
		// A dot product below -50 means the avatar's velocity has a component larger than 50
		// pointing against the rocket's direction.
		Assert.True(Vector3.Dot(body.velocity, aim) < -50);
		Commands.Run("wait 49");
		Assert.True(GameData.instance.score >= 5);
		float y = Harness.avatar.transform.position.y;
		Assert.Contains(Harness.director.collectibleContainer.GetComponentsInChildren<Coin>(), c => c.transform.position.y > y);
		Assert.Contains(Harness.director.enemyContainer.GetComponentsInChildren<Hazard>(), h => h.transform.position.y > y);

		Commands.Run("key E");
		Commands.Run("wait 200");
		// Up to ten presses clear any stacked mission-complete menus, and the bound keeps the loop
		// finite if one never closes.
		for (int i = 0; i < 10 && GameObject.Find("MenuMissionComplete") != null; i++)
		{
			Commands.Run("press MenuMissionComplete OnButtonPressed OK");
		}
		Assert.Null(GameObject.Find("MenuMissionComplete"));
		Assert.NotNull(GameObject.Find("MenuDefeat"));
		int score = GameData.instance.score;
		Assert.Equal(score, GameData.instance.highScore);
		int coins = GameData.instance.coins;
		// Focus is dropped before the restart, and the restarted game must then show the same high
		// score and coin count.
		Host.SendFocus(false);

		Harness.Start(keepSave: true);
		Assert.Equal(score, GameData.instance.highScore);
		Assert.Equal(coins, GameData.instance.coins);
	}
}
