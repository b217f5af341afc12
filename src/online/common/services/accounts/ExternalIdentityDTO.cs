namespace online.common.services.accounts
{
	/// <summary>
	/// A user's identity at an outside provider (its name and the id there), with the game
	/// user it belongs to.
	/// </summary>
	public class ExternalIdentityDTO
	{
		public string provider;
		public string id;
		public string displayName;
		public string imageUrl;
		public UserInfo userInfo;
	}
}
