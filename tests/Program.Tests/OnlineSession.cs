using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using online.client.bootstrap;
using StandInServer;
using UnityEngine;
using UnityEngine.StandIn;

namespace Program.Tests
{
	// The game's online manager and client, logged in against the server stand-in on a free port of 127.0.0.1.
	internal sealed class OnlineSession : IDisposable
	{
		public readonly GameServer Server;
		public readonly BlackcombOnlineManager Manager;

		// A port of 127.0.0.1 that nothing listens on.
		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public OnlineSession()
		{
			int port = FreePort();
			Server = new GameServer(port);
			GameLoader.DataManager = ServerData.Load();
			Server.Start();
			Server.Player.Login();
			typeof(ServerSelector).GetProperty("SelectedServerUrl").SetValue(null, "http://127.0.0.1:" + port + GameServer.ServicePath);
			if (BlackcombOnlineManager.Instance != null)
			{
				UnityEngine.Object.DestroyImmediate(BlackcombOnlineManager.Instance.gameObject);
			}
			Manager = BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>());
			Manager.Initialize();
			Manager.RequestFactory.authenticator.SetSession(long.Parse(Server.Player.UserId), Server.Player.SessionToken, null);
		}

		public blackcomb.client.BlackcombClient Client
		{
			get { return Manager.Client; }
		}

		// Runs a request to its end, as the frame loop would.
		public static T Run<T>(IServiceRequest<T> request) where T : class
		{
			IRequestHandle<T> handle = request.Execute(10f);
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (handle.MoveNext() && DateTime.UtcNow < giveUp)
			{
				Thread.Sleep(5);
			}
			return handle.Response;
		}

		// Runs frames, with the server's answers arriving in between, until the condition holds.
		public static bool RunFramesUntil(Func<bool> condition)
		{
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (!condition() && DateTime.UtcNow < giveUp)
			{
				FrameLoop.Step();
				Thread.Sleep(2);
			}
			return condition();
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}
}
