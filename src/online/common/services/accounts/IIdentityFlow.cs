using System;
using TalviNia.BentoIdentity;

namespace online.common.services.accounts
{
	/// <summary>
	/// The steps the game takes with an external identity, each ending in one flow result.
	/// </summary>
	public interface IIdentityFlow
	{
	}
}
