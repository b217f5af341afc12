using System;
using TalviNia.BentoIdentity;

namespace online.common.services.accounts
{
	/// <summary>
	/// An identity of the player outside the game (a social network or store account) that can
	/// log in, be linked to the game's account, switched to, and unlinked.
	/// </summary>
	public interface IIdentity
	{
		bool IsLoggedIn();

		bool IsAuthenticatedLoggedIn();

		bool IsLinked();

		void Login(Action<IdentityLoginResult> onComplete);

		void Link(Action<IdentityLinkResult> onComplete, IdentityAuthData identityAuthData, bool allowMove);

		void Switch(Action<IdentitySwitchResult> onComplete, IdentityAuthData identityAuthData);

		void Invite(Action<IdentityInviteResult> onComplete);

		void Logout(Action<IdentityLogoutResult> onComplete);

		void Unlink(Action<IdentityUnlinkResult> onComplete);
	}
}
