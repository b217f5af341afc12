using online.client.bootstrap;
using online.common.services.social;
using online.common.services.accounts;

namespace online.client.services.accounts
{
	/// <summary>
	/// Common service client API contract definition, Online/Services/Accounts API (AccountClient).
	/// </summary>
	public interface IAccountsClient
	{
        /// <summary>
        /// Gets the next user identifier for user data bundling.
        /// </summary>
        /// <value>The next user identifier.</value>
		string nextUserId { get; }

        /// <summary>
        /// Gets the next salt for user data bundling.
        /// </summary>
        /// <value>The next salt.</value>
        string nextSalt { get; }

        /// <summary>
        /// Gets the account secret for user data bundling.
        /// </summary>
        /// <value>The account secret.</value>
        string accountSecret { get; }

        /// <summary>
        /// Gets the login response for user data bundling.
        /// </summary>
        /// <value>The login response.</value>
        LoginResponse loginResponse { get; }

        /// <summary>
        /// Gets the external identities for user data bundling.
        /// </summary>
        /// <value>The external identities.</value>
        ExternalIdentityDTO[] externalIdentities { get; }

		/// <summary>
        /// Creates an anonymous account. As it stands now, should only be used when you
        /// have no other recourse -- say, apple game center is down. Prefer not to
        /// make anonymous accounts as it clutters the database and makes net saving hard to as 
		/// caches are not transferable between accounts.
		/// </summary>
		/// <param name="countryCode">The parameter that tells the server what the current country of this user is</param>
		/// <returns>The user.</returns>
		IServiceRequest<LoginResponse> CreateUser(string countryCode = null);


        /// <summary>
        /// Creates the user with a unique id (within your game).
        /// 
        /// Use to create users who are game center identifiable.
        /// 
        /// Use a null for accountSecret / salt to have the server generate it. 
        /// E.g. Should do this on first time start up, use the server generated
        /// credentials from then on. THIS IS FOR GAME CENTER ONLY!
        /// 
        /// Returns a LoginResponse with the userId and accountSecret
        /// </summary>
		/// <param name="externalAuthentications">External Authentications</param>
		/// <param name="countryCode">The parameter that tells the server what the current country of this user is</param>
		IServiceRequest<LoginResponse> CreateUser(string displayName, ExternalAuthentication[] externalAuthentications = null, bool forceMove = false,
                     string countryCode = null);


        /// <summary>
        /// Login the specified userID, accountSecret and email. Possible scenarios:
        /// 1. Typical full login
        /// 2. Login but "logout" from device and previous user info so as to return to
        ///    log in page.
        /// 3. Login but "quit" the app.
        /// 
        /// Returns a LoginResponse with the user information - check login status to
        /// determine if successful.
        /// </summary>
		/// <param name="externalAuthentications">External Authentications</param>
		/// <param name="countryCode">The parameter that tells the server what the current country of this user is</param>
        IServiceRequest<LoginResponse> Login(string userId, string accountSecret, ExternalAuthentication[] externalAuthentications = null,
            string countryCode = null);


        /// <summary>
        /// Login the specified email and password. Possible scenarios:
        /// 1. Typical full login
        /// 2. Login but "logout" from device and previous user info so as to return to
        ///    log in page.
        /// 3. Login but "quit" the app.
        /// 
        /// Returns a LoginResponse with the user information - check login status to
        /// determine if successful.
        /// </summary>
		/// <param name="externalAuthentications">External Authentications</param>
		/// <param name="countryCode">The parameter that tells the server what the current country of this user is</param>
        IServiceRequest<LoginResponse> LoginByEmail(string email, string password, ExternalAuthentication[] externalAuthentications = null,
                                                    string countryCode = null);


        /// <summary>
        /// Gets the user by email.
        /// </summary>
        /// <returns>GetUserResponse with user info for given username</returns>
        IServiceRequest<GetUserResponse> GetUserByEmail (string email, string password);



        /// <summary>
        /// Links an external identity.
        /// </summary>
        IServiceRequest<LinkExternalIdentityResponse> LinkExternalIdentity (string displayName, 
                                  ExternalAuthentication[] externalAuthentications, 
                                  bool allowMove = false);
        
        /// <summary>
        /// Unlink an external identity
        /// </summary>
        IServiceRequest<UnlinkExternalIdentityResponse> UnlinkExternalIdentity (ExternalIdentityLookup[] ex);


        /// <summary>
        /// Logout the specified userID and accountSecret.
        /// 
        /// Destroys the session tokens on the Server. After Login(), used to
        /// log out the user from the server, signifying that the client has
        /// terminated the app.
        /// </summary>
        IServiceRequest Logout ();

        /// <summary>
        /// Updates the user.
        /// 
        /// CONTRACT: Assumes all non-null properties are updateable
        /// </summary>
        /// <returns>UpdateMeResponse and sets LastUpdatedTime property to the User object upon Success.</returns>
        /// <param name="req">Req.</param>
        IServiceRequest<UpdateMeResponse> UpdateMe (UpdateMeRequest req);

        /// <summary>
        /// Uploads the image from local user data as a bytes and returns a URL to access the image which will be saved on the server
        /// </summary>
        /// <param name="imageData">image data converted to byte as a string</param>
        IServiceRequest UploadImage(string imageData);

        /// <summary>
        /// Downloads the image of a user or a list of users
        /// </summary>
        IServiceRequest<DownloadImageResponse> DownloadImage(string[] userIds);


        /// <summary>
        /// Resets the password sends an email to the user whom specified by the provided email if the corresponding user is found.
        /// </summary>
        IServiceRequest ResetPassword(string email);

        /// <summary>
        /// Updates the user salt.
        /// </summary>
        /// <param name="userId">User identifier.</param>
        /// <param name="salt">user salt</param>
        void UpdateUserSalt(string userId, string salt);

	}
}
