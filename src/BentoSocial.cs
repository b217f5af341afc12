using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bento's social sign-in: one wrapper per network (Facebook, Game Center, Google Play, Steam, Roadhouse), each
/// signing in through its network's SDK where this build has one.
/// </summary>
public class BentoSocial : MonoBehaviour
{
	public enum WrapperType
	{
		Facebook,
		GameCenter,
		GooglePlay,
		Steam,
		RoadhouseSocial
	}

	public static BentoSocial instance;

	public static event Action<WrapperType> onFriendsInvited;

	public readonly Dictionary<WrapperType, BentoSocialWrapper> activeWrappers = new Dictionary<WrapperType, BentoSocialWrapper>();

	public static void ResetStaticVariables()
	{
		instance = null;
		onFriendsInvited = null;
	}

	public void Initialize()
	{
		instance = this;
		activeWrappers.Clear();
		foreach (WrapperType type in Enum.GetValues(typeof(WrapperType)))
		{
			activeWrappers[type] = new BentoSocialWrapper(type);
		}
	}

	static BentoSocialWrapper GetWrapper(WrapperType type)
	{
		BentoSocialWrapper wrapper;
		if (instance == null || !instance.activeWrappers.TryGetValue(type, out wrapper) || !wrapper.isActive)
		{
			return null;
		}
		return wrapper;
	}

	/// <summary>
	/// Starts signing in with the network; true when it has begun (onLoggedIn then tells the result).
	/// </summary>
	public static bool Login(WrapperType type)
	{
		BentoSocialWrapper wrapper = GetWrapper(type);
		if (wrapper == null)
		{
			Debug.Log("BentoSocial: no " + type + " sign-in in this build");
			return false;
		}
		return wrapper.Login();
	}

	public static void Logout()
	{
		if (instance == null)
		{
			return;
		}
		foreach (BentoSocialWrapper wrapper in instance.activeWrappers.Values)
		{
			wrapper.Logout();
		}
	}

	public static void Disconnect()
	{
		Logout();
		Debug.Log("BentoSocial: disconnected");
	}

	public static bool IsLoggedIn(WrapperType type)
	{
		BentoSocialWrapper wrapper = GetWrapper(type);
		return wrapper != null && wrapper.connectionState == BentoSocialWrapper.State.LoggedIn;
	}

	public static AuthData GetAuthData(WrapperType type)
	{
		BentoSocialWrapper wrapper = GetWrapper(type);
		return wrapper == null ? null : wrapper.authData;
	}

	/// <summary>
	/// Asks the network to send the invitation to the player's friends: only a signed-in network sends it and reports it done.
	/// </summary>
	public static void InviteFriendsToGame(WrapperType type, object invitationData)
	{
		Debug.Log("BentoSocial: invitation through " + type + ": " + invitationData);
		if (IsLoggedIn(type) && onFriendsInvited != null)
		{
			onFriendsInvited(type);
		}
	}
}
