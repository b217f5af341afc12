/*
 * Identifies a user on an external provider by that provider and an id.
 */
using online.common.services.accounts;

namespace online.common.services.social
{
	public class ExternalIdentityLookup
	{
		public ExternalIdentityProvider provider;
		public string id;
	}
}
