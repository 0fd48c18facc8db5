using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton holding every daily mission and achievement. Progress of active missions
/// is counted by key; a few daily missions are active at a time and a new set is picked each day.
/// Keys ending in "Single" count within one run and are never saved.
/// </summary>
public class DailyMissionRegistry : MonoBehaviour
{
	private const int kActiveDailies = 3;

	public static DailyMissionRegistry instance { get; private set; }

	public DailyMission[] missions { get; private set; }

	void Awake()
	{
		instance = this;

		List<DailyMission> list = new List<DailyMission>();
		foreach(string line in Resources.Load<TextAsset>("Missions").text.Split('\n'))
		{
			string[] fields = line.Trim().Split('|');
			if(fields.Length == 4 && !line.StartsWith("#"))
			{
				DailyMission mission = new DailyMission();
				mission.progressKey = fields[0];
				mission.target = int.Parse(fields[1]);
				mission.descriptionKey = fields[2];
				mission.achievementId = fields[3];
				list.Add(mission);
			}
		}
		missions = list.ToArray();

		Load();
	}

	public void RegisterProgress(string key, int amount)
	{
		UpdateProgress(key, amount, true);
	}

	public void SetProgress(string key, int value)
	{
		UpdateProgress(key, value, false);
	}

	private void UpdateProgress(string key, int value, bool add)
	{
		foreach(DailyMission mission in missions)
		{
			if(mission.progressKey != key || !mission.isActive || mission.isComplete)
			{
				continue;
			}

			mission.progress = add ? mission.progress + value : value;
			if(mission.progress >= mission.target)
			{
				mission.isComplete = true;
				GameData.instance.missionsCompleteThisRun.Add(mission);
				if(mission.IsAchievement())
				{
					EMGameCenterService.instance.UnlockAchievement(mission.achievementId);
				}
			}
		}
	}

	/// <summary>
	/// Called when a new run starts (not on a loop reload), so "Single" keys count from 0.
	/// </summary>
	public void ResetSingleProgress()
	{
		foreach(DailyMission mission in missions)
		{
			if(mission.progressKey.EndsWith("Single"))
			{
				mission.progress = 0;
			}
		}
	}

	public void Save()
	{
		for(int i = 0; i < missions.Length; i++)
		{
			if(!missions[i].progressKey.EndsWith("Single"))
			{
				PlayerPrefs.SetInt("missionProgress" + i, missions[i].progress);
			}
			PlayerPrefs.SetInt("missionComplete" + i, missions[i].isComplete ? 1 : 0);
			// Test mode's every-daily-active set is not the player's, so it is not saved.
			if(!DailyMission.testMode)
			{
				PlayerPrefs.SetInt("missionActive" + i, missions[i].isActive ? 1 : 0);
			}
		}
		PlayerPrefs.Save();
	}

	public void Load()
	{
		for(int i = 0; i < missions.Length; i++)
		{
			missions[i].progress = PlayerPrefs.GetInt("missionProgress" + i, 0);
			missions[i].isComplete = PlayerPrefs.GetInt("missionComplete" + i, 0) == 1;
			missions[i].isActive = missions[i].IsAchievement() || DailyMission.testMode || PlayerPrefs.GetInt("missionActive" + i, 0) == 1;
		}
	}

	/// <summary>
	/// On the first check of a new day (or ever), picks a fresh random set of daily missions.
	/// </summary>
	public void CheckDaysAbsent()
	{
		string today = System.DateTime.Now.Date.ToString("yyyy-MM-dd");
		if(PlayerPrefs.GetString("dailyMissionsDate", "") == today)
		{
			return;
		}
		PlayerPrefs.SetString("dailyMissionsDate", today);

		List<DailyMission> dailies = new List<DailyMission>();
		foreach(DailyMission mission in missions)
		{
			if(!mission.IsAchievement())
			{
				mission.isActive = DailyMission.testMode;
				mission.isComplete = false;
				mission.progress = 0;
				dailies.Add(mission);
			}
		}
		for(int i = 0; i < kActiveDailies; i++)
		{
			int index = Random.Range(0, dailies.Count);
			dailies[index].isActive = true;
			dailies.RemoveAt(index);
		}

		GameData.instance.newDailies = true;
		Save();
	}
}
