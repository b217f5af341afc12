// Stand-in for the Facebook SDK for Unity's Facebook.Unity.FB: app events are accepted and logged, nothing is sent;
// a login answers not signed in (no access token).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Console.WriteLine("[FB] LogAppEvent {0} {1}{2}", logEvent, valueToSum, Describe(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Console.WriteLine("[FB] LogPurchase {0} {1}{2}", logPurchase, currency, Describe(parameters));
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Console.WriteLine("[FB] LogInWithReadPermissions {0}: not signed in", string.Join(",", permissions));
			callback(new LoginResult());
		}

		private sealed class LoginResult : ILoginResult
		{
			public AccessToken AccessToken { get { return null; } }
		}

		private static string Describe(Dictionary<string, object> parameters)
		{
			return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(pair => pair.Key + "=" + pair.Value)) + "}";
		}
	}
}
