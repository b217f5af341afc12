using System;

namespace online.common.services.itemtx
{
	/// <summary>
	/// The outcome of item transactions: for each transaction run, its result and the changes it
	/// made to the user's item instances.
	/// </summary>
	public class ItemTxResponse
	{
		public enum Result
		{
			Undefined,
			Success,
			Warning_MinDefQuantityReached,
			Warning_MaxDefQuantityReached,
			Warning_MinDefLevelReached,
			Warning_MaxDefLevelReached,
			Warning_MinInstQuantityReached,
			Warning_MaxInstQuantityReached,
			Warning_MinInstLevelReached,
			Warning_MaxInstLevelReached,
			Failure_RequirementsNotMet,
			Failure_NoRoomInSlot,
			Failure_UnknownItemTx,
			Failure_NotAvailable,
			Failure_Unknown
		}

		public class TxOutputDTO
		{
			public class TxInstanceOutputDTO
			{
				public long itemTx_id;
				public int quantity;
				public Result result;
				public ItemDelta[] itemDeltas;
				public ItemInstanceDTO[] itemsChanged;
				public ItemTxParamDelayedDTO[] delayedParams;
			}

			public TxInstanceOutputDTO[] txInstanceOutputs;
			public DateTime? serverTime;
		}

		public TxOutputDTO txOutput;
	}
}
