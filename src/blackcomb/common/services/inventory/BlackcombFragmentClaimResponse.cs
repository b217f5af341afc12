/*
 * Answer to a fragment claim: a result code from the constants below, the item transaction output
 * with the rewards, and challenge state carried in the same answer.
 */
using blackcomb.common.services.challenges;
using online.common.services.itemtx;

namespace blackcomb.common.services.inventory
{
	public class BlackcombFragmentClaimResponse
	{
		/// <summary>
		/// SUCCESS is the value BlackcombItemTxClient checks before it applies the rewards.
		/// </summary>
		public const string SUCCESS = "434FCA7E3230C40DFFDFFD14E2291257";
		/// <summary>
		/// The failure codes read as their own names; compare result against these constants with
		/// plain string equality.
		/// </summary>
		public const string ITEMSLOTILLEGALQUANTITY = "ITEMSLOTILLEGALQUANTITY";
		public const string INVENTORYERROR_STARTER_REDEEM_1 = "INVENTORYERROR_STARTER_REDEEM_1";
		public const string INVENTORYERROR_STARTER_REDEEM_2 = "INVENTORYERROR_STARTER_REDEEM_2";
		public const string INVALID_FRAGMENT_CONFIG = "INVALID_FRAGMENT_CONFIG";
		public const string INSUFFICIENT_QUANTITY = "INSUFFICIENT_QUANTITY";

		public string result { get; set; }

		public ItemTxResponse.TxOutputDTO rewards { get; set; }

		/// <summary>
		/// Challenges in the fetch response's shape, sent back with the claim.
		/// </summary>
		public FetchChallengeResponse challengeResponse { get; set; }
	}
}
