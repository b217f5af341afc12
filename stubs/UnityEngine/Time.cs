// Stand-in for Unity's UnityEngine.Time: game time, advanced by the frame loop (StandIn.FrameLoop) a fixed step per frame.
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		/// <summary>
		/// smoothDeltaTime and fixedTime just repeat deltaTime and time; Unity smooths the former
		/// and steps the latter in fixed steps.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		public static float fixedTime
		{
			get { return time; }
		}

		public static float timeScale { get; set; } = 1f;

		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}

		internal static void Restart()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
