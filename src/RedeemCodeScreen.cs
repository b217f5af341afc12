/*
 * Sends the typed key to the product-key service and reports the outcome. OnRedeemBtn sets
 * isRedeeming and disables screen input until the request ends. Each failure path goes through
 * ShowFailure, which clears the flag, re-enables input and pushes an error popup. Success updates
 * the user's item cache, replaces this screen with a loot result popup and sends one event per
 * redeemed key.
 */
using System.Collections.Generic;
using blackcomb.common.services.loot;
using Lornetro.Events;
using online.client.bootstrap;
using online.common.services.productkey;
using TalviNia.Tags;

// Lets the player type a product key and redeems it on the server; what the key grants is shown as claimed loot.
public class RedeemCodeScreen : UIScreen
{
	[RagTag("CodeInput")]
	UIInput codeInput = null;

	private bool isRedeeming;

	[RagTagButton("Redeem_Btn")]
	public void OnRedeemBtn()
	{
		string code = codeInput != null ? codeInput.value.Trim() : string.Empty;
		// A second press while a request is pending does nothing, so each DisableInput is matched
		// by the EnableInput of the path that ends the request.
		if (isRedeeming)
		{
			return;
		}

		isRedeeming = true;
		ScreenManager.Instance.DisableInput();
		BlackcombOnlineManager.Instance.Client.ProductKeyClient.RedeemProductKey(code)
			.WithSuccessHandler(OnRedeemResponse)
			.WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
			{
				GARLETORDebug.LogError("Redeem Key: request failed. reason:" + reason + ", description:" + description);
				ShowFailure("NETWORK_ERROR");
				return false;
			})
			.Execute(120f);
	}

	[RagTagButton("CloseButton")]
	public void OnCloseButton()
	{
		// While a request is pending the screen cannot be closed, so the response always finds it
		// on the stack.
		if (!isRedeeming)
		{
			ScreenManager.Instance.PopScreen();
		}
	}

	private void OnRedeemResponse(RedeemProductKeyResponse response)
	{
		switch (response.result)
		{
			case RedeemProductKeyResponse.Result.Failure_KeyExpired:
				ShowFailure("KEY_EXPIRED");
				return;
			case RedeemProductKeyResponse.Result.Failure_KeyInUse:
				ShowFailure("KEY_USED");
				return;
			case RedeemProductKeyResponse.Result.Failure_KeyUnknown:
				ShowFailure("UNKNOWN_CODE");
				return;
			case RedeemProductKeyResponse.Result.Success:
				break;
			default:
				ShowFailure("UNDEFINED_CODE_ERROR");
				return;
		}

		// A success that carries no item outputs is shown as a failure, so the loot popup never
		// opens empty.
		if (response.itemTxOutput == null || response.itemTxOutput.txInstanceOutputs == null ||
			response.itemTxOutput.txInstanceOutputs.Length == 0)
		{
			ShowFailure("GENERIC_INVALID_ITEM");
			return;
		}

		BlackcombOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(response.itemTxOutput);
		List<LootTableEvaluatorOutput> itemLootList = ItemDisplayHelper.ToLootOutput(response.itemTxOutput, false);

		// The flag and input are restored before this screen is popped and the loot popup is
		// pushed.
		isRedeeming = false;
		ScreenManager.Instance.EnableInput();
		ScreenManager.Instance.PopScreen();
		ScreenManager.Instance.PushScreen<LootResultScreenPopup>().InitializeScreen(itemLootList, true, "KEY_CLAIMED_TITLE", false);

		if (response.productKeyRedemptions != null)
		{
			foreach (ProductKeyRedemption result in response.productKeyRedemptions)
			{
				Singleton<EventBus>.Instance.Send(new OnRedeemCodeSuccess("REDEEM_CODE_SCREEN", result.productKey));
			}
		}
	}

	private void ShowFailure(string locKey)
	{
		isRedeeming = false;
		ScreenManager.Instance.EnableInput();
		ScreenManager.Instance.PushScreen<GenericPopupOne>(null).Fill(locKey, "REDEEM_FAIL", null, false, false);
	}
}
