// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform: nobody signs in, so a sign-in
// answers not signed in and sign-out is only logged.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

		public void Authenticate(Action<bool> callback)
		{
			Console.WriteLine("[PlayGamesPlatform] Authenticate: not signed in");
			callback(false);
		}

		public string GetUserId()
		{
			return null;
		}

		public string GetIdToken()
		{
			return null;
		}

		public void SignOut()
		{
			Console.WriteLine("[PlayGamesPlatform] SignOut: not signed in");
		}
	}
}
