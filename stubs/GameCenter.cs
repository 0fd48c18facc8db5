// Stand-in for the EasyMobile Game Center service (EMGameCenterService): signs in the local player, holds and prints what it is sent.
using System;
using System.Collections.Generic;

public class EMGameCenterService
{
	static EMGameCenterService mInstance;

	public static EMGameCenterService instance => mInstance ?? (mInstance = new EMGameCenterService());

	public event Action loginSucceeded;
	public List<(string id, long score)> reportedScores { get; } = new List<(string id, long score)>();
	public HashSet<string> unlockedAchievements { get; } = new HashSet<string>();

	public void Login()
	{
		Console.Out.WriteLine("GameCenter: signed in");
		// A handler of a destroyed object (one left from before Host.Reset) is dropped, not called.
		foreach (Action handler in loginSucceeded?.GetInvocationList() ?? new Delegate[0])
		{
			if (handler.Target is UnityEngine.Object owner && owner == null)
			{
				loginSucceeded -= handler;
			}
			else
			{
				handler();
			}
		}
	}

	public void ReportScore(long score, string leaderboardId)
	{
		reportedScores.Add((leaderboardId, score));
		Console.Out.WriteLine("GameCenter: score " + score + " to " + leaderboardId);
	}

	public void UnlockAchievement(string id)
	{
		unlockedAchievements.Add(id);
		Console.Out.WriteLine("GameCenter: achievement " + id);
	}

	public bool IsAchievementUnlocked(string id) => unlockedAchievements.Contains(id);
}
