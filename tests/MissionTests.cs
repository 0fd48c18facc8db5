using System;
using System.Linq;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
	static DailyMission[] All => DailyMissionRegistry.instance.missions;

	static DailyMission M(string key, bool achievement = false)
	{
		return Array.Find(All, m => m.progressKey == key && m.IsAchievement() == achievement);
	}

	static void OnlyDailies(params string[] keys)
	{
		foreach (DailyMission m in All.Where(m => !m.IsAchievement()))
		{
			m.isActive = keys.Contains(m.progressKey);
		}
	}

	static void Loop()
	{
		for (int i = 0; i < 5; i++)
		{
			Harness.Run("key UpArrow");
		}
		Harness.Run("wait 150");
	}

	static string Description => GameObject.Find("Description").GetComponent<Text>().text;

	[Fact]
	public void ActiveMissionsCountAndCompleteOnce()
	{
		Harness.Start();
		OnlyDailies("ShootUp", "ShootUpSingle", "Survive");
		M("Survive").progress = 50;
		for (int i = 0; i < 6; i++)
		{
			Harness.Run("tap 640 710");
			Harness.Run("wait 5");
		}
		Assert.Equal((0, 6, 5), (M("ShootRockets").progress, M("ShootUp").progress, M("ShootUpSingle").progress));
		Assert.Single(GameData.instance.missionsCompleteThisRun, M("ShootUpSingle"));
		Assert.True(M("ShootUpSingle").isComplete);
		Assert.Equal((int)GameData.instance.playtimeThisRun, M("Survive").progress);
		Assert.Equal(GameData.instance.score, M("EarnPoints", true).progress);
		Assert.Equal(0, M("EarnPoints").progress);
	}

	[Fact]
	public void CompletedMissionsShowDialogsBeforeDefeat()
	{
		Harness.Start();
		OnlyDailies("ShootUp", "ShootRockets");
		M("ShootUp").progress = 19;
		M("ShootRockets").progress = 160;
		Harness.Run("tap 640 710");
		Harness.Run("key E");
		Harness.Run("wait 200");
		Assert.Equal("Shoot 150 rockets (161/150)", Description);
		Assert.Null(GameObject.Find("MenuDefeat"));
		Harness.Run("press MenuMissionComplete OnButtonPressed OK");
		Assert.Equal("Shoot upwards 20 times (20/20)", Description);
		Harness.Run("press MenuMissionComplete OnButtonPressed OK");
		Assert.Null(GameObject.Find("MenuMissionComplete"));
		Assert.NotNull(GameObject.Find("MenuDefeat"));
	}

	[Fact]
	public void AchievementsReachGameCenterAndLoginReportsOnce()
	{
		EMGameCenterService gc = EMGameCenterService.instance;
		gc.unlockedAchievements.Clear();
		Harness.Start();
		Loop();
		Assert.Equal(new[] { "achievement.space_edge" }, gc.unlockedAchievements);
		GameData.instance.highScore = 321;
		int n = gc.reportedScores.Count;
		Harness.Run("login");
		Harness.Run("login");
		Assert.Equal(n + 1, gc.reportedScores.Count);
		Assert.Equal(("YOUR_LEADERBOARD_ID", 321L), gc.reportedScores[n]);
		Assert.True(GameData.instance.gameCenterLoginOnStart);
		Host.SendFocus(false);

		gc.unlockedAchievements.Clear();
		Harness.Start(keepSave: true);
		Assert.Equal(new[] { "achievement.space_edge" }, gc.unlockedAchievements);
		Assert.Equal(n + 1, gc.reportedScores.Count);
	}

	[Fact]
	public void DailiesChangeOnlyWithTheDay()
	{
		Harness.Start();
		DailyMission[] dailies = All.Where(m => !m.IsAchievement()).ToArray();
		Assert.True(GameData.instance.newDailies);
		Assert.Equal(3, dailies.Count(m => m.isActive));
		DailyMission kept = dailies.First(m => m.isActive);
		kept.progress = 1;
		M("CollectCoins", true).progress = 7;
		GameData.instance.newDailies = false;
		Host.SendFocus(true);
		Assert.Equal((false, 1), (GameData.instance.newDailies, kept.progress));

		PlayerPrefs.SetString("dailyMissionsDate", "2000-01-01");
		Host.SendFocus(true);
		Assert.Equal((true, 0, 7), (GameData.instance.newDailies, kept.progress, M("CollectCoins", true).progress));
		Assert.Equal(3, dailies.Count(m => m.isActive));
		Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("dailyMissionsDate"));
	}

	[Fact]
	public void FocusLostPausesSavesAndRemindsOnlyWhenEnabled()
	{
		Harness.Start();
		Harness.Run("wait 30");
		GameData.instance.coins = 999;
		M("CollectCoins", true).progress = 12;
		Harness.Run("focus off");
		Assert.NotNull(GameObject.Find("MenuPause"));
		int score = GameData.instance.score;
		Harness.Run("wait 60");
		Assert.Equal(score, GameData.instance.score);
		Assert.Equal((999, 12), (PlayerPrefs.GetInt("coins"), PlayerPrefs.GetInt("missionProgress" + Array.IndexOf(All, M("CollectCoins", true)))));
		Assert.Single(NotificationServices.scheduledLocalNotifications);
		Harness.Run("focus off");
		GameplayUI.instance.OpenPreviousMenu();
		Assert.Null(GameObject.Find("MenuPause"));

		Harness.Run("focus on");
		Assert.Empty(NotificationServices.scheduledLocalNotifications);
		GameData.instance.notificationsEnabled = false;
		Harness.Run("focus off");
		Assert.Empty(NotificationServices.scheduledLocalNotifications);
	}

	[Fact]
	public void ProgressComesBackAndSingleMissionsRestartEachRun()
	{
		Harness.Start();
		OnlyDailies("ShootUp", "ShootUpSingle", "LooperSingle");
		Harness.Run("tap 640 710");
		Harness.Run("tap 640 710");
		Loop();
		Assert.Equal((2, 2, true), (M("ShootUp").progress, M("ShootUpSingle").progress, M("LooperSingle").isComplete));
		Harness.Run("press Avatar RestartLevel");
		Harness.Run("wait 2");
		Assert.Equal((2, 0, 0), (M("ShootUp").progress, M("ShootUpSingle").progress, M("LooperSingle", true).progress));
		Harness.Run("tap 640 710");
		GameData.instance.coins = 777;
		GameData.instance.chosenLauncher = 1;
		GameData.instance.UnlockLauncher(1);
		Host.SendFocus(false);

		Harness.Start(keepSave: true);
		Assert.Equal((3, 0, true, true), (M("ShootUp").progress, M("ShootUpSingle").progress, M("ShootUpSingle").isActive, M("LooperSingle").isComplete));
		Assert.True(M("SpaceEdgeOne", true).isComplete);
		Assert.Equal((777, 1, true), (GameData.instance.coins, GameData.instance.chosenLauncher, GameData.instance.IsLauncherUnlocked(1)));
		GameData.instance.musicEnabled = false;
		GameData.instance.gameCenterLoginOnStart = true;
		GameData.instance.Save();
		GameData.instance.ClearSaveGame();
		Assert.Equal((200, false), (GameData.instance.coins, GameData.instance.IsLauncherUnlocked(1)));
		Assert.Equal((false, true), (GameData.instance.musicEnabled, GameData.instance.gameCenterLoginOnStart));
	}

	[Fact]
	public void TestModeFromTunablesActivatesEveryDaily()
	{
		using (TunablesServer.Serve("200 2000 15000 1000 100 1.75 0.00225 0 1"))
		{
			TunablesServer.StartGame();
		}
		Assert.True(DailyMission.testMode);
		Assert.All(All, m => Assert.True(m.isActive));
	}
}
