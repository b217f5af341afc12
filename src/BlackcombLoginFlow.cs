/*
 * Runs a player's login, account switch and logout through BlackcombOnlineManager, then sends the
 * game start request and stores what it returns. Event handlers keep the bLoggingIn and bLoggedIn
 * flags current; a switch or a logout also wipes the inventory cache directory, and a switch then
 * runs the BlackcombStart coroutine. BlackcombStart waits for LeanplumManager, builds a
 * BlackcombStartRequestInput from its variables and sends it. On success, item transaction and
 * quest data are saved on two worker threads while a coroutine polls their completion flags: any
 * save error clears the related cache entries and restarts BlackcombStart, otherwise finished
 * matches are applied from escrow before SequencedStartSuccess runs. Failures show a popup whose
 * OK button retries the login with the callbacks stored earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using online.client;
using online.client.bootstrap;
using online.client.cache;
using online.client.services.healthcheck;
using online.client.services.iap;
using online.client.services.cms.imagelib;
using online.common.services.accounts;
using online.common.services.iap;
using online.common.services.itemtx;
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.common.services;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Store;
using Lornetro.Events;
using blackcomb.common.services.match;
using blackcomb.common.services.quest;
using GARLETOR;
using online.common.services.photon;

public partial class BlackcombLoginFlow : Singleton<BlackcombLoginFlow> 
{
	//----------------------------  PUBLIC PROPERTIES

	public bool    Ready { get { return bLoggedIn; } }
	/// <summary>
	/// True from the moment InitiatiateLoginProcess or an account switch begins until login
	/// success, login failure or the start request settles it.
	/// </summary>
	public bool    IsLoggingIn { get { return bLoggingIn; } }
	/// <summary>
	/// Cleared at the top of every InitiatiateLoginProcess call, including one that returns early
	/// because a login is already running.
	/// </summary>
	public bool    IsStartCallCompleted { get; private set; }

	/// <summary>
	/// Set by StartAndWaitForIAPManager once IAPManager reports Initialized.
	/// </summary>
	public bool 	AreIAPImagesLoaded { get { return bAreIAPImagesLoaded; } }
	/// <summary>
	/// True only while StartAndWaitForIAPManager is waiting for LeanplumManager and IAPManager.
	/// </summary>
	public bool    	WaitingForIAPImagesToLoad { get { return bWaitingForIAPImagesToLoad; } }

	//----------------------------  PRIVATE MEMBERS
	private	bool  bLoggedIn						= false;
	private bool  bLoggingIn					= false;
	private bool  bAreIAPImagesLoaded			= false;
	private bool  bWaitingForIAPImagesToLoad	= false;
	/// <summary>
	/// Set false on each exit of OnBentoSocialInitializeAllHandler and when the matching social
	/// wrapper reports a login.
	/// </summary>
	private bool isWaitingForSocialWrapper;
	/// <summary>
	/// Set by the item transaction worker thread in HandleStartSucceeded; WaitForThreads polls this
	/// flag together with _questStartThreadCompleted and resets both.
	/// </summary>
	private bool _startItemTxThreadCompleted;
	/// <summary>
	/// Set by the quest worker thread in HandleStartSucceeded, after its error string has been
	/// assigned.
	/// </summary>
	private bool _questStartThreadCompleted;

	/// <summary>
	/// Describes whether login progress has already been updated.
	/// </summary>
	private bool loginProgressAlreadyReported = false;

	/// <summary>
	/// Stored by InitiatiateLoginProcess. BlackcombStart invokes it right after the start request
	/// is dispatched, before its result arrives.
	/// </summary>
	System.Action onLoginSucceed;

	/// <summary>
	/// Invoked with false by HandleOnLoginFailed. It is kept here so RetryLoginProcess can pass it
	/// to the next attempt.
	/// </summary>
	System.Action<bool> onLoginFail;

	public System.Action onPlayerStartSucceed;

	/// <summary>
	/// Clears the static singleton state for this type through the Singleton base.
	/// </summary>
	public static void ResetStaticVariables()
	{
		Singleton<BlackcombLoginFlow>.SingletonResetStaticVariables();
	}

	/// <summary>
	/// Switch failures are routed to the same handler as login failures, so both show the retry
	/// popup.
	/// </summary>
	private void Start()
	{
		BlackcombOnlineManager.Instance.onLoginSuccess += HandleOnLoginSucceeded;
		BlackcombOnlineManager.Instance.onLoginFailed += HandleOnLoginFailed;
		BlackcombOnlineManager.Instance.onSwitchSuccess += HandleOnAccountSwitchSuccess;
		BlackcombOnlineManager.Instance.onSwitchFailure += HandleOnLoginFailed;
		BlackcombOnlineManager.Instance.onLogoutSuccess += HandleOnLogoutSucceeded;
		BlackcombOnlineManager.Instance.onLogoutFailure += HandleOnLogoutFailed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unsubscribing is skipped when either manager no longer exists.
		if (BlackcombOnlineManager.DoesExist && GameAccountManager.Exists)
		{
			BlackcombOnlineManager.Instance.onLoginSuccess -= HandleOnLoginSucceeded;
			BlackcombOnlineManager.Instance.onLoginFailed -= HandleOnLoginFailed;
			BlackcombOnlineManager.Instance.onSwitchSuccess -= HandleOnAccountSwitchSuccess;
			BlackcombOnlineManager.Instance.onSwitchFailure -= HandleOnLoginFailed;
			BlackcombOnlineManager.Instance.onLogoutSuccess -= HandleOnLogoutSucceeded;
			BlackcombOnlineManager.Instance.onLogoutFailure -= HandleOnLogoutFailed;
		}
	}

	public void InitiatiateLoginProcess()
	{
		// Passing nulls clears any callbacks stored by an earlier call.
		InitiatiateLoginProcess(null, null);
	}
	
	public void InitiatiateLoginProcess(System.Action onLoginSucceed, System.Action<bool> onLoginFail)
	{
		// Reset before the re-entry guard, so even an ignored call clears it.
		IsStartCallCompleted = false;

		// A second call during a login is ignored, and its callbacks are dropped in favour of the
		// first call's.
		if(bLoggingIn)
		{
			return;
		}

		// Must run before bLoggedIn is cleared, because PrepareForLogin tears down the previous
		// session only when bLoggedIn is still true.
		PrepareForLogin();
		bLoggingIn	= true;
		bLoggedIn	= false;

		// Stored so the failure handler, BlackcombStart and RetryLoginProcess can reach them
		// later.
		this.onLoginSucceed = onLoginSucceed;
		this.onLoginFail = onLoginFail;

		((GameAccountManager)BlackcombOnlineManager.Instance).Login(null, null);
	}


	/// <summary>
	/// Callback for a successful "Switch Account" (link account) response
	/// </summary>
	/// <param name="resp"></param>
	private void HandleOnAccountSwitchSuccess(LoginResponse resp)
	{
		OnScreenDebugLog.Log("---------- Begin SwitchAccount callback ON USER --" + resp.userId, OnScreenDebugLog.Channel.Default);

		// The social UI is completed only once, and only when the account is linked with the
		// social wrapper.
		if (GameAccountManager.Instance.IsLinkedWithWrapper() && !BentoSocialUI.IsLoginComplete)
		{
			BentoSocialUI.SocialLoginComplete(resp.user.displayName);
		}

		// Stays in the logging-in state because BlackcombStart still has to run; BlackcombStart
		// sets bLoggedIn to true afterwards.
		bLoggingIn	= true;
		bLoggedIn	= false;

			// Starts LeanplumManager for the new user only when it is neither initialized nor
			// initializing; BlackcombStart waits for it to finish.
			if (!Singleton<LeanplumManager>.Exists || (!(Singleton<LeanplumManager>.Instance.initialized || Singleton<LeanplumManager>.Instance.initializing)))
			{ 		
				var gameLoader = GameObject.FindObjectOfType<GameLoader>(); 		
				StartCoroutine(gameLoader.StartAndWaitForLeanPlum(resp.userId));
				
			}

		// Deletes the directory recursively and recreates it empty, so the next user's cache
		// starts from an empty folder.
		string	cachePath	= BlackcombOnlineManager.Instance.Client.InventoryCachePath;

		if(System.IO.Directory.Exists(cachePath))
		{
			System.IO.Directory.Delete(cachePath, true);
		}
		System.IO.Directory.CreateDirectory(cachePath);

		// Runs after the directory exists again, so the cache can write into it.
		BlackcombOnlineManager.Instance.Client.ClientCache.OnUserLogin(resp);
		
		// Runs the full start sequence without error recovery.
		StartCoroutine(BlackcombStart(false));
	}

	/// <summary>
	/// A plain login marks the player as logged in immediately; unlike a switch, this handler does
	/// not run BlackcombStart.
	/// </summary>
	private void HandleOnLoginSucceeded(LoginResponse resp)
	{
		OnScreenDebugLog.Log("---------- Begin Login callback ON USER --" + resp.userId, OnScreenDebugLog.Channel.Default);

		if (GameAccountManager.Instance.IsLinkedWithWrapper() && !BentoSocialUI.IsLoginComplete)
		{
			BentoSocialUI.SocialLoginComplete(resp.user.displayName);
		}

		bLoggingIn	= false;
		bLoggedIn	= true;
		BlackcombOnlineManager.Instance.Client.ClientCache.OnUserLogin(resp);
	}

	/// <summary>
	/// Handles both login and switch failures. appCode is not used, and bLoggedIn is left
	/// unchanged.
	/// </summary>
	private void HandleOnLoginFailed(online.common.ApplicationCode appCode)
	{
		bLoggingIn	= false;
            
		// The one-key overload wires the popup's OK button to RetryLoginProcess.
		ShowLoginFlowErrorDialog(AuthenticatePhotonClientResponse.StopAllConnections("", 5487));
		if (onLoginFail != null)
			onLoginFail(false);

	}

	private void HandleOnLogoutSucceeded(LoginResponse resp)
	{
		// Logout events are ignored unless a session is active.
		if (bLoggedIn == false)
		{
			return;
		}


		// The social logout and the preference reset run only for this result; the cache reset and
		// flag clearing below run for any result.
		if (resp.result == AuthenticatePhotonClientResponse.StopAllConnections("", 9217))
		{
			BentoSocialUI.SocialLogoutComplete();

			LogoutSequence();
		}

		string	cachePath	= BlackcombOnlineManager.Instance.Client.InventoryCachePath;

		if(System.IO.Directory.Exists(cachePath))
		{
			System.IO.Directory.Delete(cachePath, true);
		}
		System.IO.Directory.CreateDirectory(cachePath);

		bLoggingIn	= false;
		bLoggedIn	= false;
	}

	private void LogoutSequence ()
	{
		// GetInt returns 0 for this key when it is absent; the next read defaults to 1.
		int playerEndocrine = PlayerPrefs.GetInt(AuthenticatePhotonClientResponse.StopAllConnections("", 7729));
		int sfxVolume = PlayerPrefs.GetInt(AuthenticatePhotonClientResponse.StopAllConnections("", 6437), 1);

		// DeleteAll wipes every preference, so the two values read above are written back
		// afterwards.
		PlayerPrefs.DeleteAll ();

		PlayerPrefs.SetInt(AuthenticatePhotonClientResponse.StopAllConnections("", 8170), playerEndocrine);
		PlayerPrefs.SetInt(AuthenticatePhotonClientResponse.StopAllConnections("", 6965), sfxVolume);
		AutoplayManager.autoPlayEnabled = false;
		PlayerPrefs.Save();

		LandingScreen screen = ScreenManager.Instance.GetScreenInstance<LandingScreen>();
		// When the landing screen is already showing, no loading overlay is pushed.
		if (screen != null && screen.isActiveAndEnabled)
		{
			return;
		}
		
		ScreenManager.Instance.ShowScreenOverlay<LoadingScreen>(null);
	}
    
	/// <summary>
	/// Ends the previous session only when one is active, then moves to the landing screen unless
	/// the active scene has the named value or a landing screen is already on the stack.
	/// </summary>
	private void PrepareForLogin ()
	{
		if (bLoggedIn)
		{
			BentoSocial.Logout ();
			BentoSocial.Disconnect ();
			ServiceLocator.Get<BlackcombTutorialManager> ().ClearUnsentCompletedTutorials ();
			PlayerPrefs.DeleteKey(AuthenticatePhotonClientResponse.StopAllConnections("", 6638));
			AutoplayManager.autoPlayEnabled = false;
			PlayerPrefs.Save ();
		}
		
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != AuthenticatePhotonClientResponse.StopAllConnections("", 8717) && !ScreenManager.Instance.StackContains<LandingScreen>())
		{
			Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<LandingScreen>();
		}
	
	}

	private void HandleOnLogoutFailed(online.common.ApplicationCode appCode)
	{
	}

	public IEnumerator BlackcombStart(bool runErrorRecovery = false)
	{
		// Polls once per frame until LeanplumManager exists and is initialized, because every
		// value below is read from its variables.
		while (!LeanplumManager.Exists || !LeanplumManager.Instance.initialized)
			yield return null;

		// Each variable holds a comma-separated list. An empty value still splits into one empty
		// entry.
		var questSkullDefs = LeanplumManager.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 7241) ).valueString.Split(new[] { ',' });
		var startIAPRequestConsumables = LeanplumManager.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 8020) ).valueString;
		var distinctTimeDefIds = LeanplumManager.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 9497)).valueString.Split(new[] { ',' });
		var interstitialCatalogDefIds = LeanplumManager.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 6608)).valueString.Split(new[] { ',' });
		var IAPValueCatalogsIds = LeanplumManager.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 7667)).valueString.Split(new[] { ',' });
		var mysteryBoxCatalogDefIds = LeanplumManager.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("", 7222)).valueString.Split(new[] { ',' });

		// Merges all the lists into one array for the IAP request. For example, "a,b" plus "c"
		// plus "d" gives ["a","b","c","d"].
		questSkullDefs = questSkullDefs.Concat(distinctTimeDefIds).ToArray();
		questSkullDefs = questSkullDefs.Concat(IAPValueCatalogsIds).ToArray();
		questSkullDefs = questSkullDefs.Concat(mysteryBoxCatalogDefIds).ToArray();
		questSkullDefs = questSkullDefs.Concat(interstitialCatalogDefIds).ToArray();

		// The friend count is sampled once, when the request is built.
		int startfriendCount = BlackcombOnlineManager.Instance.FriendsList.Count;

		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 6103), OnScreenDebugLog.Channel.Default);
		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 7346), OnScreenDebugLog.Channel.Default);

		var StartIAPRequest = IAPManager.getStartIapSystemRequest(startIAPRequestConsumables, questSkullDefs, null, string.Empty );
		var serverDTProvider = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider;
		var dtProvider = new DateTimeProvider();

		// Matches still held in escrow on disk are sent as unfinished; the server's
		// finishedMatches are later handled by ProcessEscrow.
		var escrows = BlackcombOnlineManager.Instance.Client.MatchClient.LoadEscrow();

		var dataVersionProvider = new LeanplumDataVersionProvider( LeanplumManager.Instance );
		var inputs = new BlackcombStartRequestInput
		{
			startIapReq = StartIAPRequest,
			friendCount = startfriendCount,
			dataVersions = dataVersionProvider.GetAllVersions(),
			dateTimeProvider = dtProvider,
			serverDateTimeProvider = serverDTProvider,
			errorRecovery = runErrorRecovery,
			dataSync = false,
			unfinishedMatches = escrows.ToList()
		};

		// Timing started here is stopped in HandleStartSucceeded or HandleStartFailed.
		TalviNia.Benchmark.StartSimple(AuthenticatePhotonClientResponse.StopAllConnections("", 5397));

		// Execute dispatches the request without waiting, so the lines below run before either
		// handler is called.
		BlackcombOnlineManager.Instance.Client.ServicesClient.Start(inputs)
			.WithSuccessHandler(HandleStartSucceeded)
			.WithFailureHandler(HandleStartFailed)
			.Execute();

		// The caller's success callback fires at dispatch time, not when the start request
		// succeeds.
		if (onLoginSucceed != null)
			onLoginSucceed();
		BlackcombOnlineManager.Instance.Client.QuestClient.InvalidateCachedSkullCount();

		// Set regardless of the request outcome; HandleStartFailed clears both flags if the
		// request fails.
		bLoggingIn 	= false;
		bLoggedIn 	= true;

		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 8694), OnScreenDebugLog.Channel.Default);
	}

	/// <summary>
	/// Checks once per frame until both worker threads have finished. It resets both flags before
	/// calling completed, so the next round starts clean, and completed runs on the main thread.
	/// </summary>
	private IEnumerator WaitForThreads(Action completed)
	{
		while (!(_startItemTxThreadCompleted && _questStartThreadCompleted))
		{
			yield return null;
		}

		_startItemTxThreadCompleted = false;
		_questStartThreadCompleted = false;
		completed();
	}

	private void HandleStartSucceeded(BlackcombStartResponse resp)
	{
		TalviNia.Benchmark.StopSimple(AuthenticatePhotonClientResponse.StopAllConnections("", 5076));

		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 6125), OnScreenDebugLog.Channel.Default);

		TalviNia.Benchmark.StartSimple(AuthenticatePhotonClientResponse.StopAllConnections("", 6044));

		// Reset before the threads start, so a true value left from an earlier round cannot
		// release WaitForThreads early.
		_startItemTxThreadCompleted = false;
		_questStartThreadCompleted = false;

		// Written inside the thread closure and read only after both completion flags are true.
		string startItemTxError = string.Empty;
		Thread itemTxessStartThread = new Thread(() =>
		{
			startItemTxError = SaveItemTxStartResponse(resp);
			_startItemTxThreadCompleted = true;
		});

		string startQuestSystemError = string.Empty;
		Thread questStartThread = new Thread(() =>
		{
			startQuestSystemError = SaveQuestSystemData(resp.startQuestSystemResponse);
			_questStartThreadCompleted = true;
		});

		// The two threads run at the same time; one saves item transaction data and the other
		// saves quest data.
		itemTxessStartThread.Start();
		questStartThread.Start();

		StartCoroutine(WaitForThreads(() =>
		{
			TalviNia.Benchmark.StopSimple(AuthenticatePhotonClientResponse.StopAllConnections("", 7343));

			// The error text includes the exception, so the DTO type names it contains decide
			// which cache entries are deleted. For example, a message naming only ItemDefDTO
			// deletes only the second entry.
			if (String.IsNullOrEmpty(startItemTxError) == false)
			{
				ClientCache cache = BlackcombOnlineManager.Instance.Client.ClientCache;
				if (startItemTxError.Contains(typeof(ItemInstanceDTO).Name))
				{
					cache.DeleteEntry(AuthenticatePhotonClientResponse.StopAllConnections("", 7281));
				}
				if (startItemTxError.Contains(typeof(ItemDefDTO).Name))
				{
					cache.DeleteEntry(AuthenticatePhotonClientResponse.StopAllConnections("", 5795));

				}

				ExceptionMonitor.Report(startItemTxError);
			}

			if (String.IsNullOrEmpty(startQuestSystemError) == false)
			{
				// Clears the quest client's disk cache and deletes one more entry through a new
				// ClientCache built for the stored user id and the inventory cache path.
				BlackcombOnlineManager.Instance.Client.QuestClient.DeleteCacheEntriesFromDisk();

				ClientCache cache = new ClientCache(BlackcombOnlineManager.Instance.StoredUserId, BlackcombOnlineManager.Instance.Client.InventoryCachePath, ExceptionMonitor.Instance);
				cache.DeleteEntry(AuthenticatePhotonClientResponse.StopAllConnections("", 9075));

				ExceptionMonitor.Report(startQuestSystemError);
			}

			// Any error restarts the start sequence from BlackcombStart, which waits for
			// LeanplumManager again and sends a new request.
			if ((String.IsNullOrEmpty(startItemTxError) == false) || (String.IsNullOrEmpty(startQuestSystemError) == false))
			{
				StartCoroutine(BlackcombStart(false)); 
				return;
			}

			// Finished matches are applied before SequencedStartSuccess receives the response.
			ProcessEscrow(resp.finishedMatches);

			StartCoroutine(SequencedStartSuccess(resp));
		}));
	}

	/// <summary>
	/// Runs on a worker thread. It returns an empty string on success; on an exception it returns
	/// the exception type name and the full exception text, joined by fixed strings.
	/// </summary>
	private string SaveItemTxStartResponse(BlackcombStartResponse resp)
	{
		string errorMessage = string.Empty;
		try
		{
			BlackcombOnlineManager.Instance.Client.ItemTxClient.CacheItemTxData(resp.startItemTxResponse);
			BlackcombOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(resp.recoveryResult);

		}
		catch(System.Exception e)
		{
			errorMessage = new StringBuilder()
				.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 9197))
				.Append(e.GetType().Name)
				.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 9336))
				.Append(e)
				.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 9463))
				.ToString();
		}

		return errorMessage;
	}

	/// <summary>
	/// Works the same way as SaveItemTxStartResponse, for quest data.
	/// </summary>
	private string SaveQuestSystemData(StartBlackcombQuestClientResponse resp)
	{
		string errorMessage = string.Empty;
		try
		{
			BlackcombOnlineManager.Instance.Client.QuestClient.Start(resp);
		}
		catch (System.Exception e)
		{
			errorMessage = new StringBuilder()
				.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 7662))
				.Append(e.GetType().Name)
				.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 9344))
				.Append(e)
				.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 9402))
				.ToString();
		}
		return errorMessage;
	}
	
	private void ProcessEscrow(IList<BlackcombMatchEndResponse> finishedMatches)
	{
		using (TalviNia.Benchmark.Start(AuthenticatePhotonClientResponse.StopAllConnections("", 9103)))
		{
			// With no finished matches, nothing happens, and EscrowResults is not cleared.
			if (finishedMatches.Count > 0)
			{
				// Keyed by matchId, so a repeated id on disk keeps only the last entry.
				var escrowOnDisk = new Dictionary<long, BlackcombMatchEndRequest>();
				var escrow = BlackcombOnlineManager.Instance.EscrowResults;
				escrow.Clear();
		
				try
				{
					BlackcombOnlineManager.Instance.Client.MatchClient.LoadEscrow().ForEach(x => escrowOnDisk[x.matchId] = x);
				}
				catch (Exception e)
				{
					// A load failure is reported at mid priority, and processing continues with an
					// empty dictionary.
					string msg = new StringBuilder()
						.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 8465))
						.Append(e.GetType().Name)
						.Append(AuthenticatePhotonClientResponse.StopAllConnections("", 5120))
						.Append(e)
						.ToString();
					ExceptionMonitor.Report(msg, LogPriority.mid);
				}

				// Matches are processed in ascending matchId order. Only a match with the named
				// result is added to EscrowResults and applied to the player, and its rewards are
				// applied only when present.
				foreach (var match in finishedMatches.OrderBy(x => x.matchId))
				{
				if (match.result == AuthenticatePhotonClientResponse.StopAllConnections("", 8576))
				{
					escrow.Add(match);
					if (match.rewards != null) {
						BlackcombOnlineManager.Instance.Client.ItemTxClient.UpdateUserCache(match.rewards);
					}
					BlackcombOnlineManager.Instance.Client.PlayerClient.Update(match.player);
				}

					 //Always remove the escrow item. Failed matches are considered dead.
					escrowOnDisk.Remove(match.matchId);
				}

			//Not mission critical, but write refreshed MatchEndRequests to disk, including deletion of successful ones.
				BlackcombOnlineManager.Instance.Client.MatchClient.UpdateEscrow(escrowOnDisk.Values.OrderBy(x => x.matchId).ToList());
			}
		}
	}

	/// <summary>
	/// Static, so it acts only when the singleton still exists. The numeric reason is converted to
	/// an ApplicationCode and shown in the popup next to the message, and the flags that
	/// BlackcombStart set are cleared.
	/// </summary>
	private static bool HandleStartFailed(IRequestInfo failedRequest, int reason, string description = null)
	{
		TalviNia.Benchmark.StopSimple(AuthenticatePhotonClientResponse.StopAllConnections("", 9837));
		
		if( Singleton<BlackcombLoginFlow>.Exists )
		{
			online.common.ApplicationCode	appCode	= reason.ToApplicationCode();
			Debug.LogError( AuthenticatePhotonClientResponse.StopAllConnections("", 7644) + appCode.ToString() );
			Singleton<BlackcombLoginFlow>.Instance.ShowLoginFlowErrorDialog(AuthenticatePhotonClientResponse.StopAllConnections("", 6512),appCode.ToString());
			Singleton<BlackcombLoginFlow>.Instance.bLoggedIn = false;
			Singleton<BlackcombLoginFlow>.Instance.bLoggingIn = false;
		}
        return( false );
	}
    
    private IEnumerator StartAndWaitForFyber()
	{
		// FyberStart recreates FyberManager; the loop then waits one frame at a time until it
		// reports initialized.
		FyberStart(GameAccountManager.Instance.LoginUserId.ToString());
		while (!Singleton<FyberManager>.Instance.initialized)
		{
    		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 5696), OnScreenDebugLog.Channel.Default);
    		yield return null;
		}

		// After Fyber starts, unused assets are unloaded and a garbage collection is forced.
		yield return JalleMex.ResourceLoader.UnloadUnusedAssetsAso();
        System.GC.Collect();
    }

    private IEnumerator StartAndWaitForIAPManager(BlackcombStartResponse resp)
    {
    	// The flags mark that loading is in progress until IAPManager reports Initialized.
    	bAreIAPImagesLoaded = false;
    	bWaitingForIAPImagesToLoad = true;

    	while (!Singleton<LeanplumManager>.Instance.initialized)
    	{
    		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 7383), OnScreenDebugLog.Channel.Default);
    		yield return null;
    	}

    	// Called only after LeanplumManager is initialized, and before polling
    	// IAPManager.Initialized.
    	IAPManagerStart(resp);

    	while (!Singleton<IAPManager>.Instance.Initialized)
    	{
    		OnScreenDebugLog.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 5299), OnScreenDebugLog.Channel.Default);
    		yield return null;
    	}

    	bWaitingForIAPImagesToLoad = false;
        bAreIAPImagesLoaded = true;

        yield break;
    }
    
	private void FyberStart(string userId)
	{
		// An existing FyberManager is destroyed, so every call initializes a fresh instance.
		if (Singleton<FyberManager>.Exists)
			Singleton<FyberManager>.Destroy();

		Singleton<FyberManager>.Create();

        // Set Fyber Keys based on user environment type
        string appKey = string.Empty;
        bool enableLogging = true;
        string secToken = string.Empty;

        // The three Prod values share one token and key pair; every other value, including Unknown
        // and any unlisted value, falls through to the other pair.
        switch (EnvironmentTypes.ForThisBuild)
        {
            case EnvironmentType.Prod:
            case EnvironmentType.Prod2:
            case EnvironmentType.Prod3:
                secToken = AuthenticatePhotonClientResponse.StopAllConnections("", 8530);
                appKey = AuthenticatePhotonClientResponse.StopAllConnections("", 6323);
                break;
            case EnvironmentType.Unknown:
            case EnvironmentType.Dev:
            case EnvironmentType.Test1:
            case EnvironmentType.Test2:
            case EnvironmentType.Test3:
            case EnvironmentType.Liveops:
            case EnvironmentType.Local:
            case EnvironmentType.Staging:
            case EnvironmentType.Load:
            case EnvironmentType.Content:
            case EnvironmentType.Tech:
            case EnvironmentType.nickDev:
            case EnvironmentType.romanDev:
            case EnvironmentType.poDev:
            case EnvironmentType.janiMacDev:
            case EnvironmentType.janiPcDev:
            case EnvironmentType.joyceDev:
            case EnvironmentType.lawrieDev:
            case EnvironmentType.igorDev:
            default:
                secToken = AuthenticatePhotonClientResponse.StopAllConnections("", 9951);
                appKey = AuthenticatePhotonClientResponse.StopAllConnections("", 5755);
                break;
        }

        Singleton<FyberManager>.Instance.Initialize(secToken, userId, appKey, enableLogging);
	}

	private void IAPManagerStart(BlackcombStartResponse resp)
	{
		var client = BlackcombOnlineManager.Instance.Client;
		var iapClient = client.IapClient;
		// Each purchase is first handled by PurchaseHandler and then announced on the EventBus as
		// OnPurchaseCompleted.
		Action<Transaction> HandlePurchaseCallback = x => 
		{
			PurchaseHandler.HandlePurchase(x);
			Singleton<EventBus>.Instance.Send(new OnPurchaseCompleted(x));
		};

		// The manager is created once and kept across scene loads.
		if (!Singleton<IAPManager>.Exists)
		{
			Singleton<IAPManager>.Create();
			DordaLia.NFDontDestroyOnLoadObjects.AddObject(Singleton<IAPManager>.Instance.gameObject);
		}

		// An already initialized manager is reinitialized with the same clients and handlers;
		// otherwise it is initialized for the first time.
		if( Singleton<IAPManager>.Instance.Initialized )
		{
			Singleton<IAPManager>.Instance.Reinitialize( iapClient, 
														 HandlePurchaseCallback, 
														 Lornetro.Store.BlackcombPurchaseHandler.HandlePurchaseSuccess,
														 Lornetro.Store.BlackcombPurchaseHandler.HandlePurchaseFailure,
														 HandleIAPInit,
														 resp.startIapSystemResponse,
														client.ItemTxClient,
														IAPManager.OnPurchaseCallbackState.Process,
														 null);
		}
		else
		{
			Singleton<IAPManager>.Instance.Initialize( iapClient, 
													   HandlePurchaseCallback, 
													   Lornetro.Store.BlackcombPurchaseHandler.HandlePurchaseSuccess,
													   Lornetro.Store.BlackcombPurchaseHandler.HandlePurchaseFailure,
													   HandleIAPInit,
													   resp.startIapSystemResponse,
													   client.ItemTxClient,
													   IAPManager.OnPurchaseCallbackState.Process, 
													   null,
													   null );
		}
	}

	public void HandleIAPInit(IAPManagerState state)
	{
		// Both store catalog lists are set from comma-separated LeanplumManager variables,
		// whatever the state.
		Singleton<IAPManager>.Instance.SetTabbedStoreCatalogs(LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", 9907)].valueString.Split(','));
		StoreHelper.SetPVPStoreCatalogs(LeanplumManager.variables[AuthenticatePhotonClientResponse.StopAllConnections("", 5770)].valueString.Split(','));
		switch( state )
		{
		case IAPManagerState.SUCCESS :
			break;
		case IAPManagerState.SUCCESS_WITH_ERRORS :
			break;
		case IAPManagerState.CRITICAL_ERROR : 
			break;
		}
	}

	private void ImagesLoaded(List<ImageLibClient.ImageCacheEntry> loadedImages)
	{
	}



	///////////////////////////////////////
	// Handle Login/Logout

	private void RetryLoginProcess()
	{
		// Retries with the callbacks stored by the previous call.
		InitiatiateLoginProcess(onLoginSucceed, onLoginFail);
	}

	private void ShowLoginFlowErrorDialog( string messageLocKey = "BS_UnknownError" )
	{
		ShowLoginFlowErrorDialog(messageLocKey, RetryLoginProcess, string.Empty );
	}

	private void ShowLoginFlowErrorDialog( string messageLocKey , string appCode )
	{
		ShowLoginFlowErrorDialog(messageLocKey, RetryLoginProcess, appCode );
	}

	private void ShowLoginFlowErrorDialog( string messageLocKey, System.Action onOK, string appCode = "" )
	{
		// A loading screen on top is removed first, so the popup is not hidden behind it.
		if (ScreenManager.Instance.GetTopScreen() is BentoLoadingScreen)
		{
			ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
		}
		// Without an app code, the popup receives the localization key. With one, it receives a
		// localized message followed by a separator and the code.
		if( string.IsNullOrEmpty(appCode) )
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill( messageLocKey, AuthenticatePhotonClientResponse.StopAllConnections("", 9749), onOK, false, false );
		}
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp( 
				TalviNia.LocManager.Instance.GetLocString( messageLocKey) + AuthenticatePhotonClientResponse.StopAllConnections("", 5282) + appCode,
				TalviNia.LocManager.Instance.GetLocString( AuthenticatePhotonClientResponse.StopAllConnections("", 6171) ),
				onOK,
				false,
				false
				);
		}
	}

	/// <summary>
	/// Called when all the Bento social networks have been initialized.
	/// </summary>
	private void OnBentoSocialInitializeAllHandler ()
	{
		socialWrapperType = BentoSocial.WrapperType.GooglePlay;

		// Returns early when the wrapper is GooglePlay or when social login should not be
		// attempted.
		if (socialWrapperType== BentoSocial.WrapperType.GooglePlay || SocialLoginHelper.ShouldAttemptSocialLogin == false)
		{
			isWaitingForSocialWrapper = false;
			return;
		}
		else
		{
			if (Social.localUser.authenticated)
			{
				isWaitingForSocialWrapper = false;
				return;
			}

			BentoSocialWrapper.onLoggedIn += HandleOnSocialNetworkLoggedIn;

			// Attempt a Silent Login:
			if (BentoSocial.Login(socialWrapperType))

			{
				isWaitingForSocialWrapper = false;
			}
			else
			{
				// Remove the event handler to avoid double calls
				BentoSocialWrapper.onLoggedIn -= HandleOnSocialNetworkLoggedIn;

				AuthData data = BentoSocial.GetAuthData(socialWrapperType);
				isWaitingForSocialWrapper = false;
				if (data != null)
				{
					HandleOnSocialNetworkLoggedIn(null, data.id);
				}
				else
				{
					HandleOnSocialNetworkLoggedIn(null, null);
				}
			}
		}
	}

	private void HandleOnSocialNetworkLoggedIn(BentoSocialWrapper wrapper, string accountID)
	{
		// Events from a wrapper of another type are ignored. A direct call with a null wrapper
		// neither unsubscribes nor changes the waiting flag.
		if (wrapper != null && wrapper.type != socialWrapperType)
		{
			return;
		}

		if (wrapper != null)
		{
			BentoSocialWrapper.onLoggedIn -= HandleOnSocialNetworkLoggedIn;
			isWaitingForSocialWrapper = false;
		}
	}
}
