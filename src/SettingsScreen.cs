/*
 * Drives the settings screen: on Start, once async loading is done, it fills the volume sliders,
 * quality and language popups, notification toggles, version label and Google Play button state
 * from the SettingsService, and wires change callbacks. Volume changes reach the service as the
 * slider moves. Notification, quality and language choices are read back from the controls and
 * saved when the screen is popped. Choosing a different language selects it and restarts the app.
 * Button handlers open the redeem, reset, FAQ, terms and support-email flows; the email body
 * carries a JSON block of device, build and account data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LeanplumSDK;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Tags;
using Utility;
using online.common;
using online.client.bootstrap;
using Prime31;

public class SettingsScreen : UIScreen
{
	// Support Email
	private const string SUPPORT_EMAIL_STRING = "support@gamesupport.example";
	private const string SUPPORT_EMAIL_SUBJECT = "Game Support Mail";

	[RagTag("TitleLabel")]
	UILabel title = null;

	[RagTag("NameLabel")]
	UILabel userNameLabel = null;
	
	[RagTag("GameVersionLabel")]
	UILabel versionLabel = null;
	
	[RagTag("RHIDLabel")]
	UILabel rhidLabel = null;
	
	[RagTag("UserTexture")]
	UITexture userTexture = null;

	[RagTag("SFXSlider")]
	UISlider sfxSlider = null;
	
	[RagTag("MusicSlider")]
	UISlider musicSlider = null;

    [RagTag("PushNotificationSlider")]
    UISlider pushNotificationSlider = null;

	[RagTag("BattleNotificationSlider")]
	UISlider battleNotificationSlider = null;
	
	[RagTag("LanguageList")]
	UIPopupList languagePopUpList = null;
	
	[RagTag("QualityList")]
	UIPopupList qualityPopUpList = null;
	
	[RagTag("QualityBtnLabel")]
	UILabel qualityBtnLabel = null;
	
	[RagTag("LanguageBtnLabel")]
	UILabel languageBtnLabel = null;

	[RagTag("RoadhouseID")]
	UILabel roadhouseId = null;

	[RagTag("SettingsRoadhouseID")]
	UILabel settingsRoadhouseId = null;

	[RagTag("RedeemCode_Btn")]
	UIButton redeemCode_Btn = null;

	[RagTag("GPGS_Btn")]
	UIButton googlePlayBtn = null;

	[RagTag("GooglePlayBtnSpriteActive")]
	UISprite googlePlaySprite = null;

	[RagTag("GooglePlayAchievementBtnSpriteActive")]
	UITexture googlePlayAchievemenetSprite = null;

	private SettingsService settingsService;
	/// <summary>
	/// Keys are the enum names, such as "EN"; they form the "language.{code}" localization keys for
	/// the popup items.
	/// </summary>
	private Dictionary<string, LanguageCode> languageCodesMap;

    public SettingsScreen()
        : base()
    {
        this.languageCodesMap = new Dictionary<string, LanguageCode>();
    }

	void Awake()
	{
		// Runs before Start, so the service is already set when the Set* methods read from it.
		settingsService = BlackcombServiceLocator.Get<SettingsService>();
		// The login user ID is substituted for the "id" placeholder in the localized string.
		settingsRoadhouseId.text = LocManager.Instance.GetSubstitutedLocString("screen.settings.facebookconnectedid", new string[] { "id" }, new object[] { GameAccountManager.Instance.LoginUserId.ToString() }, true);	
	}

	void Start()
	{
		// Wait until non-critical assets are loaded
		if(AsyncLoader.Complete)
		{
			// If AsyncLoader is not complete, Start leaves every control unpopulated and without
			// change callbacks.
			SetVolumeSettings();
			SetQualitySettings();
			SetLanguageSettings();
			SetBattleNotification();
			SetPushNotification();
			SetVersionLabel();
			SetAccountState();
			SetSocialAccountsState();
		}
	}

	private void SetVolumeSettings()
	{
		sfxSlider.value = settingsService.SfxVol;
		sfxSlider.onChange.Add( new EventDelegate( new EventDelegate.Callback( OnSFXVolumeChange ) ) );
		
		musicSlider.value = settingsService.MusicVol;
		musicSlider.onChange.Add( new EventDelegate( new EventDelegate.Callback( OnMusicVolumeChange ) ) );
	}

	private void SetQualitySettings()
	{
		Array values = Enum.GetValues( typeof( SettingsService.QUALITY ) );
		foreach( object value in values )
		{
			if(value != null)
			{
				// Each item shows the localized name and carries the enum value as data, which
				// SaveSettings later casts back.
				qualityPopUpList.AddItem( LocManager.Instance.GetLocString( "screen.settings.quality." + value.ToString() ), (SettingsService.QUALITY)value );
			}
		}
		// Selection is made by localized text, so it only matches an item if the key resolves to
		// the same text used in AddItem.
		qualityPopUpList.value = LocManager.Instance.GetLocString("screen.settings.quality." + settingsService.Quality.ToString());
		qualityBtnLabel.text = LocManager.Instance.GetLocString("screen.settings.quality." + settingsService.Quality.ToString());
		// The listener is added after the initial value is set, which is why the button label is
		// filled by hand on the line above.
		qualityPopUpList.onChange.Add( new EventDelegate( new EventDelegate.Callback( OnQualitySettingsChange ) ) );
	}

	private void SetBattleNotification()
	{
		if(battleNotificationSlider != null)
		{
			// Maps the boolean to the slider ends, 1 for on and 0 for off.
			battleNotificationSlider.value = settingsService.BattleNotifications ? 1 : 0;
		}
	}

	private void SetPushNotification()
	{
		if(pushNotificationSlider != null)
		{
			pushNotificationSlider.value = settingsService.PushNotifications ? 1 : 0;
		}
	}

	private void SetLanguageSettings()
	{
		// Clearing first keeps the Add calls from throwing on a duplicate key if this runs more
		// than once.
		languageCodesMap.Clear();
		languageCodesMap.Add(LanguageCode.EN.ToString(), LanguageCode.EN);
		languageCodesMap.Add(LanguageCode.FR.ToString(), LanguageCode.FR);
		languageCodesMap.Add(LanguageCode.IT.ToString(), LanguageCode.IT);
		languageCodesMap.Add(LanguageCode.DE.ToString(), LanguageCode.DE);
		languageCodesMap.Add(LanguageCode.SP.ToString(), LanguageCode.SP);
		languageCodesMap.Add(LanguageCode.PT.ToString(), LanguageCode.PT);
		languageCodesMap.Add(LanguageCode.JA.ToString(), LanguageCode.JA);
		languageCodesMap.Add(LanguageCode.RU.ToString(), LanguageCode.RU);
		
		foreach(KeyValuePair<string, LanguageCode> langPair in languageCodesMap)
		{
			languagePopUpList.AddItem( LocManager.Instance.GetLocString( string.Format("language.{0}", langPair.Key) ), langPair.Value );
		}
		// The listener is added before the value is assigned, so if the popup reports that
		// assignment as a change, OnLanguageChanged runs and, finding the language unchanged, only
		// refreshes the button label.
		languagePopUpList.onChange.Add( new EventDelegate( new EventDelegate.Callback( OnLanguageChanged ) ) );
		languagePopUpList.value = LocManager.Instance.GetLocString(string.Format("language.{0}", LocManager.Instance.currentLanguageCode.ToString()));
	}

    public void SetVersionLabel()
    {
        versionLabel.text = VersionLabel.GetVersionText(); 
    }

    public void SetAccountState()
    {
	}

	private void UpdateGPGSColor()
	{
		// Grey marks the Google Play buttons as signed out and white as signed in.
		if(!Social.localUser.authenticated)
        {
			this.googlePlaySprite.color = Color.grey;
			this.googlePlayAchievemenetSprite.color = Color.grey;
		}
		else
		{
			this.googlePlaySprite.color = Color.white;
			this.googlePlayAchievemenetSprite.color = Color.white;
		}
	}

    public void SetSocialAccountsState()
    {
        this.googlePlayBtn.gameObject.SetActive(true);
		UpdateGPGSColor();
    }
	
	[RagTagButton("RedeemCode_Btn")]
	public void OnRedeemCodeBtn()
	{
		// With an overflowed inventory the user is offered a jump to the inventory instead of the
		// redeem screen.
		if( InventoryTools.IsOverflowed ) 
		{
			PopupHelper.ShowOverflowPopup( GoToInventory, "screen.overflow.settings.extrainfo" );
		} 
		else 
		{
			ScreenManager.Instance.PushScreen<RedeemCodeScreen>();
		}
	}
	
	private void GoToInventory()
	{
		// Reuses an inventory screen already on the stack by popping everything above it, rather
		// than opening a second one.
		if(ScreenManager.Instance.StackContains<InventoryScreen>()) 
		{
			ScreenManager.Instance.PopAllScreensAbove<InventoryScreen>();
		} 
        else 
		{
			ScreenTransitioner.Instance.TransitionToMainScreen<InventoryScreen>( new InventoryScreenPayload() { playerType = PlayerType.LocalPlayer }, true );
		}
	}
	
	[RagTagButton("TermsOfService_Btn")]
	public void OnTermsOfServiceBtn()
	{
		Application.OpenURL( LocManager.Instance.GetLocString("wildfire.account.terms") );
	}
	
	[RagTagButton("ResetGame_Btn")]
	public void OnResetCodeBtn()
	{
		GenericPopupTwo popup = ScreenManager.Instance.PushScreen<GenericPopupTwo>();
		popup.Fill(
			"screen.settings.resetconfrim.title", 
			"screen.settings.resetconfrim.subhead", 
			"label.are.you.sure", 
			null, 
			"button.confirm", 
			GameFlowHelpers.ResetGame
		);
	}
	
	[RagTagButton("FAQ_Btn")]
	public void OnFAQBtn()
	{
		Application.OpenURL(LocManager.Instance.GetLocString("wildfire.faq"));
	}

	[RagTagButton("Support_Email_Btn")]
	public void OnSendSupportEmailBtn()
	{
		// Gather Feedback Data
		Dictionary<string, object> block = new Dictionary<string,object>();
		GetFeedbackBlock(block);
		
		string blockString = LeanplumSDK.MiniJSON.Json.Serialize(block);
		// Leading blank lines leave room above the data for the user's own message.
		blockString = "\n\n\n\nFeedback Data:\n\n" + blockString;

		// Prefill Subject|Message
		ShowEmail(SUPPORT_EMAIL_STRING, SUPPORT_EMAIL_SUBJECT, blockString);
	}
	
	public void Update()
	{
		// Escape also covers the Android back key; the IsOnTop check keeps a popup opened over
		// this screen from closing it.
		if(Input.GetKeyDown(KeyCode.Escape) && IsOnTop)
		{
			OnCloseButton();
		}
	}
	
	[RagTagButton("CloseButton")]
	public void OnCloseButton()
	{
		// Guards against popping twice while a transition is in progress or after the object is
		// deactivated.
		if(!gameObject.activeSelf || IsTransitioning)
		{
			return;
		}
		
		ScreenManager.Instance.PopScreen();
	}
	
	private void OnSFXVolumeChange()
	{
		// Volume is pushed to the service at once, unlike the other settings, which are only
		// written in SaveSettings.
		settingsService.SfxVol = sfxSlider.value;
	}
	
	private void OnMusicVolumeChange()
	{
		settingsService.MusicVol = musicSlider.value;
	}
	
	private void OnQualitySettingsChange()
	{
		// data holds the QUALITY enum, so its name becomes the key suffix.
		qualityBtnLabel.text = LocManager.Instance.GetLocString("screen.settings.quality." + qualityPopUpList.data);
	}

	private void OnLanguageChanged()
	{
		// For example, choosing FR builds the key "language.FR".
		languageBtnLabel.text = LocManager.Instance.GetLocString( string.Format( "language.{0}", (LanguageCode)languagePopUpList.data ) );
		if( LocManager.Instance.currentLanguageCode != (LanguageCode)languagePopUpList.data )
		{
			// Have to restart the app for a language change
			LocManager.Instance.SelectLanguage((LanguageCode)languagePopUpList.data);
			// Runs only when the chosen code differs from the current one, so re-selecting the
			// active language never restarts.
			GameFlowHelpers.ResetApp();
		}
	}

	public override void OnPop()
	{
		// Settings are saved before the base pop; if saving throws, the exception leaves OnPop
		// before base.OnPop runs.
		SaveSettings();
		base.OnPop();
	}

	private void SaveSettings()
	{
		try
		{
			if(settingsService != null)
			{
				if(battleNotificationSlider != null)
				{
					// Only exactly 1 counts as on; a slider left at 0.5 is saved as off.
					settingsService.BattleNotifications = battleNotificationSlider.value == 1;
				}

				if(pushNotificationSlider != null)
				{
					settingsService.PushNotifications = pushNotificationSlider.value == 1;
					// Applies the push setting to local notifications right away as well as
					// storing it.
					Singleton<NotificationService>.Instance.SetLocalNotifications(settingsService.PushNotifications);
				}

				if(qualityPopUpList.data != null)
				{
					// A null data means no item is selected, and the stored value is left as it
					// was.
					settingsService.Quality = (SettingsService.QUALITY)qualityPopUpList.data;
				}

				if(languagePopUpList.data != null)
				{
					settingsService.Language = (LanguageCode)languagePopUpList.data;
				}
				
				 settingsService.SaveSettings();
			}
		}
		catch(Exception e)
		{
			// Any failure is rethrown as InvalidOperationException with the original message
			// appended.
			throw new InvalidOperationException("SettingsScreen:OnDestroy: Couldn't save settings."+e.Message);
		}
	}

	public static void GetFeedbackBlock(IDictionary<string, object> block)
	{
		try
		{
			// Each key is written in order, so on an exception the entries set before it stay in
			// the block next to the stack trace.
			block["networkStatus"] = Application.internetReachability;
			block["deviceID"] = LeanplumManager.GetDeviceID();
			block["deviceModel"] = SystemInfo.deviceModel;
			block["graphicsDeviceName"] = SystemInfo.graphicsDeviceName;
			block["graphicsDeviceVendor"] = SystemInfo.graphicsDeviceVendor;
			block["graphicsDeviceVersion"] = SystemInfo.graphicsDeviceVersion;
			block["maxTextureSize"] = SystemInfo.maxTextureSize;
			block["graphicsMemorySize"] = SystemInfo.graphicsMemorySize;
			block["operatingSystem"] = SystemInfo.operatingSystem;
			block["processorType"] = SystemInfo.processorType;
			block["systemMemorySize"] = SystemInfo.systemMemorySize;

			block["VersionName"] = PlatformInfo.VersionName();
			block["VersionCode"] = PlatformInfo.VersionCode();
			block["VersionSource"] = PlatformInfo.VersionSource();
			
			// Env/Client
			block["Environment"] = EnvironmentTypes.ForThisBuild;
			block["Client"] = ClientTypes.ForThisBuild;
			
			// Local time, formatted with the current culture.
			block["eventTime"] = DateTime.Now.ToString();
			
			// GAMEACCOUNT
			GameAccountManager instance = GameAccountManager.Instance;
			if(instance != null)
			{
				block["serverUrl"] = GameAccountManager.Instance.GetServerUrl();
				block["clientVersion"] = GameAccountManager.Instance.ThisClientVersion;
				block["installID"] = GameAccountManager.Instance.StoredUserId;
				online.common.services.accounts.LoginResponse loginResponse = GameAccountManager.Instance.AccountsClient.loginResponse;
				if(loginResponse != null)
				{
					// Added only once a login response exists.
					block["roadHouseID"] = loginResponse.userId;
				}
			}

			BlackcombAnalytics blackcombAnalytics = Singleton<LeanplumManager>.Instance.gameObject.GetComponent<BlackcombAnalytics>();
			if(blackcombAnalytics != null)
			{
				// Any lifetime spend above zero reports "HasPaid"; zero reports "NoPay", and a
				// missing component reports "NotInit".
				block["IAPStatus"] = blackcombAnalytics.LifetimeSpend > 0 ? "HasPaid" : "NoPay" ;
			}
			else
			{
				block["IAPStatus"] = "NotInit";
			}
		}
		catch(System.Exception e)
		{
			try
			{
				// The inner try discards a failure to write the trace so this method never throws.
				block["GetFeedbackBlock.Exception"] = e.StackTrace;
			}
			catch(System.Exception)
			{
			}
		}
	}

	public static void ShowEmail(string to, string subject, string body, string path = null)
	{
		// A null or empty path is passed as an empty string.
		EtceteraAndroid.showEmailComposer(to, subject, body, true, string.IsNullOrEmpty(path) ? string.Empty : path);
	}

	[RagTagButton("GooglePlayBtn")]
	public void ToggleSocialAccount()
	{
		if(Social.localUser.authenticated)
		{
			SocialLoginHelper.LogOut();
		}
		else
		{
			// Authentication reports back through OnAuthenticate, which recolors the buttons on
			// success.
			SocialLoginHelper.Authenticate(OnAuthenticate, true);
		}
		
		// Reflects the sign-in state at this moment; after a sign-in request it may still show
		// grey until OnAuthenticate runs.
		UpdateGPGSColor();
	}

	[RagTagButton("GooglePlayAchBtn")]
	public void ShowAchievements()
	{
		if(Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			SocialLoginHelper.Authenticate(OnAuthenticate, true);
		}
	}

	public void OnAuthenticate(bool success)
	{
		// A failed sign-in leaves the colors unchanged.
		if(success)
		{
			UpdateGPGSColor();
		}
	}
}
