using System;
using blackcomb.common.services.hash;

namespace blackcomb.common.random
{
	/// <summary>
	/// Deterministic numbers from an id and a roll sequence, so that client and server roll the same
	/// loot for the same item and sequence.
	/// </summary>
	public class HashExRandomProvider : IRandomNumberProvider
	{
		readonly long id;
		readonly long sequence;
		long counter;

		public HashExRandomProvider(long id, long sequence)
		{
			this.id = id;
			this.sequence = sequence;
		}

		ulong NextHash()
		{
			var buffer = new byte[24];
			Buffer.BlockCopy(BitConverter.GetBytes(id), 0, buffer, 0, 8);
			Buffer.BlockCopy(BitConverter.GetBytes(sequence), 0, buffer, 8, 8);
			Buffer.BlockCopy(BitConverter.GetBytes(counter), 0, buffer, 16, 8);
			counter++;
			return BlackcombXxHashEx.Hash(buffer, 0, buffer.Length);
		}

		public int Next()
		{
			return (int)(NextHash() >> 33);
		}

		public int Next(int maxValue)
		{
			if (maxValue <= 0)
			{
				return 0;
			}

			return (int)(NextHash() % (ulong)maxValue);
		}

		public double NextDouble()
		{
			return (NextHash() >> 11) * (1.0 / (1UL << 53));
		}

		public void Reset()
		{
			counter = 0;
		}
	}
}
