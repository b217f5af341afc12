/*
 * A provider, uid and token, sent by login, create and link requests.
 */
namespace online.common.services.accounts
{
	public class ExternalAuthentication
	{
		public string provider;
		public string uid;
		public string token;
	}
}
