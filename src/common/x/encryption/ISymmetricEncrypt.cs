using System;

namespace common.x.encryption
{
	/// <summary>
	/// Symmetric encryption using a private key interface.
	/// </summary>
	public interface ISymmetricEncrypt
	{
		/// <summary>
		/// Encrypt the specified plaintext.
		/// </summary>
		ArraySegment<byte> Encrypt(ArraySegment<byte> plaintext);

		/// <summary>
		/// Decrypt the specified cyphertext.
		/// </summary>
		ArraySegment<byte> Decrypt(ArraySegment<byte> cyphertext);
	}
}
