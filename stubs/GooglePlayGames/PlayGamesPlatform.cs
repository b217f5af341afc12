// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform: nobody is signed in, so sign-out is only logged.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public void SignOut()
		{
			Console.WriteLine("[PlayGamesPlatform] SignOut: not signed in");
		}
	}
}
