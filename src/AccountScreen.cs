using System;
using online.common.services.accounts;
using TalviNia.Tags;

/// <summary>
/// Bento's account screen for a player whose account is linked: it shows the account's name and its linked identities,
/// and lets the player log out.
/// </summary>
public class AccountScreen : UIScreen
{
	[RagTag("UserName_Lbl")] private UILabel userNameLabel;
	[RagTag("Identities_Lbl")] private UILabel identitiesLabel;

	public override void OnPush()
	{
		base.OnPush();
		if (userNameLabel != null)
		{
			userNameLabel.text = GameAccountManager.Instance.LoginUserName ?? GameAccountManager.Instance.LoginUserId;
		}
		if (identitiesLabel != null)
		{
			ExternalIdentityDTO[] identities = GameAccountManager.Instance.AccountsClient.externalIdentities ?? new ExternalIdentityDTO[0];
			identitiesLabel.text = string.Join("\n", Array.ConvertAll(identities, identity => identity.provider + ": " + (identity.displayName ?? identity.id)));
		}
	}

	[RagTagButton("Logout_Btn")]
	public void OnLogout()
	{
		ScreenManager.Instance.PopScreen<AccountScreen>();
		GameAccountManager.Instance.Logout();
	}

	[RagTagButton("Close_Btn")]
	public void OnClose()
	{
		ScreenManager.Instance.PopScreen<AccountScreen>();
	}
}
