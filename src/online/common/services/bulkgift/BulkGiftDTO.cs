/*
 * A bulk gift: item transaction id, quantity, message, meta and optional sent time.
 */
using System;

namespace online.common.services.bulkgift
{
	public class BulkGiftDTO
	{
		public long id;
		public long itemTx_id;
		public int quantity;
		public string message;
		public string meta;
		public DateTime? sentOn;
	}
}
