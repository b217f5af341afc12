using online.common.services.accounts;
using TalviNia.Tags;

/// <summary>
/// Bento's sign-in screen: one button per social network. When the network's account already belongs to another
/// player, the data transfer screen lets the player choose which progress to keep.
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
		if (!BentoSocial.Login(wrapperType))
		{
			BentoSocialUI.PopupOneButton();
		}
	}

	public virtual void HandleAccountInUse(BentoSocial.WrapperType loginWrapperType, LinkExternalIdentityResult result)
	{
		BentoSocialUI.PushScreen<DataTransferScreen>().Init(loginWrapperType, result.existingUserWithExternalIdentity, result.saveGameDesc);
	}
}
