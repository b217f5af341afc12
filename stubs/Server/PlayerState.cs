// Stand-in for the game's server: the one player's state that its answers are made from.
using System;

namespace StandInServer
{
	public class PlayerState
	{
		public const long ServerBuildNumber = 1;
		public const string ServerVersion = "1";

		private static long nextUserId = 1000;

		public string UserId;
		public string SessionToken;
		public string AccountSecret;

		public void Login()
		{
			if (UserId == null)
			{
				UserId = (nextUserId++).ToString();
				AccountSecret = Guid.NewGuid().ToString("N");
			}
			SessionToken = Guid.NewGuid().ToString("N");
		}

		// The answer of a route with no handler of its own: the response as made from the request.
		public object Apply(Route route, object request, object response)
		{
			return response;
		}
	}
}
