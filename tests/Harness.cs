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

	// Clears the save unless keepSave; statics start as in a new process; steps until "Scene" runs.
	public static void Start(bool keepSave = false, int seed = 1)
	{
		Host.Reset();
		if (!keepSave)
		{
			File.Delete(prefsFile);
		}
		EnemyTime.multiplier = 1;
		Wall.side = -1;
		DailyMission.testMode = false;
		UnityEngine.Random.InitState(seed);
		Scenes.Register();
		Host.Start("Boot");
		Host.Step(2);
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

	// Runs a command as examples/Play does and returns its output.
	public static string Run(string line)
	{
		return Commands.Run(line);
	}
}
