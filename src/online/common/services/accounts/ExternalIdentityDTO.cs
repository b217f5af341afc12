namespace online.common.services.accounts
{
	public class ExternalIdentityDTO
	{
		public string provider;
		public string uid;
		public string displayName;
		public string imageUrl;
	}
}
