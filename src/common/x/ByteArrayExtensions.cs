using System;

namespace common.x
{
	public static class ByteArrayExtensions
	{
		/// <summary>
		/// The bytes as base64 text, for logs.
		/// </summary>
		public static string ToEncodedString(this byte[] bytes)
		{
			return bytes == null ? string.Empty : Convert.ToBase64String(bytes);
		}
	}
}
