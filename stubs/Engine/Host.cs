// Stand-in only, not Unity's: the host's handle on the engine stand-in (scenes, stepping frames, input, focus, screen size, reset).
using System;

namespace UnityEngine
{
	public static class Host
	{
		public static void RegisterScene(string name, Action build) { PlayerLoop.sScenes[name] = build; }

		// Loads the first scene at once, then sends OnApplicationFocus(true) once, as Unity's player does.
		public static void Start(string firstScene)
		{
			if (!PlayerLoop.sScenes.ContainsKey(firstScene)) throw new ArgumentException("Scene not registered: " + firstScene);
			PlayerLoop.LoadNow(firstScene);
			PlayerLoop.SendFocus(true);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				PlayerLoop.Frame();
			}
		}

		// For the next frame: GetMouseButtonDown(0) is true and mousePosition is (x, y, 0).
		public static void Tap(float x, float y) { Input.Tap(x, y); }
		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void SendFocus(bool focus) { PlayerLoop.SendFocus(focus); }

		public static void SetScreenSize(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		// Drops every object without messages and forgets scenes, time, input and pending work; screen 1280x720,
		// PlayerPrefs re-read from their file, Random unseeded.
		public static void Reset() { PlayerLoop.Reset(); }
	}
}
