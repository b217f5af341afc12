/*
 * Every path, whether an early failure or the provider's callback, ends in Complete. Complete
 * builds the meta data, pushes and decorates the result screen, and only then calls onComplete.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using online.common.services.photon;

namespace TalviNia.Store
{
	// Class: VirtualCurrencyPurchaseFlow
	//
	// Buys a store item with virtual currency through a purchase provider: checks the player's funds first,
	// then lets the provider buy, shows the result screen (its decorators read the item's meta data and the
	// result) and hands the result on.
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
			// A null item or provider, or an item already at its purchase limit, fails as
			// Failed_UnknownError without asking the provider. The result screen is still shown.
			if (purchaseItem == null || provider == null || purchaseItem.PurchaseIsRestricted())
			{
				Complete(new VCPurchaseFlowResult { purchaseItem = purchaseItem, code = VCPurchaseFlowResult.Code.Failed_UnknownError }, onComplete);
				return;
			}
			// Funds are checked before buying, so a short balance reports
			// Failed_InsufficientCurrency without a provider call.
			if (!provider.HasSufficientFunds(purchaseItem))
			{
				Complete(new VCPurchaseFlowResult { purchaseItem = purchaseItem, code = VCPurchaseFlowResult.Code.Failed_InsufficientCurrency }, onComplete);
				return;
			}
			// The result is converted and completed only when the provider calls back, using the
			// provider's own item and reason. If the provider never calls back, onComplete never
			// runs.
			provider.PurchaseVCItem(purchaseItem, result => Complete(new VCPurchaseFlowResult
			{
				purchaseItem = result.purchaseItem,
				code = ToFlowCode(result.resultCode),
				debugReason = result.debugReason
			}, onComplete));
		}

		/// <summary>
		/// Success, insufficient currency and server unreachable keep their names;
		/// Failed_UnknownError and any other value fall to the default.
		/// </summary>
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
			// When there is no item, or its meta data reads as null, an empty dictionary is used
			// so the result can still be stored.
			Dictionary<string, object> metaData = (result.purchaseItem == null ? null : JsonReader.Deserialize<Dictionary<string, object>>(result.purchaseItem.metaData)) ?? new Dictionary<string, object>();
			metaData[PurchaseItem.MetaKey.RESULT] = result;
			// The same result object is also stored under two more keys, for decorators that look
			// it up by those keys.
			metaData[AuthenticatePhotonClientResponse.MSG_015029] = result;
			metaData[AuthenticatePhotonClientResponse.MSG_013763] = result;
			// The screen is pushed before decorating, and inactive decorators are included, so
			// every decorator under it gets the meta data before the caller's callback runs.
			VirtualCurrencyPurchaseResultScreen screen = ScreenManager.Instance.PushScreen<VirtualCurrencyPurchaseResultScreen>();
			foreach (UIDecorator decorator in screen.GetComponentsInChildren<UIDecorator>(true))
			{
				decorator.Decorate(metaData);
			}
			if (onComplete != null)
			{
				onComplete(result);
			}
		}
	}
}
