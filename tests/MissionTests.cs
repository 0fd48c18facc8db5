/*
 * Checks mission counting, completion dialogs, saving and daily rotation by playing through
 * Commands and reading DailyMissionRegistry. OnlyDailies activates just the named dailies and
 * leaves achievements as loaded. Some tests end with focus loss or restart with keepSave to check
 * what PlayerPrefs carry into the next start.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
	static DailyMission[] All => DailyMissionRegistry.instance.missions;

	/// <summary>
	/// Achievements are skipped, so their isActive stays as loaded.
	/// </summary>
	static void OnlyDailies(params string[] keys)
	{
		foreach (DailyMission m in All.Where(m => !m.IsAchievement()))
		{
			m.isActive = keys.Contains(m.progressKey);
		}
	}

	static string Description => GameObject.Find("Description").GetComponent<Text>().text;

	[Fact]
	public void ActiveMissionsCountAndCompleteOnce()
	{
		Harness.Start();
		OnlyDailies("ShootUp", "ShootUpSingle", "Survive");
		Harness.Mission("Survive").progress = 50;
		for (int i = 0; i < 6; i++)
		{
			// Six taps near the bottom centre of the 1280x720 screen, five frames apart, each
			// firing a shot.
			Commands.Run("tap 640 710");
			Commands.Run("wait 5");
		}
		// Inactive ShootRockets stays 0; ShootUp counts all 6 shots, while ShootUpSingle stops at
		// 5 and completes exactly once.
		Assert.Equal((0, 6, 5), (Harness.Mission("ShootRockets").progress, Harness.Mission("ShootUp").progress, Harness.Mission("ShootUpSingle").progress));
		Assert.Single(GameData.instance.missionsCompleteThisRun, Harness.Mission("ShootUpSingle"));
		Assert.True(Harness.Mission("ShootUpSingle").isComplete);
		// Survive ends up equal to this run's playtime, not 50 plus it.
		Assert.Equal((int)GameData.instance.playtimeThisRun, Harness.Mission("Survive").progress);
		// The EarnPoints achievement tracks the score, while the inactive daily stays 0.
		Assert.Equal(GameData.instance.score, Harness.Mission("EarnPoints", true).progress);
		Assert.Equal(0, Harness.Mission("EarnPoints").progress);
	}

	[Fact]
	public void CompletedMissionsShowDialogsBeforeDefeat()
	{
		Harness.Start();
		OnlyDailies("ShootUp", "ShootRockets");
		Harness.Mission("ShootUp").progress = 19;
		// ShootUp is one shot from 20, and ShootRockets is already past 150; both complete on the
		// same tap.
		Harness.Mission("ShootRockets").progress = 160;
		Commands.Run("tap 640 710");
		// key E ends the run; the dialogs come one at a time, rockets first, and MenuDefeat
		// appears only after the last is dismissed.
		Commands.Run("key E");
		Commands.Run("wait 200");
		Assert.Equal("Shoot 150 rockets (161/150)", Description);
		Assert.Null(GameObject.Find("MenuDefeat"));
		Commands.Run("press MenuMissionComplete OnButtonPressed OK");
		Assert.Equal("Shoot upwards 20 times (20/20)", Description);
		Commands.Run("press MenuMissionComplete OnButtonPressed OK");
		Assert.Null(GameObject.Find("MenuMissionComplete"));
		Assert.NotNull(GameObject.Find("MenuDefeat"));
	}

	[Fact]
	public void AchievementsReachGameCenterAndLoginReportsOnce()
	{
		EMGameCenterService gc = EMGameCenterService.instance;
		// Cleared first so only the unlocks from this test are seen.
		gc.unlockedAchievements.Clear();
		Harness.Start();
		Harness.ClimbPastTheTop();
		Commands.Run("wait 150");
		Assert.Equal(new[] { "achievement.space_edge" }, gc.unlockedAchievements);
		GameData.instance.highScore = 321;
		int n = gc.reportedScores.Count;
		Commands.Run("login");
		// Two logins report the high score only once.
		Commands.Run("login");
		Assert.Equal(n + 1, gc.reportedScores.Count);
		Assert.Equal(("YOUR_LEADERBOARD_ID", 321L), gc.reportedScores[n]);
		Assert.True(GameData.instance.gameCenterLoginOnStart);
		// Focus loss saves the game before the restart.
		Host.SendFocus(false);

		gc.unlockedAchievements.Clear();
		Harness.Start(keepSave: true);
		// The next start reports the unlocked achievement again, but no new score.
		Assert.Equal(new[] { "achievement.space_edge" }, gc.unlockedAchievements);
		Assert.Equal(n + 1, gc.reportedScores.Count);
	}

	[Fact]
	public void DailiesChangeOnlyWithTheDay()
	{
		Harness.Start();
		DailyMission[] dailies = All.Where(m => !m.IsAchievement()).ToArray();
		// A new save starts with new dailies, three of them active.
		Assert.True(GameData.instance.newDailies);
		Assert.Equal(3, dailies.Count(m => m.isActive));
		DailyMission kept = dailies.First(m => m.isActive);
		kept.progress = 1;
		Harness.Mission("CollectCoins", true).progress = 7;
		GameData.instance.newDailies = false;
		// Focus back on the same day keeps the dailies and their progress.
		Host.SendFocus(true);
		Assert.Equal((false, 1), (GameData.instance.newDailies, kept.progress));

		// A stale stored date makes focus roll the dailies: daily progress resets, achievement
		// progress stays, three are active again and the date becomes today.
		PlayerPrefs.SetString("dailyMissionsDate", "2000-01-01");
		Host.SendFocus(true);
		Assert.Equal((true, 0, 7), (GameData.instance.newDailies, kept.progress, Harness.Mission("CollectCoins", true).progress));
		Assert.Equal(3, dailies.Count(m => m.isActive));
		Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("dailyMissionsDate"));
	}

	[Fact]
	public void FocusLostPausesSavesAndRemindsOnlyWhenEnabled()
	{
		Harness.Start();
		Commands.Run("wait 30");
		GameData.instance.coins = 999;
		Harness.Mission("CollectCoins", true).progress = 12;
		// Focus off opens the pause menu, stops scoring, writes coins and mission progress to
		// PlayerPrefs (missionProgress plus the mission's index) and schedules one notification.
		Commands.Run("focus off");
		Assert.NotNull(GameObject.Find("MenuPause"));
		int score = GameData.instance.score;
		Commands.Run("wait 60");
		Assert.Equal(score, GameData.instance.score);
		Assert.Equal((999, 12), (PlayerPrefs.GetInt("coins"), PlayerPrefs.GetInt("missionProgress" + Array.IndexOf(All, Harness.Mission("CollectCoins", true)))));
		Assert.Single(NotificationServices.scheduledLocalNotifications);
		// A second focus off while paused leaves a single pause menu, cleared by one
		// OpenPreviousMenu.
		Commands.Run("focus off");
		GameplayUI.instance.OpenPreviousMenu();
		Assert.Null(GameObject.Find("MenuPause"));

		Commands.Run("focus on");
		// Focus on clears the notifications; once notifications are disabled, focus off schedules
		// none.
		Assert.Empty(NotificationServices.scheduledLocalNotifications);
		GameData.instance.notificationsEnabled = false;
		Commands.Run("focus off");
		Assert.Empty(NotificationServices.scheduledLocalNotifications);
	}

	[Fact]
	public void ProgressComesBackAndSingleMissionsRestartEachRun()
	{
		Harness.Start();
		OnlyDailies("ShootUp", "ShootUpSingle", "LooperSingle");
		Commands.Run("tap 640 710");
		Commands.Run("tap 640 710");
		Harness.ClimbPastTheTop();
		Commands.Run("wait 150");
		Assert.Equal((2, 2, true), (Harness.Mission("ShootUp").progress, Harness.Mission("ShootUpSingle").progress, Harness.Mission("LooperSingle").isComplete));
		// Restart keeps ShootUp and resets the counts that are limited to a single run.
		Commands.Run("press Avatar RestartLevel");
		Commands.Run("wait 2");
		Assert.Equal((2, 0, 0), (Harness.Mission("ShootUp").progress, Harness.Mission("ShootUpSingle").progress, Harness.Mission("LooperSingle", true).progress));
		Commands.Run("tap 640 710");
		GameData.instance.coins = 777;
		GameData.instance.chosenLauncher = 1;
		GameData.instance.UnlockLauncher(1);
		Host.SendFocus(false);

		// The start with the save shows ShootUp at 3, ShootUpSingle reset yet still active, and
		// completions kept.
		Harness.Start(keepSave: true);
		Assert.Equal((3, 0, true, true), (Harness.Mission("ShootUp").progress, Harness.Mission("ShootUpSingle").progress, Harness.Mission("ShootUpSingle").isActive, Harness.Mission("LooperSingle").isComplete));
		Assert.True(Harness.Mission("SpaceEdgeOne", true).isComplete);
		Assert.Equal((777, 1, true), (GameData.instance.coins, GameData.instance.chosenLauncher, GameData.instance.IsLauncherUnlocked(1)));
		GameData.instance.musicEnabled = false;
		GameData.instance.gameCenterLoginOnStart = true;
		GameData.instance.Save();
		// ClearSaveGame resets coins to 200 and the unlocks, but keeps settings such as music and
		// login on start.
		GameData.instance.ClearSaveGame();
		Assert.Equal((200, false), (GameData.instance.coins, GameData.instance.IsLauncherUnlocked(1)));
		Assert.Equal((false, true), (GameData.instance.musicEnabled, GameData.instance.gameCenterLoginOnStart));
	}
}
