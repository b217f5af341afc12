/*
 * Handles app launch parameters as deep-link commands. On resume or focus it reads the parameters,
 * clears them, then runs each recognised key as a coroutine in turn. A "redeemKey" value goes to
 * the deep-link service, whose reply can name a screen and carries a product-key result that shows
 * a loot popup or an error popup. "navigate" opens a named screen, and "message" shows a popup and
 * waits for it to close. Initialize must run before anything is processed, and IsProcessing stays
 * true from the read until the last command ends, so overlapping triggers are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lornetro.Events;
using blackcomb.common.services.loot;
using blackcomb.common.services.tutorial;
using DordaLia;
using online.client.bootstrap;
using online.client.services.productkey;
using online.common.services.deeplink;
using online.common.services.productkey;
using UnityEngine;

public class BlackcombDeeplinkingManager : Singleton<BlackcombDeeplinkingManager>
{
	private const string REDEEMKEY = "redeemKey";
	private const string NAVIGATE = "navigate";
	private const string MESSAGE = "message";

	private const string NAVIGATION_STORE = "Store";
	private const string NAVIGATION_INVENTORY = "Inventory";
	private const string NAVIGATION_SPACE_MAP = "Space Map";
	private const string NAVIGATION_GACHA = "Gacha";
	private const int STORE_DEFAULT_TAB = 2;

	public bool IsInitialized { get; private set; }
	public bool IsProcessing { get; private set; }
	public bool IsNavigating { get; private set; }

	//command --> Func<parameter, allParameters, IEnumerator>
	private Dictionary<string, Func<string, IDictionary<string, string>, IEnumerator>> commandCallbackMap;

	public new static void ResetStaticVariables()
	{

		Singleton<BlackcombDeeplinkingManager>.SingletonResetStaticVariables();
	}

	/// <summary>
	/// Must run before ProcessParameters, which returns early until IsInitialized is set. The map
	/// uses the default string comparer, so a key in a different case is ignored.
	/// </summary>
	public void Initialize()
	{
		commandCallbackMap = new Dictionary<string, Func<string, IDictionary<string, string>, IEnumerator>>()
		{
			{REDEEMKEY, ProcessRedeemKeyRequest},
			{NAVIGATE, ProcessNavigateRequest},
			{MESSAGE, ProcessMessageRequest}
		};
		IsInitialized = true;
	}

	/// <summary>
	/// Called from the pause and focus callbacks. When a guard fails it returns without reading the
	/// launch parameters, so they stay pending for a later trigger.
	/// </summary>
	public void ProcessParameters()
	{
		//make sure can process deep link
		if (!IsInitialized || IsProcessing || AppState.IsInGameplay() || !BlackcombServiceLocator.Get<BlackcombTutorialManager>().AreMandatoryTutorialsCompleted())
		{
			return;
		}

		// Set before the parameters are read, so a second callback on the same resume is dropped
		// while the first is running.
		IsProcessing = true;
		IDictionary<string, string> parameters = DordaLiaApp.GetLaunchParameters();
		// Cleared right after reading so the same link is not run again on the next resume.
		DordaLiaApp.ClearLaunchParameters();

		if (parameters.Count > 0)
		{
			StartCoroutine(ProccessCommands(parameters));
		}
		else
		{
			// No coroutine starts when there are no parameters, so the flag is released here
			// instead.
			IsProcessing = false;
		}
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			ProcessParameters();
		}
	}

	private void OnApplicationFocus(bool isFocused)
	{
		if (isFocused)
		{
			ProcessParameters();
		}
	}

	/// <summary>
	/// Runs matched commands one at a time, waiting for each started coroutine before the next.
	/// Keys with no callback are skipped and stay readable to callbacks through allParameters.
	/// Order follows the dictionary's enumeration order.
	/// </summary>
	private IEnumerator ProccessCommands(IDictionary<string, string> parameters)
	{
		foreach (KeyValuePair<string, string> kvp in parameters)
		{
			Func<string, IDictionary<string, string>, IEnumerator> action;
			if (commandCallbackMap.TryGetValue(kvp.Key, out action))
			{
				yield return StartCoroutine(action(kvp.Value, parameters));
			}
		}
		IsProcessing = false;
	}

	private IEnumerator ProcessNavigateRequest(string parameter, IDictionary<string, string> allParameters)//string destination
	{
		NavigateToScreen(parameter, allParameters);
		yield return null;
	}

	/// <summary>
	/// Keeps running until the click request reaches either handler, so ProccessCommands does not
	/// start the next command before the reply arrives.
	/// </summary>
	private IEnumerator ProcessRedeemKeyRequest(string parameter, IDictionary<string, string> allParameters)//string destination
	{
		bool hasResponse = false;
		// do redeem click
		BlackcombOnlineManager.Instance.Client.DeepLinkClient.Click(parameter)
		.WithSuccessHandler((resp) =>
		{
			UIScreen screen = null;
			// The reply's destination is opened first so that screen can be refreshed after a good
			// redemption.
			if (!string.IsNullOrEmpty(resp.destination))
			{
				screen = NavigateToScreen(resp.destination, allParameters);
			}

			RedeemProductKeyResponse redeemResponse;
			// Takes the first payload under the KEYS action and deserializes it with JsonFx into a
			// RedeemProductKeyResponse.
			string payload = resp.effectPayloadJsonsByAction[ServerAction.KEYS][0];
			JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader(payload);
			redeemResponse = reader.Deserialize<RedeemProductKeyResponse>();

			bool success = HandleRedeemResponse(redeemResponse);
			if (success)
			{
			// on success try to cast the current screen to refresh
				IServerRequestable refreshable = screen as IServerRequestable;
				// Only screens that implement IServerRequestable reload. With no destination,
				// screen is null and nothing reloads.
				if (refreshable != null)
				{
					refreshable.ReloadData();
				}
			}
			hasResponse = true;
		})
		.WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
		{
			GARLETORDebug.LogError("Fail to click deeplink. reason:" + reason + ", description:" + description);
			ScreenManager.Instance.PushScreen<GenericPopupOne>(null).Fill("OPEN_TO_MULTIPLAYER", "NETWORK_ERROR", null, false, false);
			// hasResponse is set in both handlers, so the wait loop below ends on failure as well
			// as success.
			hasResponse = true;
			return false;
		})
		.Execute(120f);

		//Waiting for response
		while (!hasResponse)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Returns true only for Success with at least one item delta in the first instance output.
	/// Each listed failure shows a popup with its own text key. A result not named in the switch
	/// returns false with no popup.
	/// </summary>
	private bool HandleRedeemResponse(RedeemProductKeyResponse response)
	{
		switch (response.result)
		{
			case RedeemProductKeyResponse.Result.Failure_KeyExpired:
				HandleFailedRedeem("KEY_EXPIRED");
				break;
			case RedeemProductKeyResponse.Result.Failure_KeyInUse:
				HandleFailedRedeem("KEY_USED");
				break;
			case RedeemProductKeyResponse.Result.Failure_KeyUnknown:
				HandleFailedRedeem("UNKNOWN_CODE");
				break;
			case RedeemProductKeyResponse.Result.Undefined:
				HandleFailedRedeem("UNDEFINED_CODE_ERROR");
				GARLETORDebug.LogError("Redeem Key: Undefined errorCode received:" + response.result.ToString());
				break;
			case RedeemProductKeyResponse.Result.Success:
				if (response.itemTxOutput != null && response.itemTxOutput.txInstanceOutputs != null &&
				response.itemTxOutput.txInstanceOutputs.Length > 0 &&
				response.itemTxOutput.txInstanceOutputs[0].itemDeltas != null &&
				response.itemTxOutput.txInstanceOutputs[0].itemDeltas.Length > 0)
				{
					HandleSuccessRedeem(response);
					return true;
				}
				else
				{
					HandleFailedRedeem("GENERIC_INVALID_ITEM");
					return false;
				}
		}

		return false;
	}

	private void HandleFailedRedeem(string locKey)
	{
		ScreenManager.Instance.EnableInput();
		ScreenManager.Instance.PushScreen<GenericPopupOne>(null).Fill(
			locKey, "REDEEM_FAIL", null, false, false);
	}

	/// <summary>
	/// Updates the client item cache from the transaction output before showing the loot. It then
	/// sends one OnRedeemCodeSuccess event per redeemed key.
	/// </summary>
	private void HandleSuccessRedeem(RedeemProductKeyResponse response)
	{
		BlackcombOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(response.itemTxOutput);

		List<LootTableEvaluatorOutput> itemLootList = ItemDisplayHelper.ToLootOutput(response.itemTxOutput, false);

		ScreenManager.Instance.EnableInput();
		LootResultScreenPopup popup = ScreenManager.Instance.PushScreen<LootResultScreenPopup>();
		popup.InitializeScreen(itemLootList, true, "KEY_CLAIMED_TITLE", false);

		foreach (ProductKeyRedemption result in response.productKeyRedemptions)
		{
			Singleton<EventBus>.Instance.Send(new OnRedeemCodeSuccess("REDEEM_SUCCESS", result.prodKey));
		}
	}

	/// <summary>
	/// Waits until the popup is neither transitioning nor pushed, which holds the command queue
	/// until the player closes it.
	/// </summary>
	private IEnumerator ProcessMessageRequest(string parameter, IDictionary<string, string> allParameters)//string message
	{
		ScreenManager.Instance.EnableInput();
		UIScreen screen = ScreenManager.Instance.PushScreen<GenericPopupOne>(null).Fill(parameter, "DEEP_LINK_MESSAGE", null, false, false);
		while (screen.IsTransitioning || screen.IsPushed)
		{
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Pops every open screen, then pushes the destination. The returned screen is what the redeem
	/// flow may refresh. Unknown names are logged and fall back to HomeScreen.
	/// </summary>
	private UIScreen NavigateToScreen(string destination, IDictionary<string, string> allParameters)
	{
		IsNavigating = true;
		ScreenManager.Instance.EnableInput();
		ScreenManager.Instance.PopAllScreens(false);

		switch (destination)
		{
			case NAVIGATION_STORE:
				// HomeScreen is pushed first so the store sits on top of it, opened on tab
				// STORE_DEFAULT_TAB.
				ScreenManager.Instance.PushScreen<HomeScreen>();
				RealMoneyStoreScreen2 storeScreen = ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>();
				storeScreen.Setup(StoreHelper.GetStoreCatalogs(), STORE_DEFAULT_TAB);
				return storeScreen;
			case NAVIGATION_SPACE_MAP:
				return ScreenManager.Instance.PushScreen<HomeScreen>();
			case NAVIGATION_INVENTORY:
				return ScreenManager.Instance.PushScreen<InventoryScreen>();
			case NAVIGATION_GACHA:
				return ScreenManager.Instance.PushScreen<GachaScreen>();
			default:
				GARLETORDebug.LogError("Navigate to an unknown screen:" + destination);
				return ScreenManager.Instance.PushScreen<HomeScreen>();
		}
	}
}
