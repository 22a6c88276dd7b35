// Stands in for UnityEngine.Time: a fixed 1/60 s step per frame so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 60f;
		static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float fixedTime { get { return time; } }
		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }
		public static int frameCount { get; private set; }
		public static int captureFramerate { get; set; }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
		internal static float levelLoadTime;

		static Time() { Reset(); }

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
			fixedDeltaTime = Step;
			maximumDeltaTime = 1f / 3f;
			frameCount = 0;
		}

		/// <summary>
		/// Each frame advances by the fixed 1/60 s step, and realtimeSinceStartup moves with it,
		/// instead of by measured wall-clock time as in Unity.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Step;
			deltaTime = Step * scale;
			time += deltaTime;
			unscaledTime += Step;
			realtimeSinceStartup += Step;
		}
	}
}
