using TalviNia.Tags;

/// <summary>
/// Bento's account screen for a player whose account is linked: it shows the account's name and lets the player
/// log out.
/// </summary>
public class AccountScreen : UIScreen
{
	[RagTag("UserName_Lbl")] private UILabel userNameLabel;

	public override void OnPush()
	{
		base.OnPush();
		if (userNameLabel != null)
		{
			userNameLabel.text = GameAccountManager.Instance.LoginUserName ?? GameAccountManager.Instance.LoginUserId;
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
