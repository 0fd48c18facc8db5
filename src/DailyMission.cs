/// <summary>
/// One daily mission or achievement (one with an achievement id, always active) from
/// Resources/Missions.txt; DailyMissionRegistry counts, completes and saves it.
/// </summary>
public class DailyMission
{
	/// <summary>
	/// Makes every daily mission active on DailyMissionRegistry.Load.
	/// </summary>
	public static bool testMode;

	public string progressKey;
	public int target;
	public string descriptionKey;
	public string achievementId;
	public int progress;
	public bool isComplete;
	public bool isActive;

	public bool IsAchievement()
	{
		return achievementId.Length > 0;
	}
}
