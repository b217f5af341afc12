/*
 * Answer to a remote inspect: a Result code, the user asked about, item summaries in the form
 * InventoryItemSummaryWrapper reads, and that user's info.
 */
using blackcomb.common.services.players;
using online.common.services;

namespace blackcomb.common.services.inspect
{
	public class BlackcombRemoteInspectResponse
	{
		public static class Result
		{
			public const string SUCCESS = "SUCCESS";
			public const string FAILURE_REMOTE_INSPECT_NO_INSTANCES_FOUND = "FAILURE_REMOTE_INSPECT_NO_INSTANCES_FOUND";
		}

		public string result { get; set; }

		public long remoteUserId { get; set; }

		public InventoryItemSummaryDto[] remoteItemSummaries { get; set; }

		public UserInfo remoteUserInfo { get; set; }
	}
}
