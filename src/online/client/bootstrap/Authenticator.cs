using System;

namespace online.client.bootstrap
{
	/// <summary>
	/// The session of the logged-in user, sent with authenticated requests.
	/// </summary>
	public class Authenticator
	{
		public long userId;
		public string sessionToken;
		public DateTime? sessionExpiry;
		public string accountSecret;

		// Raised when a login sets the session: requests that waited for it are sent then.
		public event Action SessionSet;

		public bool IsAuthenticated
		{
			get { return !string.IsNullOrEmpty(sessionToken); }
		}

		public void SetSession(long userId, string sessionToken, DateTime? sessionExpiry)
		{
			this.userId = userId;
			this.sessionToken = sessionToken;
			this.sessionExpiry = sessionExpiry;
			Action sessionSet = SessionSet;
			if (sessionSet != null && IsAuthenticated)
			{
				sessionSet();
			}
		}

		public void Clear()
		{
			sessionToken = null;
			sessionExpiry = null;
		}
	}
}
