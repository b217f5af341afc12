/*
 * Result codes of an item transaction update, compared as plain strings. OK is the only success
 * value; every other code starts with FAILED_.
 */
namespace blackcomb.common.services.inventory
{
	/// <summary>
	/// Values of BlackcombItemTxUpdateResponse.Result.
	/// </summary>
	public static class ItemTxResultCodes
	{
		public const string OK = "BCC5371D2CA6C6118137F6193AC91721";
		public const string FAILED_BAD_DATA = "FAILED_BAD_DATA";
		/// <summary>
		/// Codes with FAILED_INV__ (double underscore) name inventory failures; FAILED_BAD_DATA
		/// stands apart from them.
		/// </summary>
		public const string FAILED_INV__INCOMPLETE = "FAILED_INV__INCOMPLETE";
		public const string FAILED_INV__NO_STACK_SPACE = "FAILED_INV__NO_STACK_SPACE";
		public const string FAILED_INV__OTHER = "FAILED_INV__OTHER";
		public const string FAILED_INV__NO_INVENTORY = "FAILED_INV__NO_INVENTORY";
		public const string FAILED_INV__NO_ITEMS = "FAILED_INV__NO_ITEMS";
		public const string FAILED_INV__NO_SPACE = "FAILED_INV__NO_SPACE";
		public const string FAILED_INV__UNKNOWN_ITEM = "FAILED_INV__UNKNOWN_ITEM";
		public const string FAILED_INV__WRONG_PLAYER = "FAILED_INV__WRONG_PLAYER";
	}
}
