/*
 * Returns the SHA-1 digest of a byte array, disposing the hasher each call.
 */
using System.Security.Cryptography;

namespace online.common
{
	public static class HashFns
	{
		public static byte[] Sha1Hash(byte[] data)
		{
			using (SHA1 sha1 = SHA1.Create())
			{
				return sha1.ComputeHash(data);
			}
		}
	}
}
