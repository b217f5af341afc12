/*
 * Record of one product key redemption. redeemedOn is nullable, so a record may carry no date.
 */
using System;
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	public class ProductKeyRedemption
	{
		public long id;
		public string productKey;
		public long product_id;
		public string productName;
		public DateTime? redeemedOn;

		/// <summary>
		/// Read-only alias that returns productKey and stores nothing of its own.
		/// </summary>
		public string prodKey
		{
			get { return productKey; }
		}
	}
}
