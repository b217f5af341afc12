namespace online.common.services.accounts
{
	// The identity providers an account can be linked with; Error when a
	// wrapper has none.
	public enum ExternalIdentityProvider
	{
		Error,
		Facebook,
		GameCenter,
		GooglePlay,
		Steam,
		Roadhouse,
		Email,
		Username,
	}
}
