using System;

namespace common.x.compression
{
	/// <summary>
	/// Simple interface used for compression/decompression.
	/// </summary>
	public interface ICompress
	{
		/// <summary>
		/// Compress the specified data.
		/// </summary>
		ArraySegment<byte> Compress(ArraySegment<byte> uncompressed);

		/// <summary>
		/// Compress the specified data.
		/// </summary>
		ArraySegment<byte> Compress(params ArraySegment<byte>[] uncompressed);

		/// <summary>
		/// Decompress the specified data.
		/// </summary>
		ArraySegment<byte> Decompress(ArraySegment<byte> compressed);
	}
}
