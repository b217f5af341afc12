using System;
using TalviNia.BentoIdentity;

namespace online.common.services.accounts
{
	/// <summary>
	/// The steps the game takes with an external identity, each ending in one flow result.
	/// </summary>
	public interface IIdentityFlow
	{
		void Login(IIdentity identity, Action<IdentityFlowResult> onComplete);

		void Link(IIdentity identity, Action<IdentityFlowResult> onComplete, IdentityAuthData identityAuthData, bool allowMove);

		void Resolve(IIdentity identity, Action<IdentityFlowResult> onComplete, IdentityAuthData identityAuthData, LinkExternalIdentityResponse response);

		void Invite(IIdentity identity, Action<IdentityFlowResult> onComplete);

		void Logout(IIdentity identity, Action<IdentityFlowResult> onComplete);

		void Unlink(IIdentity identity, Action<IdentityFlowResult> onComplete);
	}
}
