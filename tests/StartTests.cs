using UnityEngine;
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
}
