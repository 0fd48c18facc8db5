using System;
using System.IO;
using UnityEngine;

// Starts the game on the real scenes (examples/Play) as a fresh process would.
public static class Harness
{
	public static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");

	static Harness()
	{
		Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", prefsFile);
		// A closed local port, so the tunables request fails at once unless a test serves its own.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:9");
	}

	// Clears the save unless keepSave; screen 1280x720 unless given; test mode off as in a new process; steps until "Scene"
	// runs and the tunables request has ended. testMode then turns it on as a served test flag does, so every daily counts.
	public static void Start(bool keepSave = false, int seed = 1, bool testMode = false, (int width, int height)? screen = null)
	{
		Host.Reset();
		if (screen != null)
		{
			Host.SetScreenSize(screen.Value.width, screen.Value.height);
		}
		if (!keepSave)
		{
			File.Delete(prefsFile);
		}
		DailyMission.testMode = false;
		UnityEngine.Random.InitState(seed);
		Scenes.Register();
		Host.Start("Boot");
		Host.Step(2);
		if (testMode)
		{
			DailyMission.testMode = true;
			DailyMissionRegistry.instance.Load();
		}
	}

	public static LevelDirector director
	{
		get { return GameObject.Find("Scene").GetComponent<LevelDirector>(); }
	}

	public static Avatar avatar
	{
		get { return GameObject.Find("Avatar").GetComponent<Avatar>(); }
	}

	// What the game prints while the action runs.
	public static string Output(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); } finally { Console.SetOut(old); }
		return output.ToString();
	}

	// What the game prints while the commands run as examples/Play runs them.
	public static string Output(params string[] commands)
	{
		return Output(() => Array.ForEach(commands, c => Commands.Run(c)));
	}

	// The daily mission with this progress key, or the achievement.
	public static DailyMission Mission(string key, bool achievement = false)
	{
		return Array.Find(DailyMissionRegistry.instance.missions, m => m.progressKey == key && m.IsAchievement() == achievement);
	}

	// A copy of the prefab at the position among the level's hazards.
	public static GameObject Put(GameObject prefab, Vector3 position)
	{
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(prefab);
		g.transform.parent = director.enemyContainer.transform;
		g.transform.position = position;
		return g;
	}

	// Five cheat jumps of 2000 up: past the top of the level, so the run loops.
	public static void ClimbPastTheTop()
	{
		for (int i = 0; i < 5; i++)
		{
			Commands.Run("key UpArrow");
		}
	}
}
