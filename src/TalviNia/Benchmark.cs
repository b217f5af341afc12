/*
 * Times code in three ways, each logging elapsed milliseconds with the current Context. Start
 * returns a section that logs when disposed. StartSimple and StopSimple keep named stopwatches in
 * a locked static dictionary. A Benchmark instance's watch runs from Start and is logged at each
 * MarkTime and at Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace TalviNia
{
	// Class: Benchmark
	//
	// Times named sections of the game (a using block, a StartSimple/StopSimple
	// pair, or an instance with its marks) within the current profile context,
	// and logs how long each took.
	//
	public class Benchmark : IDisposable
	{
		public enum ProfileContext
		{
			FRONTEND,
			GAMEPLAY,
		}

		private static readonly Dictionary<string, Stopwatch> simple = new Dictionary<string, Stopwatch>();

		public static ProfileContext Context { get; private set; }

		public static void SwitchContext(ProfileContext context)
		{
			Context = context;
		}

		public static IDisposable Start([CallerMemberName] string name = "")
		{
			return new Section(name);
		}

		public static void StartSimple(string name)
		{
			lock (simple)
			{
				// Starting a name that is already running replaces its stopwatch, and the earlier
				// start is lost.
				simple[name] = Stopwatch.StartNew();
			}
		}

		public static void StopSimple(string name)
		{
			Stopwatch watch;
			lock (simple)
			{
				if (!simple.TryGetValue(name, out watch))
				{
					// Stopping a name that is unknown or already stopped logs nothing.
					return;
				}
				simple.Remove(name);
			}
			// Logs outside the lock, after the removal, so the dictionary is not held while
			// logging.
			Log(name, watch);
		}

		private readonly string name;
		private readonly Stopwatch watch = new Stopwatch();

		public Benchmark() : this(string.Empty)
		{
		}

		public Benchmark(string name)
		{
			this.name = name;
		}

		public void Start()
		{
			// The instance watch starts stopped, so without Start, MarkTime and Dispose log 0 ms.
			watch.Restart();
		}

		public void MarkTime(string mark)
		{
			Log(name + " [" + mark + "]", watch);
		}

		public void Dispose()
		{
			Log(name, watch);
		}

		private static void Log(string name, Stopwatch watch)
		{
			UnityEngine.Debug.Log("<Benchmark> " + Context + " " + name + ": " + watch.ElapsedMilliseconds + " ms");
		}

		private sealed class Section : IDisposable
		{
			private readonly string name;
			private readonly Stopwatch watch = Stopwatch.StartNew();

			public Section(string name)
			{
				this.name = name;
			}

			public void Dispose()
			{
				Log(name, watch);
			}
		}
	}
}
