using TalviNia.Tags;

/// <summary>
/// Bento's forgotten password screen: the player confirms their email, and the server sends a password reset to it.
/// </summary>
public class ForgotPasswordScreen : RagTagScreen
{
  [RagTag("EmailField")] public UIInput emailField;

  public void Init(string email)
  {
    if (emailField != null)
    {
      emailField.value = email;
    }
  }

  [RagTagButton("SendButton")]
  public void OnSend()
  {
    string email = emailField != null ? emailField.value : null;
    if (!StringValidator.IsValidEmail(email))
    {
      GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
      p.Fill("", "", true, "", null, false);
      return;
    }

    GameAccountManager.Instance.AccountsClient.ResetPassword(email).Execute();
    ScreenManager.Instance.PopScreen<ForgotPasswordScreen>();
  }

  [RagTagButton("CloseButton")]
  public void OnClose()
  {
    ScreenManager.Instance.PopScreen<ForgotPasswordScreen>();
  }
}
