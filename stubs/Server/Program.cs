// Stand-in for the game's server: a console program on 127.0.0.1 that answers the routes the client calls.
using System;
using System.Threading;

namespace StandInServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			using (GameServer server = new GameServer(port))
			{
				server.Start();
				Console.WriteLine("Server stand-in listening on " + server.BaseUrl);
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}
	}
}
