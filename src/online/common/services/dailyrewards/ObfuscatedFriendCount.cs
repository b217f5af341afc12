/*
 * Friend count carried as crc, payload and signature fields.
 */
namespace online.common.services.dailyrewards
{
	public class ObfuscatedFriendCount
	{
		public uint crc;
		public uint payload;
		public ulong signature;
	}
}
