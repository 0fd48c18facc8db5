using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Typed commands, one a line: wait N, tap X Y, key NAME, focus off|on, press OBJECT METHOD [ARG],
/// scroll OBJECT DX, status. Run gives the text to print.
/// </summary>
public static class Commands
{
	public static string Run(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float a = 0, b = 0;
		GameObject target = w.Length > 1 ? GameObject.Find(w[1]) : null;
		switch (w.Length > 0 ? w[0] : "")
		{
			case "wait" when w.Length == 2 && int.TryParse(w[1], out int frames) && frames >= 0:
				Host.Step(frames);
				return "";
			case "tap" when w.Length == 3 && Number(w[1], out a) && Number(w[2], out b):
				Host.Tap(a, b);
				break;
			case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key) && !int.TryParse(w[1], out _):
				Host.PressKey(key);
				break;
			case "focus" when w.Length == 2 && (w[1] == "on" || w[1] == "off"):
				Host.SendFocus(w[1] == "on");
				return "";
			case "press" when w.Length == 3 || w.Length == 4:
				if (target == null)
				{
					return "no active object: " + w[1];
				}
				target.SendMessage(w[2], w.Length == 4 ? w[3] : null);
				break;
			case "scroll" when w.Length == 3 && Number(w[2], out a):
				if (target == null)
				{
					return "no active object: " + w[1];
				}
				target.transform.localPosition += new Vector3(a, 0, 0);
				break;
			case "status" when w.Length == 1:
				return Status();
			default:
				return "unknown command: " + line.Trim();
		}
		Host.Step(1);
		return "";
	}

	static bool Number(string s, out float value)
	{
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	static string F(float v)
	{
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}

	public static string Status()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine("scene: " + SceneManager.GetActiveScene().name + "  time: " + F(Time.time));
		LevelDirector director = UnityEngine.Object.FindObjectOfType<LevelDirector>();
		GameData data = GameData.instance;
		if (director != null)
		{
			Vector3 p = director.avatar.transform.position;
			s.AppendLine("avatar: (" + F(p.x) + ", " + F(p.y) + ")" + (director.avatar.GetComponent<Avatar>().eaten ? " eaten" : ""));
		}
		if (data != null)
		{
			s.AppendLine("score: " + data.score + "  high score: " + data.highScore + "  coins: " + data.coins);
		}
		if (GameplayUI.instance != null)
		{
			List<string> menus = new List<string>();
			foreach (Transform child in GameplayUI.instance.transform)
			{
				if (child.gameObject.activeSelf && child.GetComponent<Menu>() != null)
				{
					menus.Add(child.name);
				}
			}
			s.AppendLine("menus: " + (menus.Count > 0 ? string.Join(", ", menus) : "none"));
		}
		if (director != null)
		{
			SortedDictionary<string, int> kinds = new SortedDictionary<string, int>();
			foreach (Transform enemy in director.enemyContainer.transform)
			{
				Hazard h = enemy.GetComponent<Hazard>();
				string kind = h == null ? "other" : h.isChaser ? "chaser" : h.isWallClimber ? "wall shooter" : h.isEnergyBall ? "energy balls" : h.isSpikeBall ? "spike ball" : "other";
				kinds[kind] = kinds.TryGetValue(kind, out int n) ? n + 1 : 1;
			}
			int coins = 0;
			foreach (Transform item in director.collectibleContainer.transform)
			{
				coins += item.gameObject.activeSelf && item.GetComponent<Coin>() != null ? 1 : 0;
			}
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, int> kind in kinds)
			{
				list.Add(kind.Key + " " + kind.Value);
			}
			s.AppendLine("enemies: " + (list.Count > 0 ? string.Join(", ", list) : "none") + "  coins present: " + coins);
		}
		if (data != null)
		{
			s.AppendLine("missions completed this run: " + data.missionsCompleteThisRun.Count);
			foreach (DailyMission mission in data.missionsCompleteThisRun)
			{
				string text = EMLocalizedText.Get(mission.descriptionKey);
				s.AppendLine("  " + mission.progressKey + ": " + (text.Contains("{") ? string.Format(text, mission.target, mission.progress) : text));
			}
		}
		s.AppendLine("texts:");
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
			{
				s.AppendLine("  [" + text.name + "] " + text.text.Replace("\n", " / "));
			}
		}
		return s.ToString().TrimEnd();
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Host.Start("Boot");
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			if (line == "quit")
			{
				break;
			}
			string output = Commands.Run(line);
			if (output.Length > 0)
			{
				Console.WriteLine(output);
			}
		}
		// What a phone does when the app is closed: focus is lost (the game saves), one more frame.
		Host.SendFocus(false);
		Host.Step(1);
		return 0;
	}
}
