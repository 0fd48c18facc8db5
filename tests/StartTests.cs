using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void SaveAndLoadThroughPlayerPrefs()
	{
		Harness.Start();
		GameData.instance.coins = 345;
		GameData.instance.highScore = 77;
		GameData.instance.UnlockCharacter(3);
		GameData.instance.Save();

		Harness.Start(keepSave: true);
		Assert.Equal(345, GameData.instance.coins);
		Assert.Equal(77, GameData.instance.highScore);
		Assert.True(GameData.instance.IsCharacterUnlocked(3));
		Assert.True(GameData.instance.IsCharacterUnlocked(0));
	}

	[Fact]
	public void SamplePathPlaysDiesAndKeepsTheHighScore()
	{
		Harness.Start();
		Assert.Equal("Scene", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.Find("Game"));
		Harness.Run("wait 100");
		Rigidbody body = Harness.avatar.GetComponent<Rigidbody>();
		Harness.Run("tap 400 300");
		GameObject rocket = GameObject.Find("RocketPool").GetComponentInChildren<Rocket>().gameObject;
		Vector3 aim = rocket.GetComponent<ConstantTranslation>().direction;
		Harness.Run("wait 1");
		Assert.True(Vector3.Dot(body.velocity, aim) < -50);
		Harness.Run("wait 49");
		Assert.True(GameData.instance.score >= 5);
		float y = Harness.avatar.transform.position.y;
		Assert.Contains(Harness.director.collectibleContainer.GetComponentsInChildren<Coin>(), c => c.transform.position.y > y);
		Assert.Contains(Harness.director.enemyContainer.GetComponentsInChildren<Hazard>(), h => h.transform.position.y > y);

		Harness.Run("key E");
		Harness.Run("wait 200");
		while (GameObject.Find("MenuMissionComplete") != null)
		{
			Harness.Run("press MenuMissionComplete OnButtonPressed OK");
		}
		Assert.NotNull(GameObject.Find("MenuDefeat"));
		int score = GameData.instance.score;
		Assert.Equal(score, GameData.instance.highScore);
		int coins = GameData.instance.coins;
		Host.SendFocus(false);

		Harness.Start(keepSave: true);
		Assert.Equal(score, GameData.instance.highScore);
		Assert.Equal(coins, GameData.instance.coins);
	}
}
