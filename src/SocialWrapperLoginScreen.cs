using online.common.services.accounts;
using TalviNia.BentoIdentity;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// Bento's sign-in screen: one button per social network, each signing in through the game's identity flow, which
/// shows the answer. When the network's account already belongs to another player, the data transfer screen lets the
/// player choose which progress to keep.
/// </summary>
public class SocialWrapperLoginScreen : UIScreen
{
	[RagTagButton("FacebookLoginButton")]
	public void OnFacebookLoginButton()
	{
		Login(BentoSocial.WrapperType.Facebook);
	}

	[RagTagButton("GooglePlayLoginButton")]
	public void OnGooglePlayLoginButton()
	{
		Login(BentoSocial.WrapperType.GooglePlay);
	}

	protected void Login(BentoSocial.WrapperType wrapperType)
	{
		new ExternalIdentityFlow().Login(new ExternalIdentity(wrapperType), result =>
		{
			if (result.code == IdentityFlowResult.Code.Success)
			{
				BentoSocialUI.SocialLoginComplete(GameAccountManager.Instance.LoginUserName);
			}
		});
	}

	[RagTagButton("CloseButton")]
	public void OnCloseButton()
	{
		ScreenManager.Instance.PopScreen<SocialWrapperLoginScreen>();
	}

	private void Update()
	{
		if (IsOnTop && !IsTransitioning && Input.GetKeyDown(KeyCode.Escape))
		{
			OnCloseButton();
		}
	}

	public virtual void HandleAccountInUse(BentoSocial.WrapperType loginWrapperType, LinkExternalIdentityResult result)
	{
		BentoSocialUI.PushScreen<DataTransferScreen>().Init(loginWrapperType, result.existingUserWithExternalIdentity, result.saveGameDesc);
	}
}
