namespace common.x.bouncy
{
	/**
	 *Interface for Hash functions a la NIST Draft FIPS 180-2.
	 */
	public interface IDigest
	{
		string AlgorithmName {get;}

		int GetDigestSize();

		int GetByteLength();

		void Update(
			byte input);

		void BlockUpdate(
			byte[]  input,
			int     inOff,
			int     length);

		/// <summary>
		/// Writes GetDigestSize() bytes at outOff, returns that count, then resets the digest for
		/// reuse.
		/// </summary>
		int DoFinal(
			byte[]  output,
			int     outOff);

		/**
		 * Reset the digest back to it's initial state.
		 */
		void Reset();
	}
}
