using System.Text;

namespace online.common.bootstrap.errorreporting
{
	public static class ErrorLog
	{
		/// <summary>
		/// A CRC-32 of a stack trace, so that reports of the same failure can be grouped.
		/// </summary>
		public static uint GenerateStackTraceCrC(string stackTrace)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(stackTrace ?? string.Empty))
			{
				crc ^= b;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}
}
