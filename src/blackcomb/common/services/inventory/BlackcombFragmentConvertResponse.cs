using online.common.services.itemtx;

namespace blackcomb.common.services.inventory
{
	public class BlackcombFragmentConvertResponse
	{
		/// <summary>
		/// SUCCESS is the value BlackcombItemTxClient checks before it applies the rewards.
		/// </summary>
		public const string SUCCESS = "D4A729D151E92F5998D35FA6095908C9";
		public const string ITEMSLOTILLEGALQUANTITY = "ITEMSLOTILLEGALQUANTITY";
		public const string INVALID_FRAGMENT_CONFIG = "INVALID_FRAGMENT_CONFIG";
		public const string INVALID_QUANTITY = "INVALID_QUANTITY";

		public string result { get; set; }

		public ItemTxResponse.TxOutputDTO rewards { get; set; }
	}
}
