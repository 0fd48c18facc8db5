// Stand-in for Unity's engine (UnityEngine.Time): one frame is 1/50 s of unscaled time; scaled values follow timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal static double sTime, sUnscaled;
		internal static bool sInFixed;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return sInFixed ? fixedDeltaTime : 0.02f * timeScale; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float unscaledDeltaTime { get { return 0.02f; } }
		public static float time { get { return (float)sTime; } }
		public static float unscaledTime { get { return (float)sUnscaled; } }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			sTime = sUnscaled = 0;
			sInFixed = false;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
