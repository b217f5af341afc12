using System;
using StandInServer;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	/// <summary>
	/// The start: runs the server stand-in on this machine (unless --no-server), boots the game from its boot scene (a
	/// development build with --development, on a device in the language --language=NAME names), then plays on with the
	/// player's commands from the standard input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool withServer = Array.IndexOf(args, "--no-server") < 0;
			// --link URL: the app is opened from a link, which the OS hands to the host.
			int link = Array.IndexOf(args, "--link");
			if (link >= 0 && link + 1 < args.Length)
			{
				Application.absoluteURL = args[link + 1];
			}
			// The build and the device: --development makes a development build; --language=NAME is the device's language.
			Debug.isDebugBuild = Array.IndexOf(args, "--development") >= 0;
			// The debug console's broadcast stays on this machine.
			GARLETOR.DebugConsole.BlackDebugConsoleDevice.BroadcastAddressSetting = System.Net.IPAddress.Loopback;
			string language = Array.Find(args, a => a.StartsWith("--language="));
			if (language != null)
				Application.systemLanguage = Enum.Parse<SystemLanguage>(language.Substring("--language=".Length), true);
			GameServer server = withServer ? new GameServer(8080) : null;
			OtherPlayer.Server = server;
			try
			{
				if (server != null)
				{
					// The server keeps the player's state beside the player's saved data, for a restart on the same data.
					server.StateFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.persistentDataPath), "server.json");
					server.Start();
					Debug.Log("[start] server stand-in on " + server.BaseUrl);
				}
				// The analytics upload goes to the server stand-in on this machine, not to the address the code names.
				Type analytics = BootScene.GameType("NavigatorAnalytics");
				if (analytics != null)
				{
					analytics.GetField("ConnectionStringSetting").SetValue(null, "http://localhost:8080" + GameServer.ServicePath + "/NavAn/");
				}
				if (!BootScene.Load())
				{
					return 2;
				}
				bool ready = BootScene.Run(30 * 60 * 2);
				Debug.Log(ready ? "[start] landing screen ready" : "[start] the boot did not reach the landing screen (it stopped in loading step "
					+ typeof(AsyncLoader).GetField("s_StepsRun", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) + ")");
				if (!ready)
					return 1;
				Player.Play(Console.In);
				return FrameLoop.Exceptions.Count > 0 ? 1 : 0;
			}
			finally
			{
				if (server != null)
				{
					server.Dispose();
				}
			}
		}
	}
}
