/*
 * Collects an email and password, checks them locally, then either switches the game account
 * straight away or first looks the user up by email to decide whether existing progress needs a
 * transfer prompt. The screen subscribes to the account manager's switch events in OnPush and
 * unsubscribes in OnPop, so switch results reach it only while it is on the stack. A successful
 * switch clears the screens above it, shows a loading screen, and reports the login as complete
 * once every transition has finished and the social UI has closed. Failures show one-button
 * popups, and the Escape key and close button both pop the screen.
 */
using blackcomb.common.services.players;
using online.client.bootstrap;
using online.common;
using online.common.services.accounts;
using TalviNia.Tags;
using UnityEngine;

public class BlackcombEmailLoginScreen : RagTagScreen
{
  [RagTag("ForgotPasswordButton")] public UIButton forgotPasswordBtn;
  [RagTag("LoginButton")] public UIButton loginBtn;
  [RagTag("EmailField")] public UIInput emailField;
  [RagTag("PasswordField")] public UIInput passwordField;
  [RagTag("CloseButton")] public UIButton closeBtn;

  /// <summary>
  /// Shared by all instances; each failure path uses its own subcode, so a displayed code shows
  /// where the login failed.
  /// </summary>
  private static readonly DisplayedErrorCodes.DisplayedErrors _dErr =
    new DisplayedErrorCodes.DisplayedErrors(DisplayedErrorCodes.DEC.BLEM);

  /// <summary>
  /// Cached by OnLogin so that CheckNewAccount uses the same credentials even if the fields are
  /// edited while the lookup is in flight.
  /// </summary>
  private string _email;
  private string _password;

  public override void OnPush()
  {
    base.OnPush();

    GameAccountManager.Instance.onSwitchSuccess += HandleSwitchSucceeded;
    GameAccountManager.Instance.onSwitchFailure += HandleSwitchFailed;
  }

  public override void OnPop()
  {
    // Without this removal the singleton would keep invoking handlers on a popped screen.
    GameAccountManager.Instance.onSwitchSuccess -= HandleSwitchSucceeded;
    GameAccountManager.Instance.onSwitchFailure -= HandleSwitchFailed;

    base.OnPop();
  }

  public override void OnReturn(UIScreen fromScreen)
  {
    base.OnReturn(fromScreen);

    // When this screen is uncovered and the account is already linked, for example after a
    // transfer finished, there is nothing left to do here, so it closes itself.
    if (GameAccountManager.Instance.IsLinkedWithWrapper(BentoSocial.WrapperType.RoadhouseSocial))
    {
      ScreenManager.Instance.PopScreen();
    }
  }

  [RagTagButton("LoginButton")]
  public void OnLogin()
  {
    _email = emailField.value;
    // The email is checked before the password is read, so an invalid email returns without ever
    // touching the password field.
    if (!StringValidator.IsValidEmail(_email))
    {
      GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
      p.Fill("", "", true, "", null, false);
      return;
    }

    _password = passwordField.value;
    if (!StringValidator.IsValidPassword(_password))
    {
      GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
      p.Fill("", "", true, "", null, false);
      return;
    }

    // The loading screen is pushed before either async path starts; on success
    // HandleSwitchSucceeded removes it along with everything else above this screen.
    BentoSocialUI.PushScreen<BentoLoadingScreen>();

    // With no logged-in user id there is no current account to protect, so it switches directly;
    // otherwise it looks the user up first so CheckNewAccount can weigh the current progress.
    if (string.IsNullOrEmpty(GameAccountManager.Instance.LoginUserId))
    {
      GameAccountManager.Instance.SwitchAccountByEmail(_email, _password);
      return;
    }

    GameAccountManager.Instance.GetUserByEmail(_email, _password, HandleGetUserByEmailSuccess,
      HandleGetUserByEmailFailure);
  }

  [RagTagButton("ForgotPasswordButton")]
  public void OnForgotPassword()
  {
    ForgotPasswordScreen s = BentoSocialUI.PushScreen<ForgotPasswordScreen>();
    s.Init(emailField.value);
  }


  //---------------------------------
  // LOGIN
  //---------------------------------
  private void HandleGetUserByEmailSuccess(GetUserResponse resp)
  {
    switch (resp.result)
    {
      case "":
      {
        //Temporary user existed. Ask them if they want to overwrite the new account.
        CheckNewAccount(resp);
        break;
      }
      case "TEMPORARY_EMAIL":
      {
        GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
        p.Fill("", "", true, "", null, false);
        break;
      }
      case "NOT_FOUND":
      {
        GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
        p.FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLEM0), "", "", true, "", null, false);
        break;
      }
      default:
      {
        GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
        p.FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLEM1), "", "", true, "", null, false);
        break;
      }
    }
  }

  private void CheckNewAccount(GetUserResponse resp)
  {
    BlackcombPlayerDTO rhPlayerDTO = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;

    // A null player or zero experience means the current account has no progress to lose, so it
    // switches directly. Any experience above zero opens DataTransferScreen with the looked-up
    // user and save description instead.
    if (rhPlayerDTO != null && rhPlayerDTO.experience > 0)
    {
      DataTransferScreen s = BentoSocialUI.PushScreen<DataTransferScreen>();
      s.Init(BentoSocial.WrapperType.RoadhouseSocial, _email, _password, resp.user, resp.saveGameDesc);
      return;
    }
    else
    {
      GameAccountManager.Instance.SwitchAccountByEmail(_email, _password);
    }
  }

  private bool HandleGetUserByEmailFailure(IRequestInfo failedRequest, int reason, string description)
  {
    GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
    p.FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLEM2), "", "", true, "", null, false);
    return true;
  }


  //---------------------------------
  // SWITCH
  //---------------------------------
  private void HandleSwitchSucceeded(LoginResponse resp)
  {
    // The subscription lasts from push to pop, so switch events can arrive while another screen
    // covers this one or during a transition; those events are ignored.
    if (!gameObject.activeSelf || IsTransitioning)
    {
      return;
    }

    if (resp.result == "SUCCESS")
    {
      ScreenManager.Instance.PopAllScreensAbove(this);
      BentoSocialUI.PushScreen<BentoLoadingScreen>();

      // we need to wait until the UI is done doing work after the login before closing the screen, as everything has
      // to come together right. ;)
      ScreenManager.Instance.StartCoroutine(Coroutines.WaitForCondition(
        delegate { return !ScreenManager.Instance.IsAnyScreenTransitioning() && !BentoSocialUI.IsOpen; },
        () =>
        {
          // The coroutine runs on ScreenManager rather than on this screen, so it keeps waiting
          // even after this screen is popped.
          BentoSocialUI.SocialLoginComplete(resp.user.displayName);
        }
      ));
    }
    else
    {
      GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
      if (resp.result == "TEMPORARY" || resp.result == "TEMPORARY_EMAIL")
      {
        p.Fill("", "", true, "", null, false);
      }
      else if (resp.result == "NOT_FOUND")
      {
        p.Fill("", "", true, "", null, false);
      }
      else
      {
        p.FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLEM3), "", "", true, "", null, false);
      }
    }
  }

  private void HandleSwitchFailed(ApplicationCode appCode)
  {
    if (!gameObject.activeSelf || IsTransitioning)
    {
      return;
    }

    GenericPopupThree p = BentoSocialUI.PopupOneButtonWithTitle();
    p.FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLEM4), "", "", true, "", null, false);
  }

  void Update()
  {
    //android
    if (!gameObject.activeSelf || IsTransitioning)
      return;
    // On Android the back button arrives as Escape; it goes through OnCloseButton so the same
    // guard applies.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      OnCloseButton();
    }
  }


  [RagTagButton("CloseButton")]
  public void OnCloseButton()
  {
    // Guards against a second press during a transition popping another screen.
    if (!gameObject.activeSelf || IsTransitioning)
      return;

    ScreenManager.Instance.PopScreen();
  }
}
