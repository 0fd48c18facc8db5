// Stand-in for Unity's engine (UnityEngine.Input, KeyCode): taps and key presses queued by the Host for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static bool sTap, sTapNext;
		static Vector3 sTapAt;
		static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sKeysNext = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Only button 0 can report true, and mousePosition moves only on a tap; Unity also reports
		/// other buttons and follows the pointer.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && sTap; }
		public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key); }

		internal static void Tap(float x, float y) { sTapNext = true; sTapAt = new Vector3(x, y, 0); }
		internal static void Press(KeyCode key) { sKeysNext.Add(key); }

		internal static void BeginFrame()
		{
			sTap = sTapNext;
			sTapNext = false;
			if (sTap) mousePosition = sTapAt;
			sKeys = sKeysNext;
			sKeysNext = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			sTap = sTapNext = false;
			mousePosition = Vector3.zero;
			sKeys.Clear();
			sKeysNext.Clear();
		}
	}

	public enum KeyCode
	{
		Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}
}
