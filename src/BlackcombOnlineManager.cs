using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.match;
using blackcomb.common.versioning;
using common.x.tinyjson;
using DisplayedErrorCodes;
using static JalleMex.ResourceLoader;
using JalleMex;
using DordaLia;
using online.client.bootstrap;
using online.client.cache;
using online.client.services;
using online.client.services.cms;
using online.client.services.cms.imagelib;
using online.client.services.cms.imagelib.atlasing;
using online.client.services.eventschedule;
using online.client.services.itemtx;
using online.common;
using online.common.services.dailyrewards;
using online.common.services.gifting;
using online.common.services.healthcheck;
using online.common.services.itemtx;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Gifting;
using UnityEngine;
using online.common.services.photon;

/// <summary>
/// Online manager.
/// 
/// This is the central controller scriptable object for online.  It will handle the integration with
/// HTTP and AUTHX, and maintain the login information.
/// 
/// </summary>
public class BlackcombOnlineManager : GameAccountManager {
	
	private readonly IServiceLogger logger = new UnityHttpLogger();

	private UnityHttpProvider unityHttpProvider;

	private Action<string> OnHealthFailed;
	
	#region methods

	/// <summary>
	/// Creates or find the instance specific to the game.  All fields need to be non-null prior to any other
	/// method calls, as this function serves also the initialization needs.
	/// </summary>
	/// <returns>The create.</returns>
	public static BlackcombOnlineManager Create(UnityHttpProvider httpProvider) {
        if (_instance == null) {
            GameObject tmp = new GameObject(BlackcombOnlineManager.GetName());
            NFDontDestroyOnLoadObjects.AddObject(tmp);
            _instance = tmp.AddComponent<BlackcombOnlineManager>();
            NFDontDestroyOnLoadObjects.AddObject(_instance);
        }
        BlackcombOnlineManager manager = _instance;
		manager.unityHttpProvider = httpProvider;
		return manager;
	}

	/// <summary>
	/// Specific to BC, should conform to BC needs from online MAJOR
	/// This is a new function that was defined in the GameAccountManager
	/// This function is what was being called when we called Instance
	/// This now works on all platforms
	/// </summary>
	public static bool DoesExist {
		get {
			return _instance != null;
		}
	}

	/// <summary>
	/// Gets the instance specific to the game.  All fields need to be non-null prior to any other
	/// method calls.
	/// </summary>
	/// <value>The instance.</value>
	public static BlackcombOnlineManager Instance {
		get {
			return _instance;
		}
	}

	private void OnDestroy() {
		if (_instance != null &&
			_instance == this) {
			_instance = null;
		}
	}

    private static BlackcombOnlineManager _instance = null;
	
	/// <summary>
	/// The client for API interactions, which also holds partially the state.
	/// </summary>
	/// <value>The client.</value>
	public BlackcombClient Client {
		get;
		private set;
	}
	
	/// <summary>
	/// The factory that contains common http request parameters.
	/// </summary>
	/// <value>The request factory.</value>
	public RequestFactory RequestFactory {
		get;
		private set;
	}
	
	/// <summary>
	/// The current core server URL.
	/// </summary>
	/// <value>The server URL.</value>
	public string serverUrl {
		get;
		private set;
	}

	/// <summary>
	/// Gets the asset bundles directories.
	/// </summary>
	/// <returns>The asset bundles directories.</returns>
	public string[] GetAssetBundlesDirectories() {
        string cdns = Client.HealthcheckClient.HealthCheck.CDNs;
        if (!string.IsNullOrEmpty(cdns)) {
            string[] directories = cdns.Split(';');
            for (int i = 0; i < directories.Length; ++i) {
                directories[i] = string.Format(BlackcombUrlTemplates.ASSET_BUNDLE_CDN, directories[i]);
            }
            return directories;
        }

        string cdn = Client.HealthcheckClient.HealthCheck.CDN;
        if (string.IsNullOrEmpty(cdn)) {
			// When backend sends the empty string
			return new string[] { string.Format(BlackcombUrlTemplates.ASSET_BUNDLE, GetServerUrl()) };
		}

		return new string[] { string.Format(BlackcombUrlTemplates.ASSET_BUNDLE_CDN, cdn) };
	}

	/// <summary>
	/// Gets the manifest directory.
	/// </summary>
	/// <returns>The manifest directory.</returns>
	public string GetManifestDirectory() {
        return string.Format(BlackcombUrlTemplates.ASSET_MANIFEST, GetServerUrl());
	}
	
	/// <summary>
	/// Gets or sets the latest daily rewards response for when the screen gets pushed.
	/// </summary>
	/// <value>The latest daily rewards response.</value>
	public StartDailyRewardsResponse LatestDailyRewardsResponse {
		get; 
		private set;
	}
	
	/// <summary>
	/// Gets the daily rewards response for when the screen gets pushed.
	/// </summary>
	public void SetDailyRewardsResponse(StartDailyRewardsResponse response) {
		LatestDailyRewardsResponse = response;
	}
	
	/// <summary>
	/// The social points to award after an online match (currently only friends games).
	/// </summary>
	/// <value>The social points reward.</value>
	public List<SocialPointsDto> SocialPointsReward {
		get;
		private set;
	}
	
	/// <summary>
	/// Sets the social points to award after an online match (currently only friends games).
	/// </summary>
	/// <param name="reward">Reward.</param>
	public void SetSocialPointsReward(List<SocialPointsDto> reward) {
		SocialPointsReward = reward;
	}

	private common.x.persistence.AntiTamperPlayerPrefPersistor playerPrefs;
	private string playerPrefsUserId;

	/// <summary>
	/// The local preferences of the logged in user.
	/// </summary>
	public common.x.persistence.AntiTamperPlayerPrefPersistor PlayerPrefs {
		get {
			if (playerPrefs == null || playerPrefsUserId != LoginUserId) {
				long userId;
				playerPrefsUserId = LoginUserId;
				long.TryParse(playerPrefsUserId, out userId);
				playerPrefs = new common.x.persistence.AntiTamperPlayerPrefPersistor(userId);
			}
			return playerPrefs;
		}
	}

	/// <summary>
	/// The in-app purchases of the item shop, as the start response gave them.
	/// </summary>
	public online.common.services.iap.PurchaseItemTxDTO[] ItemShopIaps {
		get;
		private set;
	}

	/// <summary>
	/// Merges the receipts the server's data sync reports into the local user data.
	/// </summary>
	/// <returns>Whether the server misses some of the local receipts, so that the local data goes to it.</returns>
	private bool ApplyDataSync(Dictionary<string, string> dataSyncResult) {
		List<string> serverReceipts = new List<string>();
		string receiptsJson;
		if (dataSyncResult.TryGetValue("receipts", out receiptsJson) && !string.IsNullOrEmpty(receiptsJson)) {
			serverReceipts = JSON.Load(receiptsJson).Make<List<string>>() ?? serverReceipts;
		}
		if (UserData.receipts == null) {
			UserData.receipts = new List<string>();
		}
		bool serverMissesData = UserData.receipts.Exists(receipt => !serverReceipts.Contains(receipt));
		foreach (string receipt in serverReceipts) {
			if (!UserData.receipts.Contains(receipt)) {
				UserData.receipts.Add(receipt);
			}
		}
		return serverMissesData;
	}

	public override string GetServerUrl() {
        return ServerSelector.SelectedServerUrl;
	}

	/// <summary>
	/// Builds the request factory and the client, then initializes the account manager with the client services.
	/// </summary>
	public override void Initialize() {
		string url = GetServerUrl();
		serverUrl = url;
		RequestFactory = new RequestFactory(TalviNia.Analytics.LeanplumManager.GetDeviceID(), ClientTypes.ForThisBuild,
		                                    GetThisClientVersion(), url, unityHttpProvider, logger, UseHttps.Url, null, null);
		RequestFactory.AddFailureHandler(GlobalFailureHandler);
		RequestFactory.OnServerVersionChange = OnServerVersionChangeHandler;

		BinarySearchAtlasMakerFactory atlasMakerFactory = new BinarySearchAtlasMakerFactory();
		AtlasGroupConfig atlasConfig = new AtlasGroupConfig(atlasMakerFactory);
		atlasConfig.AtlasPageSize = Singleton<DeviceQualityManager>.Instance.LowMemoryDevice() ? 512 : 1024;
		atlasConfig.Border = 0;
		atlasConfig.DownScaleShift = Singleton<DeviceQualityManager>.Instance.LowMemoryDevice() ? 1 : 0;
		atlasConfig.FixLimit = 90f;
		IAtlasBuilderFactory atlasBuilderFactory = new GARLETORAtlasMakerLegacyWrapperFactory(gameObject, atlasConfig);
		DefaultScheduleProvider scheduleProvider = new DefaultScheduleProvider();

		Client = new BlackcombClient(RequestFactory, atlasBuilderFactory, Application.persistentDataPath,
		                             ExceptionMonitor.Instance, scheduleProvider);
		GiftingController giftingController = new GiftingController(RequestFactory, Client.ItemTxClient, 0f);
		Initialize(Client.AccountsClient, Client.HealthcheckClient, Client.SocialClient, Client.RelationClient,
		           Client.InvitationClient, giftingController, Client.ImageLibClient, Client.LeaderboardsClient);

		EscrowResults = new List<BlackcombMatchEndResponse>();
		DataVersionProvider = new BlackDataVersionProvider(string.Empty);
		onLoginSuccess += resp => ConnectChat(resp.userId, resp.sessionToken);
	}

	// Photon's id of the game's chat application; the build's key is not shipped with the code.
	public const string PhotonChatAppId = "PHOTON_CHAT_APP_ID_PLACEHOLDER";
	private const int ChatServiceTickDelayMs = 15;

	public PhotonChatClient ChatClient { get; private set; }

	// What other players send the player over the chat reaches its handlers here.
	public PhotonMessageHandler ChatMessageHandler { get; private set; }

	/// <summary>
	/// Connects the logged-in player to Photon chat, which authenticates the player by the session token.
	/// </summary>
	public void ConnectChat(string userId, string sessionToken) {
		if (ChatClient != null) {
			ChatClient.Disconnect();
		}
		ChatMessageHandler = new PhotonMessageHandler();
		ChatClient = new PhotonChatClient(PhotonChatAppId, GetThisClientVersion(), new PhotonChatMessageVerifier(ChatMessageHandler),
		                                  ChatMessageHandler, new PhotonChatUserFilter(), PhotonServiceTickerFactory.MakeServiceTicker(ChatServiceTickDelayMs));
		ChatClient.Connect(userId, sessionToken);
	}

	/// <summary>
	/// Handles server errors (500 and 417) by clearing the local cache and restarting the login.
	/// </summary>
	private bool GlobalFailureHandler(IRequestInfo failedRequest, int reason, string description) {
		bool serverError = failedRequest.HttpStatusCode == 500 || failedRequest.HttpStatusCode == 417;
		if (!serverError) {
			return false;
		}

		if (!ScreenManager.Instance.InputEnabled) {
			ScreenManager.Instance.EnableInput();
		}
		ScreenManager.Instance.PopAllScreens(false);
		ScreenManager.Instance
			.PushScreen<GenericPopupOne>()
			.Fill("", "", () => {
				ClearLocalCache();
				Singleton<BlackcombLoginFlow>.Instance.InitiatiateLoginProcess();
			}, false, false);
		return false;
	}
		
	public void ClearLocalCache() {
		List<string> filePaths = System.IO.Directory.GetFileSystemEntries(Application.persistentDataPath).ToList<string>();

		// Nothing to do.
		if (!filePaths.Any()) {
			return;
		}
			
		foreach (string path in filePaths) {
			// This is the only check needed because ClientCache is the only thing persisted currently.
			// History issues.
			if (!path.Contains("ClientCache.json") && !path.Contains(BlackcombUrlTemplates.USER_ID_PLAYERPREF_KEY)) {
				FileAttributes attr = System.IO.File.GetAttributes(path);

				if ((attr & FileAttributes.Directory) == FileAttributes.Directory) {
					System.IO.Directory.Delete(path, true);
				} else {
					System.IO.File.Delete(path);
				}
			}
		}
	}

	/// <summary>
	/// Clears any served app caches, then restarts the app.
	/// </summary>
	public void OnServerVersionChangeHandler() {
		BlackcombScreenManager.PopAllScreensAndOverlays ();

        Coroutine resetAppCoroutine = null;
        BlackcombTutorialManager tutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
		if (tutorialManager.IsTutorialActive) {
			tutorialManager.IsEnabled = false;
			resetAppCoroutine = StartCoroutine(ResetAppCoroutine());
		}

        string title = string.Empty;
        string button = I18n.Missing;
        if (LocManager.Exists) {
            button = LocManager.Instance.GetLocString(LocID.GLOBAL_OK);
        }
        if (button == LocID.GLOBAL_OK) {
            button = I18n.Ok;
        }
        if (LocManager.Exists) {
            title = LocManager.Instance.GetLocString(LocID.LOC_REFRESH_SCREEN_TITLE);
        }

        if (string.IsNullOrEmpty(title) || title == I18n.Missing) {
            title = I18n.ErrorTitle;

            switch (Application.systemLanguage) {
                case SystemLanguage.French:
                    title = I18n.ErrorTitleFrench;
                    button = I18n.OkFrench;
                    break;

                case SystemLanguage.Italian:
                    title = I18n.ErrorTitleItalian;
                    button = I18n.OkItalian;
                    break;

                case SystemLanguage.German:
                    title = I18n.ErrorTitleGerman;
                    button = I18n.OkGerman;
                    break;

                case SystemLanguage.Spanish:
                    title = I18n.ErrorTitleSpanish;
                    button = I18n.OkSpanish;
                    break;

                case SystemLanguage.Portuguese:
                    title = I18n.ErrorTitlePortuguese;
                    button = I18n.OkPortuguese;
                    break;
            }
        }

        // InGamePopUp
        ScreenManager.Instance
            .PushScreen<GenericPopupOne>()
            .FillTemp(title, button, () => {
                    if (resetAppCoroutine != null) {
                        StopCoroutine(resetAppCoroutine);
                    }

                    Utility.GameFlowHelpers.ResetApp();
                });
        ScreenManager.Instance.EnableInput();
	}

    public IEnumerator ResetAppCoroutine() {
        yield return new WaitForSeconds(5f);
        Utility.GameFlowHelpers.ResetApp();
    }

    public bool InventoryDataCheck() {
        ItemTxClient itemTxClient = Client.ItemTxClient;

        bool valid = true;
        Dictionary<long, List<long>> duplicateProblems = new Dictionary<long, List<long>>(0);
        Dictionary<long, ItemInstanceDTO> itemInstances = new Dictionary<long, ItemInstanceDTO>();
        foreach (long userSlotId in itemTxClient.userItemSlotCache.Keys) {
            bool getOut = true;
            List<ItemInstanceDTO> itemInstancesFromSlot = itemTxClient.GetItemInstancesFromSlotNo(userSlotId);
            foreach (ItemInstanceDTO instance in itemInstancesFromSlot) {
                if (itemInstances.ContainsKey(instance.itemSlotSequence)) {
                    getOut = false;
                } else {
                    itemInstances.Add(instance.itemSlotSequence, instance);
                }
            }
            itemInstances.Clear();

            if (!getOut) {
                valid = false;
                List<long> dupes = 
                    itemInstancesFromSlot
                        .GroupBy(x => x.itemSlotSequence)
                        .Where(x => x.Count() > 1)
                        .SelectMany(x => x)
                        .Select(x => x.id)
                        .ToList();
                duplicateProblems[userSlotId] = dupes;

                BlackcombAnalytics analytics = 
                    Singleton<TalviNia.Analytics.LeanplumManager>.Instance.GetComponent<BlackcombAnalytics>();
                if (analytics != null) {
                    string logStr = string.Format("Duplicate item slot (userslot,{0},account,{1})", userSlotId, StoredUserId);
                    analytics.ReportException(logStr, Environment.StackTrace);
                }
            }
        }

        if (duplicateProblems.Count > 0) {
            StringBuilder message = new StringBuilder();
            message.Append("dupeCheck User ID: ").Append(StoredUserId).Append("\n");
            foreach (KeyValuePair<long, List<long>> kp in duplicateProblems) {
                ItemSlotDTO itemSlot = itemTxClient.userItemSlotCache[kp.Key];
                message
                    .Append("userItemSlot (ID")
                    .Append(itemSlot.id)
                    .Append(" name ")
                    .Append(itemSlot.name ?? String.Empty)
                    .Append(") has")
                    .Append(JSON.Dump(kp.Value, EncodeOptions.NoTypeHints));
            }

            ExceptionMonitor.Report(message.ToString(), 0);
            ExceptionMonitor.Instance.LoadAndReportExceptions();
        }

        return valid;
    }

	public void CheckServerHealth(Action<string> onHealthFailed) {
		this.OnHealthFailed = onHealthFailed;
		ServerHealthCheck(null, null);
	}

	public string GetThisClientVersion() {
		return PlatformInfo.GetVersion();
	}

	public string GetDepotCode() {
        if (_cachedDepotCode == null) {
            using(LoadingAirLock airLock = new LoadingAirLock(AssetBundleManager.FULL_DATA_ASSET)) {
                TextAsset depotCodeAsset = airLock.GetAsset(BlackcombUrlTemplates.DEPOT_CODE_ASSET) as TextAsset;
                if (depotCodeAsset == null) {
                    _cachedDepotCode = "";
                } else {
                    _cachedDepotCode = string.Copy(depotCodeAsset.text);
                }
            }
        }
        return _cachedDepotCode;
	}
    private static string _cachedDepotCode = null;

    protected override void ReinitializeGame() {
        Utility.GameFlowHelpers.ResetApp(true);
    }

    protected override void OnCheckHealthSucceeded(HealthCheckResponse resp) {
		ClientSupport clientSupport = (ClientSupport)Enum.Parse(typeof(ClientSupport), resp.clientSupport);
		switch (clientSupport) {
		case ClientSupport.Ok:
			break;
			
		// can only differentiate beyond the status message.
		case ClientSupport.ErrorClientTypeNotSupported:
			if (OnHealthFailed != null) {
				OnHealthFailed.Invoke(ClientSupport.ErrorClientTypeNotSupported.ToString());
			}
			break;
			
		case ClientSupport.ErrorClientTypeUnrecognized:
			if (OnHealthFailed != null) {
				OnHealthFailed.Invoke(ClientSupport.ErrorClientTypeUnrecognized.ToString());
			}
			break;
			
		case ClientSupport.NeedsUpgrade:
			if (OnHealthFailed != null) {
				OnHealthFailed.Invoke(ClientSupport.NeedsUpgrade.ToString());
			}
			break;
		}
	}

	protected override bool OnCheckHealthFailure(IRequestInfo failedRequest, int reason,
	                                                    string description, Action<ApplicationCode> onFailure) {
		// allow the check health failure to run.
		bool handled = base.OnCheckHealthFailure(failedRequest, reason, description, onFailure);

		if (OnHealthFailed != null) {
			OnHealthFailed.Invoke(ClientSupport.Invalid.ToString());
		}

		return handled;
	}

	/// <summary>
	/// Stages a login event.  After the core services is initialized, do the AUTHX login.
	/// </summary>
	/// <param name="onLogin">the callback action.</param>
    /// <param name="onLoginFailed">action on failure.</param>
	public void Login(Action<string, bool> onLogin,
                      Action<ApplicationCode> onLoginFailed) {
		this.onLogin += onLogin;
		this.onLoginFailed += onLoginFailed;
		
		base.Login(null, null);
	}
	
	private void OnGiftingSuccess(SendCollectIgnoreResponse resp) {
	}
	
	private bool OnGiftingFailed(IRequestInfo failedRequest, int reason, string description) {
		return false;
	}
	
	/// <summary>
	/// Finish the server sync activity. 
	/// True if a server sync is already in progress as we cannot allow multiple server syncs in progress.
	/// </summary>
	public bool ServerSyncInProgress {
		get;
		private set;
	}
	
    public void HandleServerError(ApplicationCode errorCode = ApplicationCode.None) {
        if (IsErrorCodeDeleteCache(errorCode)) {
			DeleteItemInstanceCache();
		}
    }

    public static bool IsErrorCodeDeleteCache(ApplicationCode errorCode) {
        return errorCode != ApplicationCode.HttpClientError && errorCode != ApplicationCode.HttpClientUnknownError;
    }

    /// <summary>
    /// Deletes the itemInstance and instanceVersion entry from the client cache.
    /// </summary>
    public void DeleteItemInstanceCache() {
        ClientCache clientCache = Client.ClientCache;
        Dictionary<string, string> clientCacheHash = clientCache.LoadCacheHash() ?? new Dictionary<string,string>();
		
        clientCacheHash[BlackcombUrlTemplates.ITEMINSTANCE_CACHE] = string.Empty;
        clientCacheHash[BlackcombUrlTemplates.ITEMINSTANCE_VERSION] = string.Empty;
        clientCache.SaveCacheHash(clientCacheHash);
    }

	/// <summary>
	/// If we should do a server sync in any way
	/// data changes sync when you return to the start screen
	/// </summary>
	public bool ShouldDoServerSync() {
        return ((Client.DateTimeProvider.UtcNow - Client.ServicesClient.LastSyncTime).TotalMinutes > MinTimeBetweenSyncsInMinutes);
	}

	/// <summary>
	/// If there's no data version changes, doesn't pull anything.  If there are, or the time is right,
	/// get all of the server start data.  And if there's an IAP being served the iap should be available in user data.
	/// </summary>
	public IEnumerator DoServerSync() {
        if ((Client.DateTimeProvider.UtcNow - Client.ServicesClient.LastSyncTime).TotalMinutes >= MinTimeBetweenSyncsInMinutes) {
            ScreenManager.Instance.DisableInput();
			ScreenManager.Instance.PushScreen<BentoLoadingScreen>();
			ServerSyncInProgress = true;
			
			// Check data versions
			bool healthcheckComplete = false;
			Client.HealthcheckClient.CheckServerHealth(ClientTypes.ForThisBuild, ThisClientVersion, StoredUserId)
				.WithSuccessHandler(resp => {
					healthcheckComplete = true;
					if (resp.clientSupport != ClientSupport.Ok.ToString()) {
						ScreenManager.Instance.EnableInput();
						ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
						if (resp.clientSupport == ClientSupport.NeedsUpgrade.ToString()) {
							Utility.GameFlowHelpers.VersionMismatch();
						}
					}
				}).WithFailureHandler((failedReq, desc, reason) => {
					ServerSyncInProgress = false;
					ScreenManager.Instance.EnableInput();
					ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
					healthcheckComplete = true;
					string message = LocManager.Instance.GetLocString(I18n.ERROR_INITIALIZING_GAMEPART1);
					string reset = LocManager.Instance.GetLocString(I18n.GENERAL_RESET_APP);
					DisplayedErrors errors = new DisplayedErrors(CommonDisplayOnlyErrors.DEO.G0008);
					ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(message + errors.GetString(DEC.SSYNC0), reset,
					                                                              Utility.GameFlowHelpers.ResetApp);
					return true;
				}).Execute(120);
			
			while(healthcheckComplete == false) {
                yield return null;
			}
			
			if (HealthcheckClient.HealthCheck.clientSupport != ClientSupport.Ok.ToString()) {
				// This is handled during the main menu check health
                ServerSyncInProgress = false;
				yield break;
			}
			
			// Check for data changes
			BlackcombStartRequestInput input = new BlackcombStartRequestInput {
                startIapReq = null,
				friendCount = FriendsList.Count,
				dataVersions = new LeanplumDataVersionProvider(Singleton<TalviNia.Analytics.LeanplumManager>.Instance).GetAllVersions(),
				dateTimeProvider = new DateTimeProvider(),
				serverDateTimeProvider = Client.ServerDateTimeProvider,
				errorRecovery = false,
				dataSync = true
			};
			
			Client.ServicesClient.Start(input)
				.WithSuccessHandler(resp => StartCoroutine(OnSyncSuccess(resp)))
				.WithFailureHandler((failedreq, desc, reason) => {
					ServerSyncInProgress = false;
				    string message = LocManager.Instance.GetLocString(I18n.ERROR_INITIALIZING_GAMEPART1);
				    string reset = LocManager.Instance.GetLocString(I18n.GENERAL_RESET_APP);
				    DisplayedErrors errors = new DisplayedErrors(CommonDisplayOnlyErrors.DEO.G0009);
				    ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(message + errors.GetString(DEC.SSYNC1), reset,
				                                                                  Utility.GameFlowHelpers.ResetApp);
					return true;
				}).Execute(120);
			
			while(ServerSyncInProgress) {
				yield return null;
			}
			
			ScreenManager.Instance.EnableInput();
			ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
		}
	}
	
	/// <summary>
	/// Handles the server sync success.  Any processing of the data or finishing of the server sync activity
	/// is done here.  Only start, which invokes server sync, invokes this.
	/// </summary>
	/// <returns>The sync success.</returns>
	/// <param name="resp"> start response.  has iaps, asset data.</param>
	private IEnumerator OnSyncSuccess(BlackcombStartResponse resp) {
        using (Benchmark b = new Benchmark("OnSyncSuccess()"))
        {
            b.Start();
            yield return null;
            b.MarkTime("1");
            // store some variables.
            ItemShopIaps = resp.iaps;

            yield return null;
            b.MarkTime("2");

            #region deprecated haven't been using leaderboard data for a while.
            if (resp.leaderboardData != null)
            {
                List<LeaderboardSubCategoryMasterStaticData> subCategories =
                    GameDataManager.GetScript<LeaderboardSubCategoryMasterStaticDataHolder>().GetSubCategoriesByCategory(
                        LeaderboardCategoryId.GlobalElo);
                foreach (LeaderboardSubCategoryMasterStaticData subCategory in subCategories)
                {
                    LeaderboardRealtimeItemData item = null;
                    item = resp.leaderboardData.FirstOrDefault(x => x.subCategoryId == subCategory.LeaderboardSubCategoryId &&
                        x.rankedRun == subCategory.IsRankedRun && RealTimeLeaderboardDataSource.NormalSlot.Equals(x.metricDate));
                    if (item != null)
                    {
                        LeaderboardsClient.CacheRowByID(item.subCategoryId, item.GetRowData());
                    }
                }
            }
            yield return null;
            b.MarkTime("3");
            #endregion deprecated haven't been using leaderboard data for a while.

            #region User Data
            // backend doesn't keep up with this and this is set emptyList on user data creation, so probably always null anyway.
            if (resp.userData.purchaseHistoryList != null)
            {
                if (UserData.receipts == null)
                {
                    UserData.receipts = new List<string>(resp.userData.purchaseHistoryList.Count);
                }

                foreach (string receipt in resp.userData.purchaseHistoryList)
                {
                    if (UserData.receipts.Contains(receipt) == false)
                    {
                        UserData.receipts.Add(receipt);
                    }
                }
            }
            yield return null;
            b.MarkTime("4");

            // transaction list is no longer used to invoke cheats anymore.  storedAssetData should still be filled
            // with the appropriate data because it still needs to be applied to the user data stuff.
            #endregion User Data

            #region  Local Storage
            Singleton<DordaLia.PersistenceManager>.Instance.WriteProperty(BlackcombUrlTemplates.DATA_VERSIONS, resp.dataVersions.JSONDumpString());
            yield return null;
            b.MarkTime("5");
            // Serialize these
            Singleton<DordaLia.PersistenceManager>.Instance.StartThreadPersistence();
            yield return null;
            b.MarkTime("6");
            #endregion Local Storage

            #region data updates
            if (resp.dataSyncResult != null)
            {
                bool callCheatsClient = ApplyDataSync(resp.dataSyncResult);

                if (callCheatsClient)
                {
                    Client.CheatClient.Execute(UserData.GetUpdatedScript(), SelectedEquipmentManager.GetUpdatedUsage(), string.Empty, true);
                }
            }
            yield return null;
            b.MarkTime("7");
            #endregion

            #region server location data
            // Process your location from server if available
            if (resp.location != null)
            {
                System.DateTime dateRequested = Client.DateTimeProvider.UtcNow;
                System.DateTime dateReceived = Client.ServerDateTimeProvider.UtcServerNow;

                online.common.services.location.LocationResult location = new online.common.services.location.LocationResult
                {
                    location =
                        new online.common.services.location.Location
                        {
                            latitude = resp.location.latitude,
                            longitude = resp.location.longitude
                        },
                    reqCompleted = dateRequested,
                    resCompleted = dateReceived,
                    errorCode = 0,
                    message = "ok"
                };
                online.client.services.location.LocationManager.Instance.ProcessLocationData(location);
            }
            yield return null;
            b.MarkTime("8");
            #endregion
        }
        ServerSyncInProgress = false;
	}
	#endregion methods

    public List<BlackcombMatchEndResponse> EscrowResults { get; private set; }
	
	private const int MinTimeBetweenSyncsInMinutes = 240;

    public IDataVersionProvider DataVersionProvider { get; private set; }

    public static void ResetStaticVariables() {
        _instance = null;
        _cachedDepotCode = null;
        GameAccountManager.ResetStaticVariables();
    }
}
