// Stand-in for the Unity engine (UnityEngine.Time): a simulated, deterministic clock advanced by the player loop; written from the game's callers.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }

		internal static void BeginFrame(float realStep)
		{
			frameCount++;
			// Sums the simulated steps, whereas Unity's realtimeSinceStartup follows the real
			// clock.
			realtimeSinceStartup += realStep;
			unscaledDeltaTime = realStep;
			deltaTime = realStep * scale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f; time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = fixedTime = unscaledDeltaTime = 0f;
			fixedDeltaTime = 0.02f; frameCount = 0;
		}
	}
}
