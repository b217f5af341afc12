/*
 * A command sent with the type ProductPurchase, carrying a product id and an offer token.
 */
namespace online.common.services.itemtx.client
{
	public class ItemTxCommandRefilStamina : ItemTxCommand
	{
		public override string Type
		{
			get { return "ProductPurchase"; }
		}

		public string productId { get; set; }
		public string offerToken { get; set; }
	}
}
