/*
 * Holds one list for each item table the server sends at start: definitions, tags and their links,
 * slots, transactions, transaction parameters and schedule definitions. ItemTxClient builds its
 * lookups from these lists.
 */
using System.Collections.Generic;
using online.common.services.itemtx;

namespace online.client.services.itemtx
{
	public class ItemTxCache
	{
		public List<ItemDefDTO> itemDefs = new List<ItemDefDTO>();
		public List<ItemDefTagDTO> itemDefTags = new List<ItemDefTagDTO>();
		public List<ItemDef_itemDefTagDTO> itemDef_itemDefTags = new List<ItemDef_itemDefTagDTO>();
		public List<ItemSlotDTO> itemSlots = new List<ItemSlotDTO>();
		public List<ItemTxDTO> itemTxs = new List<ItemTxDTO>();
		public List<ItemTxParamDTO> itemTxParams = new List<ItemTxParamDTO>();
		public List<ItemTxScheduleDefDTO> itemTxScheduleDefs = new List<ItemTxScheduleDefDTO>();
	}
}
