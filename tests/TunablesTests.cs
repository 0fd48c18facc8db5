/*
 * Checks how start-up applies a tunables line fetched over HTTP, and also checks screen-size bolt
 * detail and analytics text. TunablesServer answers every request with one fixed line and points
 * WWW_REDIRECT at it until disposed. StartGame returns what Harness.Start printed, so a test can
 * look for the fallback log.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// A tunables server on a free 127.0.0.1 port; WWW_REDIRECT points at it until disposed.
internal static class TunablesServer
{
	internal static IDisposable Serve(string line)
	{
		// Port 0 lets the system pick a free port, and the probe is stopped so HttpListener can
		// bind the same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add(url);
		http.Start();
		byte[] body = Encoding.UTF8.GetBytes(line + "\n");
		// Once http.Close runs, GetContext throws and the empty catch ends this loop.
		Task.Run(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerResponse r = http.GetContext().Response;
					r.OutputStream.Write(body, 0, body.Length);
					r.Close();
				}
			}
			catch (Exception) { }
		});
		// Harness's static constructor runs here, before WWW_REDIRECT is changed.
		RuntimeHelpers.RunClassConstructor(typeof(Harness).TypeHandle);
		string old = Environment.GetEnvironmentVariable("WWW_REDIRECT");
		Environment.SetEnvironmentVariable("WWW_REDIRECT", url);
		// Restoring a null old value removes the variable, so later starts find no server.
		return new Stop(() => { Environment.SetEnvironmentVariable("WWW_REDIRECT", old); http.Close(); });
	}

	// Harness.Start, by whose end Game's tunables request has ended; returns what was printed.
	internal static string StartGame()
	{
		return Harness.Output(() => Harness.Start());
	}

	class Stop : IDisposable
	{
		readonly Action mAction;
		public Stop(Action action) { mAction = action; }
		public void Dispose() { mAction(); }
	}
}

public class TunablesTests
{
	const string kLog = "Couldn't connect to server; using default values";

	[Fact]
	public void ServedLineSetsClampsAndTestMode()
	{
		// On a device whose locale writes decimals with a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under de-DE a comma is the decimal mark, and the asserts below check that "2.0" and
		// "0.003" still read as 2 and 0.003.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		using (TunablesServer.Serve("300 3000 20000 1500 150 2.0 0.003 1 1"))
		{
			Assert.DoesNotContain(kLog, TunablesServer.StartGame());
		}
		CultureInfo.CurrentCulture = culture;
		Assert.Equal((300, 3000, 20000, 1500, 150), (GameData.kCommonCost, GameData.kUncommonCost, GameData.kRareCost, GameData.kRerollCost, GameData.kVideoReward));
		Assert.Equal((2f, 0.003f, true), (GameData.kDifficultyCap, GameData.kDifficultyIncrease, GameData.kKukuUnlocked));
		// The ninth field 1 turns on test mode, and coins read 50200 instead of the 200 given by
		// the line without it.
		Assert.Equal((50200, true), (GameData.instance.coins, DailyMission.testMode));
		Assert.All(DailyMissionRegistry.instance.missions, m => Assert.True(m.isActive));

		using (TunablesServer.Serve("1 1 1 1 99999 1 0.00001 0"))
		{
			TunablesServer.StartGame();
		}
		// Out-of-range fields are clamped rather than rejected. Costs of 1 become 50, 500, 5000
		// and 100, a reward of 99999 becomes 2000, a cap of 1 becomes 1.25 and an increase of
		// 0.00001 becomes 0.0005625.
		Assert.Equal((50, 500, 5000, 100, 2000), (GameData.kCommonCost, GameData.kUncommonCost, GameData.kRareCost, GameData.kRerollCost, GameData.kVideoReward));
		Assert.Equal((1.25f, 0.0005625f, false), (GameData.kDifficultyCap, GameData.kDifficultyIncrease, GameData.kKukuUnlocked));
		Assert.Equal((200, false), (GameData.instance.coins, DailyMission.testMode));
	}

	[Fact]
	public void BadLineOrNoServerGivesDefaults()
	{
		void Defaults(string output)
		{
			Assert.Contains(kLog, output);
			Assert.Equal((200, 2000, 15000, 1000, 100), (GameData.kCommonCost, GameData.kUncommonCost, GameData.kRareCost, GameData.kRerollCost, GameData.kVideoReward));
			Assert.Equal((1.75f, 0.00225f, false), (GameData.kDifficultyCap, GameData.kDifficultyIncrease, GameData.kKukuUnlocked));
			Assert.Equal((200, false), (GameData.instance.coins, DailyMission.testMode));
		}
		// One unparsable field, "x", makes every value fall back to the defaults, not just that
		// field.
		using (TunablesServer.Serve("300 3000 x 1500 150 2.0 0.003 1 1"))
		{
			Defaults(TunablesServer.StartGame());
		}
		// The server is gone here, so this covers the failed-connection path.
		Defaults(TunablesServer.StartGame());
	}

	[Fact]
	public void SmallScreenIsLowPerformanceWithCoarserRarerBolts()
	{
		foreach ((int w, int h, bool low) in new[] { (1024, 768, true), (1280, 720, false) })
		{
			Harness.Start(screen: (w, h));
			Assert.Equal(low, Game.instance.lowPerformance);
			Lightning lightning = new GameObject("L").AddComponent<Lightning>();
			Host.Step(1);
			lightning.GenerateLightning(Vector3.zero, new Vector3(200, 0, 0), 1, 2);
			LineRenderer bolt = GameObject.Find("LightningContainer").GetComponentInChildren<LineRenderer>();
			// A low-performance screen gives the bolt 11 points, and any other screen gives it 21.
			Assert.Equal(low ? 11 : 21, bolt.positionCount);
			int changes = 0;
			// This counts the frames before Time.time reaches 1 in which the bolt's second point
			// moved.
			for (Vector3 p = bolt.GetPosition(1); Time.time < 1; Host.Step(1))
			{
				changes += bolt.GetPosition(1) != p ? 1 : 0;
				p = bolt.GetPosition(1);
			}
			Assert.InRange(changes, low ? 3 : 14, low ? 5 : 20);
		}
	}

	[Fact]
	public void AnalyticEventTakesNameValuePairs()
	{
		Harness.Start();
		string output = Harness.Output(() =>
		{
			Game.instance.SendAnalyticEventWithParameters("Picked", "level", 3, "mode", "hard");
			Game.instance.SendAnalyticEventWithParameters("Plain");
		});
		// Arguments pair up as name then value, and a call with no arguments prints empty braces.
		Assert.Equal("Analytics: Picked {level=3, mode=hard}\nAnalytics: Plain {}\n", output);
	}
}
