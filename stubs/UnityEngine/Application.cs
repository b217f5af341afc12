// Stand-in for Unity's UnityEngine.Application: plain values, and folders of this machine (under $UNITY_STANDIN_DATA, else the system temp folder).
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Data paths are folders under Root, made on first read; Quit only sets a flag and OpenURL
	/// only logs the link, unlike Unity, which exits the player and opens the link.
	/// </summary>
	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string root;

		public static event LogCallback logMessageReceived;

		public static event LogCallback logMessageReceivedThreaded;

		internal static void RaiseLog(string condition, LogType type)
		{
			LogCallback main = logMessageReceived;
			LogCallback threaded = logMessageReceivedThreaded;
			if (main == null && threaded == null)
				return;
			string stackTrace = type == LogType.Exception ? condition : Environment.StackTrace;
			if (main != null)
				main(condition, stackTrace, type);
			if (threaded != null)
				threaded(condition, stackTrace, type);
		}

		internal static string Root
		{
			get
			{
				if (root == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
					root = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin") : env;
				}
				return root;
			}
		}

		static string Folder(string name)
		{
			string path = Path.Combine(Root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath
		{
			get { return Folder("persistent"); }
		}

		public static string dataPath
		{
			get { return Folder("data"); }
		}

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static string version { get; set; } = "1.0.0";

		public static string identifier { get; set; } = "com.standin.game";

		public static string productName { get; set; } = "Game";

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// The link the app was opened with, as the OS hands it to the host ("" when none).
		public static string absoluteURL { get; set; } = string.Empty;

		public static void Quit()
		{
			StandIn.FrameLoop.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
