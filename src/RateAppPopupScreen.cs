/*
 * Shows a rate-the-app prompt with two buttons. Start hides the currency overlay, records that the
 * prompt was shown and fills the localized text, and OnPop shows the overlay again. Button1 turns
 * the prompt off and runs the close action given to SetCloseAction. Button2 opens the store page
 * for this client type and also turns the prompt off.
 */
using System;
using System.Collections.Generic;

using TalviNia;
using TalviNia.Tags;

using UnityEngine;

using online.common;
using online.common.services.healthcheck;
using online.common.services.photon;

using Lornetro;

public class RateAppPopupScreen : BlackcombScreen, IPopUpManager
{
	[RagTag("TitleLabel")]
	private UILabel titleLabel;
	[RagTag("DescLabel")]
	private UILabel descriptionLabel;
	[RagTag("Button1Label")]
	private UILabel button1Label;
	[RagTag("Button2Label")]
	private UILabel button2Label;
	
	private Action button1Callback;
	private Action button2Callback;

	/// <summary>
	/// Chooses what Escape does: -1 ignores it, 0 acts as Button1 and 1 acts as Button2.
	/// </summary>
	private int backButtonTriggersCallback = -1;

	private SettingsService LocalSettingsService
	{
		get
		{
			return BlackcombServiceLocator.Get<SettingsService>();
		}
	}

	private void Update()
	{
		if (IsOnTop && !IsTransitioning && Input.GetKeyDown(KeyCode.Escape) && backButtonTriggersCallback != -1)
		{
			if (backButtonTriggersCallback == 0)
			{
				OnButton1();
			}
			else if (backButtonTriggersCallback == 1)
			{
				OnButton2();
			}
		}
	}

	private void Start()
	{
		ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();

		LocalSettingsService.RatePopUpShown();

		titleLabel.enabled = true;
		titleLabel.text = LocManager.Instance.GetLocString(Strings.RATE_APP_POPUP_TITLE_LABEL);
		descriptionLabel.text = LocManager.Instance.GetLocString(Strings.RATE_APP_POPUP_DESCRIPTION_LABEL);
		button1Label.text = LocManager.Instance.GetLocString(Strings.RATE_APP_POPUP_BUTTON_1_LABEL);
		button2Label.text = LocManager.Instance.GetLocString(Strings.RATE_APP_POPUP_BUTTON_2_LABEL);
	}

	/// <summary>
	/// The popup is popped before the callback runs. The callback is then cleared so it fires only
	/// once.
	/// </summary>
	[RagTagButton("Button1")]
	public virtual void OnButton1()
	{
		if (!gameObject.activeSelf)
			return;

		LocalSettingsService.DisableRatePopUp();

		ScreenManager.Instance.PopScreen();

		if (button1Callback != null)
		{
			button1Callback.Invoke();
			button1Callback = null;
		}
	}

	[RagTagButton("Button2")]
	public virtual void OnButton2()
	{
		if (!gameObject.activeSelf)
			return;

		ScreenManager.Instance.PopScreen();

		// Store URLs come from the health check, keyed by the client type's name. If the map or
		// the entry is missing, the constant URL is used instead.
		Dictionary<string, StoreUrlData> storeUrls = BlackcombOnlineManager.Instance.Client.HealthcheckClient.HealthCheck.storeUrls ?? new Dictionary<string, StoreUrlData>();
		ClientType clientType = AppConfig.GetClientType();
		StoreUrlData clientStoreUrlData;
		storeUrls.TryGetValue(clientType.ToString(), out clientStoreUrlData);

		var storeUrl = clientStoreUrlData != null ? clientStoreUrlData.storeUrl : Strings.RATE_APP_POPUP_GOOGLE_PLAY_URL;

		UnityEngine.Application.OpenURL(storeUrl);

		LocalSettingsService.DisableRatePopUp();
	}

	public override void OnPop()
	{
		ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
		base.OnPop();
	}

	public void SetCloseAction(Action action)
	{
		button1Callback = action;
	}

	/// <summary>
	/// The key is ignored, and every request returns the same show action.
	/// </summary>
	public Action GetOpenAction(string key)
	{
		return PopupHelper.ShowRateUsPopUp;	
	}
}
