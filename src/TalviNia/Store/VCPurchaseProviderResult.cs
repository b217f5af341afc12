/*
 * What an IVCPurchaseProvider reports back; VirtualCurrencyPurchaseFlow converts its code into its
 * own.
 */
namespace TalviNia.Store
{
	public class VCPurchaseProviderResult
	{
		public enum Code
		{
			Success,
			Failed_InsufficientCurrency,
			Failed_ServerUnreachable,
			Failed_UnknownError,
		}

		public PurchaseItem purchaseItem;
		public Code resultCode;
		public string debugReason;
	}
}
