namespace online.common.services.social
{
	public class ExternalIdentityLookup
	{
		public string provider;
		public string uid;
	}
}
