using System;
using online.common.services.itemtx;

namespace online.common.services.productkey
{
	public class ProductKeyRedemption
	{
		public long id;
		public string prodKey;
		public long product_id;
		public string productName;
		public DateTime? redeemedOn;
	}
}
