using System.Collections.Generic;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.bulkgift;
using online.common.services.itemtx;

namespace online.client.services.bulkgift
{
	/// <summary>
	/// Gifts sent to many players at once (compensations, escrowed rewards): collected by the
	/// server, held here until shown, then their items go to the item client's cache.
	/// </summary>
	public class BulkGiftClient : AbstractServiceClient
	{
		private readonly ItemTxClient _itemTxClient;
		private readonly List<ItemTxResponse.TxOutputDTO> _pendingOutputs = new List<ItemTxResponse.TxOutputDTO>();

		public readonly List<BulkGiftDTO> cacheGiftsCollected = new List<BulkGiftDTO>();

		public BulkGiftClient(RequestFactory requestFactory, ItemTxClient itemTxClient)
			: base(requestFactory)
		{
			_itemTxClient = itemTxClient;
		}

		public void RemoveAllGiftsCollectedAndUpdateUserCache()
		{
			cacheGiftsCollected.Clear();
			if (_itemTxClient != null)
			{
				foreach (ItemTxResponse.TxOutputDTO output in _pendingOutputs)
				{
					_itemTxClient.UpdateUserCache(output);
				}
			}
			_pendingOutputs.Clear();
		}
	}
}
