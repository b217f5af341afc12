/*
 * Everything the item transaction system starts with: definitions, tags and their links, slots,
 * transactions, parameters and schedule definitions, then the user's instances, slots, delayed
 * parameters and schedule instances, plus txHash and a server time that may be null.
 */
using System;
using System.Collections.Generic;

namespace online.common.services.itemtx
{
	public class StartItemTxSystemResponse
	{
		public ItemDefDTO[] itemDefs;
		public ItemDefTagDTO[] itemDefTags;
		public ItemDef_itemDefTagDTO[] itemDef_itemDefTags;
		public ItemSlotDTO[] itemSlots;
		public ItemTxDTO[] itemTxs;
		public ItemTxParamDTO[] itemTxParams;
		public ItemTxScheduleDefDTO[] itemTxScheduleDefs;
		public ItemInstanceDTO[] userItemInstances;
		public ItemSlotDTO[] userItemSlots;
		public ItemTxParamDelayedDTO[] userItemTxParamDelayed;
		public ItemTxScheduleInstanceDTO[] userItemTxScheduleInstances;
		public Dictionary<string, string> txHash;
		public DateTime? serverTime;
	}
}
