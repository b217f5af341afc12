using System;

/// <summary>
/// The screens of Bento's account and social flow: pushes them through the ScreenManager, and keeps whether the
/// player has completed a social login (and whether one of its screens is open).
/// </summary>
public static class BentoSocialUI
{
	public static event Action OnSocialLoginComplete;

	public static bool IsLoginComplete { get; private set; }

	public static bool IsOpen
	{
		get
		{
			UIScreen top = ScreenManager.Instance.GetTopScreen();
			return top is SocialWrapperLoginScreen || top is BentoLoadingScreen;
		}
	}

	public static void ResetStaticVariables()
	{
		OnSocialLoginComplete = null;
		IsLoginComplete = false;
	}

	public static T PushScreen<T>() where T : UIScreen
	{
		return ScreenManager.Instance.PushScreen<T>();
	}

	public static GenericPopupOne PopupOneButton()
	{
		return Popup<GenericPopupOne>();
	}

	public static GenericPopupTwo PopupTwoButton()
	{
		return Popup<GenericPopupTwo>();
	}

	public static GenericPopupThree PopupOneButtonWithTitle()
	{
		return Popup<GenericPopupThree>();
	}

	public static GenericPopupFour PopupOneButtonWithPicture()
	{
		return Popup<GenericPopupFour>();
	}

	// A popup answers the call the loading screen covered: the loading screen closes first (as the login flow's dialogs do).
	private static T Popup<T>() where T : UIScreen
	{
		if (ScreenManager.Instance.GetTopScreen() is BentoLoadingScreen)
		{
			ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
		}
		return PushScreen<T>();
	}

	// The player has logged in: Bento's screens close (the sign-in screen and those it opened).
	public static void SocialLoginComplete(string displayName)
	{
		IsLoginComplete = true;
		UIScreen signIn = ScreenManager.Instance.GetScreenStack().Find(screen => screen is SocialWrapperLoginScreen);
		if (signIn != null)
		{
			ScreenManager.Instance.PopAllScreensAbove(signIn, true);
		}
		if (OnSocialLoginComplete != null)
		{
			OnSocialLoginComplete();
		}
	}

	public static void SocialLogoutComplete()
	{
		IsLoginComplete = false;
	}
}
