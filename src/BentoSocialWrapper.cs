using System;
using System.Collections.Generic;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// One social network's sign-in for BentoSocial: its state, the signed-in account and its auth data.
/// </summary>
public class BentoSocialWrapper
{
	public enum State
	{
		LoggedOut,
		LoggingIn,
		LoggedIn
	}

	/// <summary>
	/// The signed-in player's profile on the network.
	/// </summary>
	public class AccountData
	{
		public string id;
		public string name;
		public Texture2D profilePic;
	}

	public static event Action<BentoSocialWrapper, string> onLoggedIn;

	public readonly BentoSocial.WrapperType type;
	public bool isActive = true;
	public State connectionState = State.LoggedOut;
	public AccountData accountData = new AccountData();
	public AuthData authData;

	public BentoSocialWrapper(BentoSocial.WrapperType type)
	{
		this.type = type;
	}

	public static void ResetStaticVariables()
	{
		onLoggedIn = null;
	}

	/// <summary>
	/// Asks the network's SDK to sign the player in: true when the sign-in has begun, and onLoggedIn then tells the
	/// answer (auth data and account id when signed in). A network with no SDK in this build stays signed out.
	/// </summary>
	public bool Login()
	{
		switch (type)
		{
			case BentoSocial.WrapperType.Facebook:
				connectionState = State.LoggingIn;
				FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result => OnSignIn(
					result.AccessToken == null ? null : new AuthData(result.AccessToken.UserId, result.AccessToken.TokenString)));
				return true;
			case BentoSocial.WrapperType.GooglePlay:
				connectionState = State.LoggingIn;
				PlayGamesPlatform.Instance.Authenticate(success => OnSignIn(
					success ? new AuthData(PlayGamesPlatform.Instance.GetUserId(), PlayGamesPlatform.Instance.GetIdToken()) : null));
				return true;
		}
		Debug.Log("BentoSocialWrapper: " + type + " sign-in is not available; staying signed out");
		connectionState = State.LoggedOut;
		return false;
	}

	private void OnSignIn(AuthData signedIn)
	{
		authData = signedIn;
		accountData.id = signedIn == null ? null : signedIn.id;
		connectionState = signedIn == null ? State.LoggedOut : State.LoggedIn;
		if (onLoggedIn != null)
		{
			onLoggedIn(this, accountData.id);
		}
	}

	public void Logout()
	{
		LogoutBase();
	}

	/// <summary>
	/// Signs the wrapper out: state, auth data and account data cleared (what every network's logout does).
	/// </summary>
	public void LogoutBase()
	{
		bool wasLoggedIn = connectionState == State.LoggedIn;
		connectionState = State.LoggedOut;
		authData = null;
		accountData = new AccountData();
		if (wasLoggedIn && onLoggedIn != null)
		{
			onLoggedIn(this, null);
		}
	}
}
