using System;

namespace common.x.encryption
{
	/// <summary>
	/// Sign returns the signature bytes, whose length SignatureBytesCount gives ahead of signing.
	/// </summary>
	public interface ISign
	{
		/// <summary>
		/// The number of bytes in the signature.
		/// </summary>
		int SignatureBytesCount { get; }

		/// <summary>
		/// Sign the specified payload.
		/// </summary>
		byte[] Sign(ArraySegment<byte> payload);
	}
}
