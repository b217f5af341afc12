/*
 * Builds the account service requests and keeps the account state that their replies carry.
 * Create-user and every login request share one success handler. It records the login reply,
 * account secret, salt and user id, passes the session token and expiry to the request factory's
 * authenticator, and tells the client cache which user is signed in, which may clear another
 * user's cached data. Link and unlink replies replace the known external identities, UpdateMe
 * patches the stored user, and Logout clears the login reply and the authenticator.
 */
using System;
using System.Globalization;
using online.client.bootstrap;
using online.client.cache;
using online.common.services.accounts;
using online.common.services.social;

namespace online.client.services.accounts
{
	/// <summary>
	/// Creates users, logs them in and out, and links their external identities; a login's
	/// session is handed to the request factory for the authenticated routes.
	/// </summary>
	public class AccountsClient : AbstractServiceClient, IAccountsClient
	{
		/// <summary>
		/// May be null; logins then leave the on-disk cache untouched.
		/// </summary>
		private readonly ClientCache _clientCache;

		public AccountsClient(RequestFactory requestFactory, ClientCache clientCache)
			: base(requestFactory)
		{
			_clientCache = clientCache;
		}

		/// <summary>
		/// Replaced by each login's user id, or set directly by UpdateUserSalt.
		/// </summary>
		public string nextUserId { get; private set; }

		public string nextSalt { get; private set; }

		/// <summary>
		/// Comes from Login's argument or from a non-empty secret in a login reply; Logout keeps
		/// it.
		/// </summary>
		public string accountSecret { get; private set; }

		public LoginResponse loginResponse { get; private set; }

		public ExternalIdentityDTO[] externalIdentities { get; private set; }

		private IServiceRequest<LoginResponse> WithSession(IServiceRequest<LoginResponse> request)
		{
			// Attaches OnLogin, so the session is set only after the request succeeds.
			return request.WithSuccessHandler(OnLogin);
		}

		private void OnLogin(LoginResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			loginResponse = resp;
			externalIdentities = resp.externalIdentities;
			// An empty secret or salt in the reply keeps the previous value, while the user id is
			// always replaced.
			if (!string.IsNullOrEmpty(resp.accountSecret))
			{
				accountSecret = resp.accountSecret;
			}
			if (!string.IsNullOrEmpty(resp.salt))
			{
				nextSalt = resp.salt;
			}
			nextUserId = resp.userId;
			long userId;
			// An id that doesn't parse leaves userId at 0 for the session.
			long.TryParse(resp.userId, NumberStyles.Integer, CultureInfo.InvariantCulture, out userId);
			// sessionExpiry counts milliseconds since the Unix epoch in UTC, so 90000 is 90
			// seconds past the epoch. A value of 0 or less gives no expiry.
			DateTime? expiry = resp.sessionExpiry > 0 ? new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(resp.sessionExpiry) : (DateTime?)null;
			requestFactory.authenticator.SetSession(userId, resp.sessionToken, expiry);
			// Set after SetSession with the secret kept above, which may come from an earlier
			// login when this reply held none.
			requestFactory.authenticator.accountSecret = accountSecret;
			if (_clientCache != null)
			{
				// Runs last. If the id belongs to a different user than the cache holds,
				// ClientCache deletes the old data.
				_clientCache.OnUserLogin(resp);
			}
		}

		public IServiceRequest<LoginResponse> CreateUser(string countryCode = null)
		{
			// Creates an anonymous user: no display name, no external logins and no forced move.
			return CreateUser(null, null, false, countryCode);
		}

		public IServiceRequest<LoginResponse> CreateUser(string displayName, ExternalAuthentication[] externalAuthentications = null, bool forceMove = false,
		                                                 string countryCode = null)
		{
			// The device id is read from the factory when the request is built.
			return WithSession(CreatePostServiceRequest<CreateUserRequest, LoginResponse>()
				.WithPostBody(new CreateUserRequest
				{
					deviceId = requestFactory.DeviceId,
					displayName = displayName,
					externalAuthentications = externalAuthentications,
					forceMove = forceMove,
					countryCode = countryCode
				}));
		}

		public IServiceRequest<LoginResponse> Login(string userId, string accountSecret, ExternalAuthentication[] externalAuthentications = null,
		                                            string countryCode = null)
		{
			// The secret is kept when the request is built, before any reply, so it stays set
			// whatever the outcome.
			this.accountSecret = accountSecret;
			return WithSession(CreatePostServiceRequest<LoginRequest, LoginResponse>()
				.WithPostBody(new LoginRequest
				{
					userId = userId,
					accountSecret = accountSecret,
					externalAuthentications = externalAuthentications,
					countryCode = countryCode
				}));
		}

		public IServiceRequest<LoginResponse> LoginByEmail(string email, string password, ExternalAuthentication[] externalAuthentications = null,
		                                                   string countryCode = null)
		{
			return WithSession(CreatePostServiceRequest<LoginByEmailRequest, LoginResponse>()
				.WithPostBody(new LoginByEmailRequest
				{
					email = email,
					password = password,
					externalAuthentications = externalAuthentications,
					countryCode = countryCode
				}));
		}

		/// <summary>
		/// Has no success handler, so the reply changes no state here.
		/// </summary>
		public IServiceRequest<GetUserResponse> GetUserByEmail(string email, string password)
		{
			return CreatePostServiceRequest<GetUserByEmailRequest, GetUserResponse>()
				.WithPostBody(new GetUserByEmailRequest { email = email, password = password });
		}

		public IServiceRequest<LinkExternalIdentityResponse> LinkExternalIdentity(string displayName,
		                                                                          ExternalAuthentication[] externalAuthentications,
		                                                                          bool allowMove = false)
		{
			return CreatePostServiceRequest<LinkExternalIdentityRequest, LinkExternalIdentityResponse>()
				.WithPostBody(new LinkExternalIdentityRequest
				{
					displayName = displayName,
					externalAuthentications = externalAuthentications,
					allowMove = allowMove
				})
				.WithSuccessHandler(resp =>
				{
					// Replaced only when the reply carries a list; a reply without one keeps the
					// last known identities.
					if (resp != null && resp.externalIdentities != null)
					{
						externalIdentities = resp.externalIdentities;
					}
				});
		}

		public IServiceRequest<UnlinkExternalIdentityResponse> UnlinkExternalIdentity(ExternalIdentityLookup[] ex)
		{
			return CreatePostServiceRequest<UnlinkExternalIdentityRequest, UnlinkExternalIdentityResponse>()
				.WithPostBody(new UnlinkExternalIdentityRequest { externalIdentities = ex })
				.WithSuccessHandler(resp =>
				{
					// As with linking, a reply without a list keeps the current identities.
					if (resp != null && resp.externalIdentities != null)
					{
						externalIdentities = resp.externalIdentities;
					}
				});
		}

		public IServiceRequest Logout()
		{
			IServiceRequest request = CreatePostServiceRequest<LogoutRequest>();
			return request.WithSuccessHandler(() =>
			{
				// Only the login reply and the session are dropped. The secret, salt, next user
				// id, identities and client cache stay as they are.
				loginResponse = null;
				requestFactory.authenticator.Clear();
			});
		}

		public IServiceRequest<UpdateMeResponse> UpdateMe(UpdateMeRequest req)
		{
			return CreatePostServiceRequest<UpdateMeRequest, UpdateMeResponse>()
				.WithPostBody(req)
				.WithSuccessHandler(resp =>
				{
					// Needs a prior login: without a stored login reply, the returned user is not
					// kept.
					if (resp != null && resp.user != null && loginResponse != null)
					{
						loginResponse.user = resp.user;
					}
				});
		}

		/// <summary>
		/// Like DownloadImage and ResetPassword, it has no success handler and changes no state
		/// here.
		/// </summary>
		public IServiceRequest UploadImage(string imageData)
		{
			return CreatePostServiceRequest<UploadImageRequest>()
				.WithPostBody(new UploadImageRequest { imageData = imageData });
		}

		public IServiceRequest<DownloadImageResponse> DownloadImage(string[] userIds)
		{
			return CreatePostServiceRequest<DownloadImageRequest, DownloadImageResponse>()
				.WithPostBody(new DownloadImageRequest { userIds = userIds });
		}

		public IServiceRequest ResetPassword(string email)
		{
			return CreatePostServiceRequest<ResetPasswordRequest>()
				.WithPostBody(new ResetPasswordRequest { email = email });
		}

		/// <summary>
		/// Sets the pair directly, without a request, and leaves the session as it is.
		/// </summary>
		public void UpdateUserSalt(string userId, string salt)
		{
			nextUserId = userId;
			nextSalt = salt;
		}
	}
}
