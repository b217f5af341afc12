using System;

namespace TalviNia.Store
{
	// Class: VirtualCurrencyPurchaseFlow
	//
	// Buys a store item with virtual currency through a purchase provider: checks the player's funds first,
	// then lets the provider buy, and hands the result on.
	//
	public class VirtualCurrencyPurchaseFlow : Singleton<VirtualCurrencyPurchaseFlow>
	{
		public class VCPurchaseFlowResult
		{
			public enum Code
			{
				Success,
				Failed_InsufficientCurrency,
				Failed_UserCancelled,
				Failed_ServerUnreachable,
				Failed_NoRoomInSlot,
				Failed_UnknownError,
			}

			public PurchaseItem purchaseItem;
			public Code code;
			public string debugReason;
		}

		public void ConfirmPurchaseVCItem(PurchaseItem purchaseItem, Action<VCPurchaseFlowResult> onComplete, IVCPurchaseProvider provider)
		{
			if (purchaseItem == null || provider == null || purchaseItem.PurchaseIsRestricted())
			{
				Complete(new VCPurchaseFlowResult { purchaseItem = purchaseItem, code = VCPurchaseFlowResult.Code.Failed_UnknownError }, onComplete);
				return;
			}
			if (!provider.HasSufficientFunds(purchaseItem))
			{
				Complete(new VCPurchaseFlowResult { purchaseItem = purchaseItem, code = VCPurchaseFlowResult.Code.Failed_InsufficientCurrency }, onComplete);
				return;
			}
			provider.PurchaseVCItem(purchaseItem, result => Complete(new VCPurchaseFlowResult
			{
				purchaseItem = result.purchaseItem,
				code = ToFlowCode(result.resultCode),
				debugReason = result.debugReason
			}, onComplete));
		}

		private static VCPurchaseFlowResult.Code ToFlowCode(VCPurchaseProviderResult.Code code)
		{
			switch (code)
			{
			case VCPurchaseProviderResult.Code.Success:
				return VCPurchaseFlowResult.Code.Success;
			case VCPurchaseProviderResult.Code.Failed_InsufficientCurrency:
				return VCPurchaseFlowResult.Code.Failed_InsufficientCurrency;
			case VCPurchaseProviderResult.Code.Failed_ServerUnreachable:
				return VCPurchaseFlowResult.Code.Failed_ServerUnreachable;
			default:
				return VCPurchaseFlowResult.Code.Failed_UnknownError;
			}
		}

		private void Complete(VCPurchaseFlowResult result, Action<VCPurchaseFlowResult> onComplete)
		{
			if (onComplete != null)
			{
				onComplete(result);
			}
		}
	}
}
