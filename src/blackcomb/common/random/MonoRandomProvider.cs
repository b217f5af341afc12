/*
 * Random numbers from System.Random, so the same seed always gives the same sequence. Reset builds
 * a fresh Random from that seed to replay from the start.
 */
using System;

namespace blackcomb.common.random
{
	/// <summary>
	/// IRandomNumberProvider over System.Random with a fixed seed.
	/// </summary>
	public class MonoRandomProvider : IRandomNumberProvider
	{
		readonly int seed;
		Random random;

		public MonoRandomProvider(int seed)
		{
			this.seed = seed;
			this.random = new Random(seed);
		}

		public int Next()
		{
			return random.Next();
		}

		public int Next(int maxValue)
		{
			// Zero or negative bounds give 0 rather than reaching Random.Next.
			return maxValue <= 0 ? 0 : random.Next(maxValue);
		}

		public double NextDouble()
		{
			return random.NextDouble();
		}

		public void Reset()
		{
			random = new Random(seed);
		}
	}
}
