/*
 * Adds a button that opens the email login screen, and overrides account-in-use handling. If the
 * current player has experience, the base handling runs; otherwise the account is switched
 * straight to the Facebook identity, since no progress would be lost.
 */
using blackcomb.common.services.players;
using online.common.services.accounts;
using online.common.services.social;
using TalviNia.Tags;
using UnityEngine;

public class BlackcombSocialWrapperLoginScreen : SocialWrapperLoginScreen
{
  [RagTagButton("BlackcombEmailLoginButton")]
  public void OnBlackcombEmailLoginButton()
  {
    BentoSocialUI.PushScreen<BlackcombEmailLoginScreen>();
  }


  public override void HandleAccountInUse(BentoSocial.WrapperType loginWrapperType, LinkExternalIdentityResult result)
  {
    BlackcombPlayerDTO rhPlayerDTO = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
    // Unlike CheckNewAccount, this check has no null guard for the player.
    if (rhPlayerDTO.experience > 0)
    {
      base.HandleAccountInUse(loginWrapperType, result);
    }
    else
    {
      AuthData authData = BentoSocial.GetAuthData(BentoSocial.WrapperType.Facebook);
      GameAccountManager.Instance.SwitchAccountByExternalIdentityProvider(ExternalIdentityProvider.Facebook, authData.id, authData.authToken);
    }
  }
}
