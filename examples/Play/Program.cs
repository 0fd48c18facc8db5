/*
 * Runs the game headlessly from a script of typed commands. Main registers the scenes, optionally
 * sets the screen size and starts the Boot scene. It then reads lines from a file or standard
 * input, echoes each one and hands it to Commands.Run. Run splits the words, acts on the host or
 * on live game objects, and advances one frame after most actions; wait and focus handle frames
 * themselves. Status turns the director, game data, menus, missions and on-screen images and texts
 * into a plain-text report, and skips several sections when the objects they read are absent.
 */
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
/// scroll OBJECT DX, login, status. Run gives the text to print.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Returns an empty string on success, or else an error or the report text. A guard that fails,
	/// such as a wrong word count or an unparsable number, falls through to default. So "wait x"
	/// reports an unknown command rather than an error of its own.
	/// </summary>
	public static string Run(string line)
	{
		// Null separators split on any whitespace, and RemoveEmptyEntries drops runs of spaces, so
		// "tap  10   20" still gives three words.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float a = 0, b = 0;
		GameObject target;
		// A blank line yields no words and switches on "", which matches no case and lands in
		// default.
		switch (w.Length > 0 ? w[0] : "")
		{
			// Waits return at once, without the extra frame the other actions get, so "wait 0"
			// advances nothing.
			case "wait" when w.Length == 2 && int.TryParse(w[1], out int frames) && frames >= 0:
				Host.Step(frames);
				return "";
			case "tap" when w.Length == 3 && Number(w[1], out a) && Number(w[2], out b):
				Host.Tap(a, b);
				break;
			// Enum.TryParse also accepts numeric strings such as "65" by value, so the extra check
			// keeps only key names. Case is ignored, so "space" and "Space" both work.
			case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key) && !int.TryParse(w[1], out _):
				Host.PressKey(key);
				break;
			case "focus" when w.Length == 2 && (w[1] == "on" || w[1] == "off"):
				Host.SendFocus(w[1] == "on");
				return "";
			case "press" when w.Length == 3 || w.Length == 4:
				// GameObject.Find only finds active objects, which is why the error says "active".
				target = GameObject.Find(w[1]);
				if (target == null)
				{
					return "no active object: " + w[1];
				}
				// A button's argument: true/false as a bool (a toggle), else the text.
				target.SendMessage(w[2], w.Length == 4 ? (bool.TryParse(w[3], out bool on) ? on : w[3]) : null);
				break;
			case "scroll" when w.Length == 3 && Number(w[2], out a):
				target = GameObject.Find(w[1]);
				if (target == null)
				{
					return "no active object: " + w[1];
				}
				// Shifts the object along its parent's x axis; "scroll CharacterContent -120"
				// moves that list content 120 units left.
				target.transform.localPosition += new Vector3(a, 0, 0);
				break;
			case "login" when w.Length == 1:
				// The player's Game Center sign-in (the game's own button is not in the scripts).
				EMGameCenterService.instance.Login();
				break;
			case "status" when w.Length == 1:
				return Status();
			default:
				return "unknown command: " + line.Trim();
		}
		// Every case that breaks out of the switch gets one frame, so a tap's push or a sent
		// message has taken effect before the next status.
		Host.Step(1);
		return "";
	}

	/// <summary>
	/// Invariant culture keeps "1.5" meaning one and a half whatever the machine's locale.
	/// </summary>
	static bool Number(string s, out float value)
	{
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	/// <summary>
	/// At most two decimals and no trailing zeros: 3.14159 prints as 3.14, and 2.0 as 2.
	/// </summary>
	static string F(float v)
	{
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Prints only x and y; z is left out.
	/// </summary>
	static string Pos(Vector3 p)
	{
		return "(" + F(p.x) + ", " + F(p.y) + ")";
	}

	/// <summary>
	/// The scene and time line, the images and the texts are always written. Sections that need the
	/// LevelDirector, GameData or GameplayUI are skipped when that object is missing.
	/// </summary>
	public static string Status()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine("scene: " + SceneManager.GetActiveScene().name + "  time: " + F(Time.time));
		LevelDirector director = UnityEngine.Object.FindObjectOfType<LevelDirector>();
		GameData data = GameData.instance;
		if (director != null)
		{
			// director.avatar is a GameObject, so the Avatar component is fetched from it.
			Avatar a = director.avatar.GetComponent<Avatar>();
			s.AppendLine("avatar: " + Pos(a.transform.position) + " wears " + a.avatarSprite.sprite.name + ", " + a.launcherSprite.sprite.name + (a.eaten ? " eaten" : ""));
			// Flight: launcher aim and kick, rockets in flight, camera; the enemies' clock.
			s.AppendLine("flight: launcher " + F(a.rocketLauncher.transform.eulerAngles.z) + " deg, kick " + F(Mathf.Abs(a.launcherSprite.transform.localPosition.x)) + ", rockets " + a.rocketPool.GetComponentsInChildren<Rocket>().Length + ", camera " + Pos(Camera.main.transform.position) + ", enemy time x" + EnemyTime.multiplier.ToString("0.####", CultureInfo.InvariantCulture));
			List<string> chasers = new List<string>();
			foreach (Chaser chaser in director.enemyContainer.GetComponentsInChildren<Chaser>())
			{
				Beam b = chaser.GetComponentInChildren<Beam>();
				chasers.Add(Pos(chaser.transform.position) + (chaser.warningLine.activeSelf ? " warning" : "") + (b != null ? " beam " + F(b.boxCollider.size.x) + " long, " + b.GetComponent<MeshFilter>().mesh.vertexCount + " vertices" : ""));
			}
			if (chasers.Count > 0)
			{
				s.AppendLine("chasers: " + string.Join("; ", chasers));
			}
		}
		if (data != null)
		{
			s.AppendLine("score: " + data.score + "  high score: " + data.highScore + "  coins: " + data.coins + " (" + data.coinsThisRun + " this run)");
			s.AppendLine("tunables: costs " + GameData.kCommonCost + " " + GameData.kUncommonCost + " " + GameData.kRareCost + " " + GameData.kRerollCost + "  video reward " + GameData.kVideoReward + "  difficulty cap " + F(GameData.kDifficultyCap) + " +" + GameData.kDifficultyIncrease.ToString(CultureInfo.InvariantCulture) + "  unlocked " + GameData.kKukuUnlocked + "  test mode " + DailyMission.testMode);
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
			// A sorted dictionary lists kinds alphabetically, so the line reads the same each
			// time, e.g. "chaser 2, spike ball 1".
			SortedDictionary<string, int> kinds = new SortedDictionary<string, int>();
			foreach (Transform enemy in director.enemyContainer.transform)
			{
				Hazard h = enemy.GetComponent<Hazard>();
				// Flags are tested in a fixed order, so an enemy with several flags counts under
				// the first. A child without Hazard counts as other.
				string kind = h == null ? "other" : h.isChaser ? "chaser" : h.isWallClimber ? "wall shooter" : h.isEnergyBall ? "energy balls" : h.isSpikeBall ? "spike ball" : "other";
				// The first sighting of a kind stores 1, and later ones add to it.
				kinds[kind] = kinds.TryGetValue(kind, out int n) ? n + 1 : 1;
			}
			int coins = 0;
			foreach (Transform item in director.collectibleContainer.transform)
			{
				// Only active children carrying a Coin count; inactive ones are left out.
				coins += item.gameObject.activeSelf && item.GetComponent<Coin>() != null ? 1 : 0;
			}
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, int> kind in kinds)
			{
				list.Add(kind.Key + " " + kind.Value);
			}
			s.AppendLine("enemies: " + (list.Count > 0 ? string.Join(", ", list) : "none") + "  coins present: " + coins);
			// Segments are the gaps between a bolt's points. Length is the straight span from the
			// first point to the last, not the sum along the bolt.
			int segments = 0;
			float length = 0;
			LineRenderer[] bolts = director.lightningContainer.GetComponentsInChildren<LineRenderer>();
			foreach (LineRenderer bolt in bolts)
			{
				segments += bolt.positionCount - 1;
				length += Vector3.Distance(bolt.GetPosition(0), bolt.GetPosition(bolt.positionCount - 1));
			}
			// Math.Max(1, ...) keeps the average finite when there are no bolts. Two bolts of 5
			// points, each 40 units end to end, give 8 segments over 80 units, 10 each.
			s.AppendLine("low performance: " + Game.instance.lowPerformance + "  lightning: " + bolts.Length + " bolts, " + segments + " segments over " + F(length) + " units (" + F(length / Math.Max(1, segments)) + " each)");
			// Wall shooters (both warning lines, beam), sandworms and their alert, loops, the background avatar.
			List<string> shooters = new List<string>();
			foreach (BeamCannon cannon in director.enemyContainer.GetComponentsInChildren<BeamCannon>())
			{
				// "warning" appears only when both of the shooter's lines are active.
				shooters.Add(Pos(cannon.transform.position) + (cannon.warningLines[0].activeSelf && cannon.warningLines[1].activeSelf ? " warning" : "") + (cannon.GetComponentInChildren<Beam>() != null ? " beam" : ""));
			}
			s.Append(shooters.Count > 0 ? "wall shooters: " + string.Join("; ", shooters) + "\n" : "");
			GameObject alert = director.snakeAlert.gameObject;
			// An inactive alert is off. An active one is on while its colour has any green, and
			// imminent when green is 0.
			s.Append("sandworms: alert " + (!alert.activeSelf ? "off" : alert.GetComponent<Image>().color.g > 0 ? "on" : "imminent") + ", charging:");
			foreach (Sandworm worm in director.wormContainer.GetComponentsInChildren<Sandworm>())
			{
				// Charging worms join the same line; AppendLine below ends it even when none
				// charge.
				s.Append(worm.Charging() ? " " + worm.name + " at " + Pos(worm.transform.position) : "");
			}
			s.AppendLine();
			if (data != null)
			{
				s.Append("loops: " + data.numLoopsThisRun + " (record " + data.maxLoops + ", height " + F(data.maxHeight) + ")" + (director.finishLine.activeSelf ? ", finish line at " + F(director.finishLine.transform.position.y) : "") + (Game.instance.looping ? ", looping" : ""));
			}
			// FindObjectsOfType also returns the player's avatar, but only AI-controlled ones are
			// printed, appended to the loops line.
			foreach (Avatar other in UnityEngine.Object.FindObjectsOfType<Avatar>())
			{
				s.Append(other.aiControlled ? "  background avatar: " + Pos(other.transform.position) + " launcher " + F(other.rocketLauncher.transform.eulerAngles.z) + " deg, " + other.backgroundRocketPool.GetComponentsInChildren<Rocket>().Length + " rockets" + (other.eaten ? " eaten" : "") : "");
			}
			s.AppendLine();
		}
		if (data != null)
		{
			s.AppendLine("missions completed this run: " + data.missionsCompleteThisRun.Count);
			foreach (DailyMission mission in data.missionsCompleteThisRun)
			{
				s.AppendLine("  " + mission.progressKey + " " + mission.progress + "/" + mission.target);
			}
			// Active missions (* achievement, ! complete), as a missions screen would list them.
			s.Append("active missions:");
			foreach (DailyMission m in DailyMissionRegistry.instance.missions)
			{
				s.Append(m.isActive ? " " + m.progressKey + (m.IsAchievement() ? "*" : "") + " " + m.progress + "/" + m.target + (m.isComplete ? "!" : "") : "");
			}
			// Ends the active missions line, adding a note when a new daily set has been picked.
			s.AppendLine(data.newDailies ? "  (new dailies)" : "");
		}
		// Customize lists: > snapped cell, (grey) locked, (highlight) the chosen one; then other images.
		HashSet<Transform> cells = new HashSet<Transform>();
		// Only lists in an active hierarchy are shown. Their cells are collected so the images
		// line below does not repeat them.
		foreach (ScrollRectSnapper list in UnityEngine.Object.FindObjectsOfType<ScrollRectSnapper>())
		{
			if (list.gameObject.activeInHierarchy)
			{
				List<string> names = new List<string>();
				foreach (Transform cell in list.content)
				{
					cells.Add(cell);
					Image image = cell.GetComponent<Image>();
					// The highlight is found as a sibling of the list under its parent, and is
					// matched to a cell by exact position.
					names.Add((cell.gameObject == list.snappedObject ? ">" : "") + image.sprite.name + (image.color.a < 1 ? " (grey)" : "") + (list.transform.parent.Find("Highlight").position == cell.position ? " (highlight)" : ""));
				}
				s.AppendLine("list " + list.content.name + ": " + string.Join(", ", names));
			}
		}
		List<string> images = new List<string>();
		foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
		{
			if (image.gameObject.activeInHierarchy && image.sprite != null && !cells.Contains(image.transform))
			{
				images.Add("[" + image.name + "] " + image.sprite.name);
			}
		}
		s.AppendLine("images: " + string.Join(", ", images));
		s.AppendLine("texts:");
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text))
			{
				// A text scrolling in a mask (the credits): where it is.
				RectMask2D mask = text.transform.parent?.GetComponent<RectMask2D>();
				s.AppendLine("  [" + text.name + "] " + text.text.Replace("\n", " / ") + (mask != null ? "  (y " + F(text.transform.localPosition.y) + " in a mask " + F(mask.rectTransform.sizeDelta.y) + " high)" : ""));
			}
		}
		// TrimEnd drops the final line break so the printed report ends without a blank line.
		return s.ToString().TrimEnd();
	}
}

public static class Program
{
	/// <summary>
	/// Returns 0 whether the script ends, hits quit or runs out of lines.
	/// </summary>
	public static int Main(string[] args)
	{
		// Scenes must be registered before Host.Start loads Boot by name.
		Scenes.Register();
		// SCREEN_SIZE is width x height: "1280x720" splits into 1280 and 720. Any other shape,
		// including unset, keeps the host's size.
		string[] size = (Environment.GetEnvironmentVariable("SCREEN_SIZE") ?? "").Split('x');
		if (size.Length == 2)
		{
			Host.SetScreenSize(int.Parse(size[0]), int.Parse(size[1]));
		}
		Host.Start("Boot");
		// The script path comes from the first argument, else standard input.
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are skipped without an echo.
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			// Echoing each command before its output shows in the transcript which output belongs
			// to which command.
			Console.WriteLine("> " + line);
			// quit stops reading, but the focus-off frame below still runs.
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
