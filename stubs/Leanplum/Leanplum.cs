// Stand-in for the Leanplum SDK's LeanplumSDK.Leanplum: no Leanplum server is reached. Start and ForceContentUpdate
// hand back the variables that the operators set, read from LeanplumVariables.json beside this file (copied next to
// the program): one variable name -> value a line of a JSON object.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace LeanplumSDK
{
	public static class Leanplum
	{
		// No push service is reached from here, so there is no sender id.
		public const string LeanplumGcmSenderId = "";

		public delegate void StartHandler(bool success);

		static string appId;
		static Dictionary<string, object> variables = new Dictionary<string, object>();

		public static bool HasStarted { get; private set; }

		public static void SetAppIdForDevelopmentMode(string appId, string accessKey)
		{
			Leanplum.appId = appId;
			Console.WriteLine("[Leanplum] development mode, app {0}", appId);
		}

		public static void SetAppIdForProductionMode(string appId, string accessKey)
		{
			Leanplum.appId = appId;
			Console.WriteLine("[Leanplum] production mode, app {0}", appId);
		}

		public static void SetAppVersion(string version)
		{
			Console.WriteLine("[Leanplum] app version {0}", version);
		}

		public static void Start(string userId, StartHandler callback)
		{
			HasStarted = appId != null;
			Console.WriteLine(HasStarted ? "[Leanplum] started for user '{0}'" : "[Leanplum] not started for user '{0}': no app id", userId);
			if (HasStarted)
			{
				FetchVariables();
			}
			if (callback != null)
			{
				callback(HasStarted);
			}
		}

		// Sends what the SDK holds and fetches the variables again.
		public static void ForceContentUpdate(Action callback)
		{
			if (HasStarted)
			{
				FetchVariables();
			}
			if (callback != null)
			{
				callback();
			}
		}

		// Events, user attributes and funnel states are accepted and printed.
		public static void Track(string eventName, double value, string info, IDictionary<string, object> parameters)
		{
			Console.WriteLine("[Leanplum] Track {0} {1} {2}{3}", eventName, value, info, Describe(parameters));
		}

		public static void SetUserAttributes(IDictionary<string, object> attributes)
		{
			Console.WriteLine("[Leanplum] SetUserAttributes{0}", Describe(attributes));
		}

		public static void AdvanceTo(string state, string info, IDictionary<string, object> parameters)
		{
			Console.WriteLine("[Leanplum] AdvanceTo {0} {1}{2}", state, info, Describe(parameters));
		}

		static string Describe(IDictionary<string, object> values)
		{
			return values == null ? "" : " " + JsonConvert.SerializeObject(values);
		}

		// The variables' values: with no component, all of them by name; else the value under that path.
		public static object ObjectForKeyPath(params object[] components)
		{
			object value = variables;
			foreach (object component in components)
			{
				Dictionary<string, object> level = value as Dictionary<string, object>;
				if (level == null || !level.TryGetValue(Convert.ToString(component), out value))
				{
					return null;
				}
			}
			return value;
		}

		static void FetchVariables()
		{
			string file = Path.Combine(Path.GetDirectoryName(typeof(Leanplum).Assembly.Location), "Leanplum", "LeanplumVariables.json");
			variables = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
			Console.WriteLine("[Leanplum] variables fetched: {0}", variables.Count);
		}
	}
}
