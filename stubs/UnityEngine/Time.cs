// Stand-in for the engine's Time.
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static float timeScaleValue = 1f;

		public static float time { get; internal set; }
		public static double timeAsDouble => time;
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static double unscaledTimeAsDouble => unscaledTime;
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		/// <summary>
		/// Mirrors time here; Unity advances fixedTime in fixedDeltaTime steps.
		/// </summary>
		public static float fixedTime => time;
		public static float fixedUnscaledTime => unscaledTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float maximumParticleDeltaTime { get; set; } = 0.03f;
		public static int frameCount { get; internal set; }
		public static int renderedFrameCount => frameCount;
		public static int captureFramerate { get; set; }
		public static float captureDeltaTime
		{
			get => captureFramerate > 0 ? 1f / captureFramerate : 0f;
			// Stored as a rounded frame rate here, so setting 0.03 reads back as 1/33; Unity keeps
			// the value set.
			set => captureFramerate = value > 0f ? Mathf.RoundToInt(1f / value) : 0;
		}

		/// <summary>
		/// Always false here; Unity returns true inside FixedUpdate.
		/// </summary>
		public static bool inFixedTimeStep => false;
		public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
		public static double realtimeSinceStartupAsDouble => clock.Elapsed.TotalSeconds;

		public static float timeScale
		{
			get => timeScaleValue;
			set => timeScaleValue = value < 0f ? 0f : value;
		}

		internal static void Advance(float unscaledDelta)
		{
			frameCount++;
			unscaledDeltaTime = unscaledDelta;
			unscaledTime += unscaledDelta;
			deltaTime = unscaledDelta * timeScaleValue;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			smoothDeltaTime = smoothDeltaTime == 0f ? deltaTime : Mathf.Lerp(smoothDeltaTime, deltaTime, 0.2f);
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			smoothDeltaTime = 0f;
			timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScaleValue = 1f;
		}
	}
}
