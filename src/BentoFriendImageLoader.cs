using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the friends' profile pictures that were loaded, by user id, for the session.
/// </summary>
public static class BentoFriendImageLoader
{
	static readonly Dictionary<string, Texture2D> s_Images = new Dictionary<string, Texture2D>();

	public static void ResetStaticVariables()
	{
		s_Images.Clear();
	}
}
