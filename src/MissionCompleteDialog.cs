using UnityEngine;

/// <summary>
/// Shows a completed mission's description; fills {0} with its target and {1} with its progress.
/// </summary>
public class MissionCompleteDialog : MonoBehaviour, ILocalizedDataSource
{
	public Localized descriptionLabel;

	private DailyMission mMission;

	public void SetupWithMission(DailyMission mission)
	{
		mMission = mission;
		descriptionLabel.key = mission.descriptionKey;
		descriptionLabel.dataSource = gameObject;
		descriptionLabel.SendMessage("UpdateText");
	}

	public string ProvideDataForLocalizedText(string key, string text)
	{
		return string.Format(text, mMission.target, mMission.progress);
	}
}
