using System;
using System.Runtime.InteropServices;


namespace Mono
{
	/// <summary>
	/// A pseudo random number generator.
	/// </summary>
	/// <remarks>
	/// A pseudo random number generator.
	/// </remarks>
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Random
	{	
		uint x, y, z, c;

		/// <summary>
		/// Creates a new pseudo-random number generator.
		/// </summary>
		/// <remarks>
		/// Creates a new pseudo-random number generator.
		/// </remarks>
		public Random(int Seed)
		{
			this.x = (uint)Seed;
			this.y = 987654321;
			this.z = 43219876;
			this.c = 6543217;
		}

		/// <summary>
		/// Copy the state of an instance.
		/// </summary>
		/// <remarks>
		/// Copy the state of an instance.
		/// </remarks>
		public Random(Random source)
		{
			this.x = source.x;
			this.y = source.y;
			this.z = source.z;
			this.c = source.c;
		}

		/// <summary>
		/// Retrieves a random int value.
		/// </summary>
		/// <remarks>
		/// Retrieves a random int value.
		/// </remarks>
		uint JKiss()
		{
			unchecked
			{
				ulong t;
				x = 314527869 * x + 1234567;
				y ^= y << 5;
				y ^= y >> 7;
				y ^= y << 22;
				t = 4294584393 * z + c;
				c = (uint)(t >> 32);
				z = (uint)t;

				return x + y + z;
			}
		}

		/// <summary>
		/// Returns a random number within the specified range.
		/// </summary>
		/// <remarks>
		/// Returns a random number within the specified range.
		/// </remarks>
		public virtual int Next(int minValue, int maxValue)
		{
			if (minValue > maxValue)
				throw new ArgumentOutOfRangeException();
			uint range = (uint)(maxValue - minValue);
			if (range <= 1)
				return minValue;
			return minValue + (int)(JKiss() % range);
		}

		/// <summary>
		/// Returns a nonnegative random number less than the specified maximum.
		/// </summary>
		/// <remarks>
		/// Returns a nonnegative random number less than the specified maximum.
		/// </remarks>
		public virtual int Next(int maxValue)
		{
			if (maxValue < 0)
				throw new ArgumentOutOfRangeException();
			return maxValue > 0 ? (int)((long)JKiss() % maxValue) : 0;
		}

		/// <summary>
		/// Returns a nonnegative random number.
		/// </summary>
		/// <remarks>
		/// Returns a nonnegative random number.
		/// </remarks>
		public virtual int Next()
		{
			int val = (int)JKiss();
			while (val == int.MinValue)
				val = (int)JKiss();

			int mask = val >> (32 - 1);
	 		val = val ^ mask;
	    	return val + (mask & 1);
		}

		/// <summary>
		/// Fills the elements of a specified array of bytes with random numbers.
		/// </summary>
		/// <remarks>
		/// Fills the elements of a specified array of bytes with random numbers.
		/// </remarks>
		public virtual void NextBytes(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException();
			int count = 0;
			uint v;
			
			for (int i = 0; i < buffer.Length >> 2; i ++)
			{
				v = JKiss();
				buffer[count ++] = (byte)(v >> 24);
				buffer[count ++] = (byte)(v >> 16);
				buffer[count ++] = (byte)(v >> 8);
				buffer[count ++] = (byte)(v);
			}
			if (count == buffer.Length)
				return;
			
			v = JKiss();
			while (count < buffer.Length)
			{
				buffer[count ++] = (byte)(v);
				v >>= 8;
			}
		}

		/// <summary>
		/// Returns a random number between 0.0 and 1.0.
		/// </summary>
		/// <remarks>
		/// Returns a random number between 0.0 and 1.0.
		/// </remarks>		
		public virtual double NextDouble()
		{
		    return Sample();
		}

		/// <summary>
		/// Used by NextDouble() 
		/// </summary>
		/// <remarks>
		/// Used by NextDouble() 
		/// </remarks>
		protected virtual double Sample()
		{
			uint a, b;  
			a = JKiss() >> 6;
			double a1 = (double)a * 134217728.0;
			b = JKiss() >> 5;
			double a2 = (double)b;
			double a3 = a1 + a2;
			double a4 = (double)9007199254740992.0;
			double result = (a3 / a4);
			return result;
		}

        public virtual float Range(float min, float max)
        {
            return min + (float)Sample() * (max - min);
        }
    }
}
