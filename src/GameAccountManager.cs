/*
 * Every server call has the same shape: a request from one of the clients set by Initialize gets a
 * success handler and a failure handler, then Execute sends it. The handlers call the per-call
 * callback first and the matching public event after it. The account id and secret persist in
 * PlayerPrefs; StoreAccount writes them after each successful login or switch, and Login reads
 * them to choose between logging in and creating a user. The clients stay null until
 * Initialize(...) receives them, so that call must come before any request. Derived classes supply
 * the server address, the game restart and the health-check hooks.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.client.services.accounts;
using online.client.services.cms.imagelib;
using online.client.services.healthcheck;
using online.client.services.invitation;
using online.client.services.leaderboards;
using online.client.services.relation;
using online.client.services.social;
using online.common;
using online.common.services;
using online.common.services.accounts;
using online.common.services.healthcheck;
using online.common.services.social;
using TalviNia.Gifting;
using UnityEngine;

// Class: GameAccountManager
//
// The player's account on the game's server: logs in with the account kept
// on the device (or makes one), checks the server's health, switches to
// another account (by e-mail or by an external identity), links and unlinks
// external identities, and reports the player's friends. The game's online
// manager derives from it and builds its clients.
//
public class GameAccountManager : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs keys for the stored account; if one is renamed, the next Login finds nothing
	/// stored and creates a new user.
	/// </summary>
	private const string USER_ID_PREF = "GameAccountManager.userId";
	private const string ACCOUNT_SECRET_PREF = "GameAccountManager.accountSecret";

	/// <summary>
	/// Set by the first Awake only; Instance is null before any manager has awakened.
	/// </summary>
	private static GameAccountManager instance;

	public static GameAccountManager Instance
	{
		get { return instance; }
	}

	public static bool Exists
	{
		get { return instance != null; }
	}

	public static void ResetStaticVariables()
	{
		instance = null;
	}

	public event Action<string, bool> onLogin;
	public event Action<LoginResponse> onLoginSuccess;
	public event Action<ApplicationCode> onLoginFailed;
	public event Action<LoginResponse> onSwitchSuccess;
	public event Action<ApplicationCode> onSwitchFailure;
	public event Action<string, LinkExternalIdentityResponse> onLinkSucceeded;
	public event Action<ApplicationCode> onLinkFailed;
	public event Action<UnlinkExternalIdentityResponse> onUnlinkSuccess;
	public event Action onClientReportFriendsSuccess;
	public event Action<LoginResponse> onLogoutSuccess;
	public event Action<ApplicationCode> onLogoutFailure;

	public IAccountsClient AccountsClient { get; private set; }
	public IHealthCheckClient HealthcheckClient { get; private set; }
	public ISocialClient SocialClient { get; private set; }
	public IRelationClient RelationClient { get; private set; }
	public IInvitationClient InvitationClient { get; private set; }
	public GiftingController GiftingController { get; private set; }
	public ImageLibClient ImageLibClient { get; private set; }
	public ILeaderboardsClient LeaderboardsClient { get; private set; }

	// The friends the player's linked identities know who play the game.
	public List<ExternalIdentityDTO> FriendsList { get; private set; }

	public GameAccountManager()
	{
		// Created in the constructor, so FriendsList is not null even before any friends are
		// reported.
		FriendsList = new List<ExternalIdentityDTO>();
	}

	protected virtual void Awake()
	{
		if (instance == null)
		{
			// A manager that awakens later does not replace the first.
			instance = this;
		}
	}

	// The id of the account kept on this device ("" before the first login).
	public string StoredUserId
	{
		// Read from PlayerPrefs on every access, so it reflects the latest StoreAccount at once.
		get { return PlayerPrefs.GetString(USER_ID_PREF, string.Empty); }
	}

	public string LoginUserId
	{
		get
		{
			string id = StoredUserId;
			// Turns the stored empty string into null.
			return string.IsNullOrEmpty(id) ? null : id;
		}
	}

	public string LoginUserName
	{
		get
		{
			// Null until the accounts client exists and holds a login response with a user.
			LoginResponse login = AccountsClient != null ? AccountsClient.loginResponse : null;
			return login != null && login.user != null ? login.user.displayName : null;
		}
	}

	public string LoginUserEmail
	{
		get
		{
			LoginResponse login = AccountsClient != null ? AccountsClient.loginResponse : null;
			return login != null && login.user != null ? login.user.email : null;
		}
	}

	public string ThisClientVersion
	{
		get { return Application.version; }
	}

	// The name of the object that holds the manager.
	public static string GetName()
	{
		return "GameAccountManager";
	}

	// Starts the analytics and remote variables service for the user, and waits until it has started.
	public System.Collections.IEnumerator InitializeLeanPlum(string userId)
	{
		LeanplumVariablesInitializer.Initialize(userId);
		// Polls once per frame; if the service never reports itself initialized, the coroutine
		// never ends.
		while (!TalviNia.Analytics.LeanplumManager.Instance.initialized)
		{
			yield return null;
		}
	}

	// Ends the session on the server.
	public void Logout()
	{
		// Captured before the request, so onLogoutSuccess receives the response the session had
		// before it logged out.
		LoginResponse login = AccountsClient.loginResponse;
		AccountsClient.Logout()
			.WithSuccessHandler(() =>
			{
				if (onLogoutSuccess != null)
				{
					onLogoutSuccess(login);
				}
			})
			.WithFailureHandler((failedRequest, reason, description) =>
			{
				if (onLogoutFailure != null)
				{
					onLogoutFailure((ApplicationCode)reason);
				}
				return false;
			})
			.Execute();
	}

	public virtual string GetServerUrl()
	{
		// No server address unless a derived class supplies one.
		return string.Empty;
	}

	public virtual void Initialize()
	{
	}

	public void Initialize(IAccountsClient accountsClient, IHealthCheckClient healthcheckClient, ISocialClient socialClient,
	                       IRelationClient relationClient, IInvitationClient invitationClient, GiftingController giftingController,
	                       ImageLibClient imageLibClient, ILeaderboardsClient leaderboardsClient)
	{
		AccountsClient = accountsClient;
		HealthcheckClient = healthcheckClient;
		SocialClient = socialClient;
		RelationClient = relationClient;
		InvitationClient = invitationClient;
		GiftingController = giftingController;
		ImageLibClient = imageLibClient;
		LeaderboardsClient = leaderboardsClient;
	}

	// Restarts the game on another account's data.
	protected virtual void ReinitializeGame()
	{
	}

	#region Health

	public void ServerHealthCheck(Action<HealthCheckResponse> onSuccess, Action<ApplicationCode> onFailure)
	{
		// Sends this build's client type, the application version and the stored user id, which is
		// "" before the first login.
		HealthcheckClient.CheckServerHealth(ClientTypes.ForThisBuild, ThisClientVersion, StoredUserId)
			.WithSuccessHandler(resp =>
			{
				OnCheckHealthSucceeded(resp);
				if (onSuccess != null)
				{
					onSuccess(resp);
				}
			})
			.WithFailureHandler((failedRequest, reason, description) => OnCheckHealthFailure(failedRequest, reason, description, onFailure))
			.Execute();
	}

	protected virtual void OnCheckHealthSucceeded(HealthCheckResponse resp)
	{
	}

	/// <summary>
	/// The base logs the description, forwards the reason as an ApplicationCode and returns true;
	/// derived classes may change this.
	/// </summary>
	protected virtual bool OnCheckHealthFailure(IRequestInfo failedRequest, int reason, string description, Action<ApplicationCode> onFailure)
	{
		Debug.LogWarning("[GameAccountManager] health check failed: " + description);
		if (onFailure != null)
		{
			onFailure((ApplicationCode)reason);
		}
		return true;
	}

	#endregion

	#region Login

	// Logs in with the account kept on this device, or makes a new one.
	public void Login(Action<string, bool> onLogin, Action<ApplicationCode> onLoginFailed)
	{
		string userId = StoredUserId;
		string secret = PlayerPrefs.GetString(ACCOUNT_SECRET_PREF, string.Empty);
		// A new user is created when the id or the secret is missing, because logging back in
		// needs both.
		IServiceRequest<LoginResponse> request = string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(secret)
			? AccountsClient.CreateUser()
			: AccountsClient.Login(userId, secret);

		request
			.WithSuccessHandler(resp =>
			{
				// Stored before any callback runs, so a callback that reads StoredUserId already
				// sees the new account.
				StoreAccount(resp);
				if (onLogin != null)
				{
					// The bool is resp.created, which tells whether the server made the account in
					// this call.
					onLogin(resp.userId, resp.created);
				}
				// The parameters share names with the events, so "this." selects the events.
				if (this.onLogin != null)
				{
					this.onLogin(resp.userId, resp.created);
				}
				if (onLoginSuccess != null)
				{
					onLoginSuccess(resp);
				}
			})
			.WithFailureHandler((failedRequest, reason, description) =>
			{
				ApplicationCode code = (ApplicationCode)reason;
				if (onLoginFailed != null)
				{
					onLoginFailed(code);
				}
				if (this.onLoginFailed != null)
				{
					this.onLoginFailed(code);
				}
				return true;
			})
			.Execute();
	}

	private void StoreAccount(LoginResponse resp)
	{
		if (resp == null)
		{
			return;
		}
		// Empty fields keep the earlier stored value; a response without a secret leaves the old
		// secret in place.
		if (!string.IsNullOrEmpty(resp.userId))
		{
			PlayerPrefs.SetString(USER_ID_PREF, resp.userId);
		}
		if (!string.IsNullOrEmpty(resp.accountSecret))
		{
			PlayerPrefs.SetString(ACCOUNT_SECRET_PREF, resp.accountSecret);
		}
		// Writes the prefs to disk now instead of when the application quits.
		PlayerPrefs.Save();
	}

	public void GetUserByEmail(string email, string password, Action<GetUserResponse> onSuccess, Func<IRequestInfo, int, string, bool> onFailure)
	{
		AccountsClient.GetUserByEmail(email, password)
			.WithSuccessHandler(resp =>
			{
				if (onSuccess != null)
				{
					onSuccess(resp);
				}
			})
			.WithFailureHandler((failedRequest, reason, description) =>
			{
				// With no callback, the failure counts as handled (true); otherwise the callback's
				// result is returned.
				return onFailure == null || onFailure(failedRequest, reason, description);
			})
			.Execute();
	}

	public void SwitchAccountByEmail(string email, string password)
	{
		// No per-call callbacks: results arrive only through onSwitchSuccess and onSwitchFailure.
		Switch(AccountsClient.LoginByEmail(email, password), null, null);
	}

	public void SwitchAccountByExternalIdentityProvider(ExternalIdentityProvider provider, string id, string token,
	                                                    Action<LoginResponse> onSuccess = null, Action<ApplicationCode> onFailure = null)
	{
		ExternalAuthentication[] authentications = { new ExternalAuthentication { provider = provider.ToString(), uid = id, token = token } };
		// Logs in by the external identity alone; no stored id or secret is passed.
		Switch(AccountsClient.Login(null, null, authentications), onSuccess, onFailure);
	}

	private void Switch(IServiceRequest<LoginResponse> request, Action<LoginResponse> onSuccess, Action<ApplicationCode> onFailure)
	{
		request
			.WithSuccessHandler(resp =>
			{
				// A successful switch overwrites the stored id and secret, so the next Login on
				// this device uses the new account.
				StoreAccount(resp);
				if (onSuccess != null)
				{
					onSuccess(resp);
				}
				if (onSwitchSuccess != null)
				{
					onSwitchSuccess(resp);
				}
			})
			.WithFailureHandler((failedRequest, reason, description) =>
			{
				ApplicationCode code = (ApplicationCode)reason;
				if (onFailure != null)
				{
					onFailure(code);
				}
				if (onSwitchFailure != null)
				{
					onSwitchFailure(code);
				}
				return true;
			})
			.Execute();
	}

	#endregion

	#region External identities

	/// <summary>
	/// Maps a wrapper type to the provider string that identities carry; unmatched types give the
	/// name of ExternalIdentityProvider.Error.
	/// </summary>
	private static string ProviderOf(BentoSocial.WrapperType wrapperType)
	{
		switch (wrapperType)
		{
			case BentoSocial.WrapperType.Facebook: return ExternalIdentityProvider.Facebook.ToString();
			case BentoSocial.WrapperType.GameCenter: return ExternalIdentityProvider.GameCenter.ToString();
			case BentoSocial.WrapperType.GooglePlay: return ExternalIdentityProvider.GooglePlay.ToString();
			case BentoSocial.WrapperType.Steam: return ExternalIdentityProvider.Steam.ToString();
			case BentoSocial.WrapperType.RoadhouseSocial: return ExternalIdentityProvider.Roadhouse.ToString();
			default: return ExternalIdentityProvider.Error.ToString();
		}
	}

	private ExternalIdentityDTO[] ExternalIdentities
	{
		get { return AccountsClient != null ? AccountsClient.externalIdentities : null; }
	}

	// Whether the account is linked with the wrapper's identity (with any, when none is given).
	public bool IsLinkedWithWrapper(BentoSocial.WrapperType? wrapperType = null)
	{
		ExternalIdentityDTO[] identities = ExternalIdentities;
		if (identities == null)
		{
			return false;
		}
		foreach (ExternalIdentityDTO identity in identities)
		{
			// With no wrapper type, any non-null identity counts as linked; null entries are
			// skipped.
			if (identity != null && (wrapperType == null || identity.provider == ProviderOf(wrapperType.Value)))
			{
				return true;
			}
		}
		return false;
	}

	// Whether the wrapper's identity is logged in on this device and linked with the account.
	public bool IsValiedExternalIdentityLoggedIn(BentoSocial.WrapperType wrapperType)
	{
		// Both must hold: the wrapper reports a login on this device, and the account has an
		// identity from that provider.
		return BentoSocial.IsLoggedIn(wrapperType) && IsLinkedWithWrapper(wrapperType);
	}

	public void LinkAccount(BentoSocial.WrapperType wrapperType, string id, string token, bool allowMove,
	                        Action<LinkExternalIdentityResponse> onSuccess, Action<ApplicationCode> onFailure)
	{
		ExternalAuthentication[] authentications = { new ExternalAuthentication { provider = ProviderOf(wrapperType), uid = id, token = token } };
		// Passes the current display name, which is null before a login.
		AccountsClient.LinkExternalIdentity(LoginUserName, authentications, allowMove)
			.WithSuccessHandler(resp =>
			{
				if (onSuccess != null)
				{
					onSuccess(resp);
				}
				if (onLinkSucceeded != null)
				{
					onLinkSucceeded(id, resp);
				}
				// A non-empty movedFromUserId means the identity was taken from another account,
				// so ReinitializeGame runs after the callbacks.
				if (resp != null && !string.IsNullOrEmpty(resp.movedFromUserId))
				{
					ReinitializeGame();
				}
			})
			.WithFailureHandler((failedRequest, reason, description) =>
			{
				ApplicationCode code = (ApplicationCode)reason;
				if (onFailure != null)
				{
					onFailure(code);
				}
				if (onLinkFailed != null)
				{
					onLinkFailed(code);
				}
				return true;
			})
			.Execute();
	}

	public void UnlinkAccount(BentoSocial.WrapperType wrapperType, Action<UnlinkExternalIdentityResponse> onSuccess, Action<ApplicationCode> onFailure)
	{
		List<ExternalIdentityLookup> lookups = new List<ExternalIdentityLookup>();
		ExternalIdentityDTO[] identities = ExternalIdentities;
		if (identities != null)
		{
			foreach (ExternalIdentityDTO identity in identities)
			{
				ExternalIdentityProvider provider;
				// Keeps identities of the wrapper's provider whose provider string parses as an
				// ExternalIdentityProvider name; if none match, an empty array is sent.
				if (identity != null && identity.provider == ProviderOf(wrapperType) && Enum.TryParse(identity.provider, out provider))
				{
					lookups.Add(new ExternalIdentityLookup { provider = provider, id = identity.id });
				}
			}
		}
		AccountsClient.UnlinkExternalIdentity(lookups.ToArray())
			.WithSuccessHandler(resp =>
			{
				if (onSuccess != null)
				{
					onSuccess(resp);
				}
				if (onUnlinkSuccess != null)
				{
					onUnlinkSuccess(resp);
				}
			})
			.WithFailureHandler((failedRequest, reason, description) =>
			{
				if (onFailure != null)
				{
					onFailure((ApplicationCode)reason);
				}
				return true;
			})
			.Execute();
	}

	#endregion
}
