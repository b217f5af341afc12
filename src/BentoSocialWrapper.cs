using System;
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
	/// The network's SDK is not in this build: the login is logged and the wrapper stays signed out.
	/// </summary>
	public bool Login()
	{
		Debug.Log("BentoSocialWrapper: " + type + " sign-in is not available; staying signed out");
		connectionState = State.LoggedOut;
		return false;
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
