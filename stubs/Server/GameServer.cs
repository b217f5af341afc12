// Stand-in for the game's server: an HTTP listener on 127.0.0.1 under /blackcomb-backend-service that answers the
// game's routes with its own DTOs, each answer made from the request and one player's state held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using common.x.tinyjson;
using online.common;

namespace StandInServer
{
	public class GameServer : IDisposable
	{
		public const string ServicePath = "/blackcomb-backend-service";

		private readonly HttpListener listener = new HttpListener();
		private readonly List<Route> routes;
		private readonly Dictionary<string, Func<Route, object, object, object>> handlers;
		private Thread thread;

		public readonly PlayerState Player = new PlayerState();

		public readonly List<string> Requests = new List<string>();

		public GameServer(int port)
		{
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Prefixes.Add("http://localhost:" + port + "/");
			routes = RouteTable.Build(typeof(RhRoute).Assembly);
			handlers = new Dictionary<string, Func<Route, object, object, object>>
			{
				{ "/healthcheck", HealthCheck },
				{ "/accounts/create", Login },
				{ "/accounts/login", Login },
				{ "/accounts/loginByEmail", Login },
				{ "/blackcombStart", (route, request, response) => Player.Start(route, request, response) },
			};
		}

		public int Port { get; private set; }

		public string BaseUrl
		{
			get { return "http://localhost:" + Port + ServicePath; }
		}

		public IEnumerable<Route> Routes
		{
			get { return routes; }
		}

		public void Start()
		{
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "server stand-in" };
			thread.Start();
		}

		public void Dispose()
		{
			if (listener.IsListening)
			{
				listener.Stop();
			}
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.WriteLine("[server] " + context.Request.Url.AbsolutePath + ": " + e);
					Write(context.Response, 500, "text/plain", e.Message);
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			lock (Requests)
			{
				Requests.Add(request.HttpMethod + " " + path);
			}
			Console.WriteLine("[server] " + request.HttpMethod + " " + path);

			if (!path.StartsWith(ServicePath, StringComparison.Ordinal))
			{
				Write(context.Response, 404, "text/plain", "not found");
				return;
			}
			path = path.Substring(ServicePath.Length);
			if (path.StartsWith("/cdn/", StringComparison.Ordinal))
			{
				Cdn.Answer(context.Response, path.Substring("/cdn/".Length), BaseUrl + "/cdn");
				return;
			}
			if (path.Contains("/event/"))
			{
				// NavigatorAnalytics uploads: accepted.
				Write(context.Response, 200, "application/json", "{}");
				return;
			}

			Route route = routes.FirstOrDefault(r => r.Method == request.HttpMethod && r.Pattern.IsMatch(path));
			if (route == null)
			{
				context.Response.AddHeader(Headers.XHttpErrorStatus, "404");
				context.Response.AddHeader(Headers.XHttpErrorReason, "UnknownRoute");
				Write(context.Response, 404, "application/json", "{\"error\":\"unknown route " + path + "\"}");
				return;
			}

			object requestDto = null;
			if (!string.IsNullOrEmpty(body))
			{
				requestDto = JSON.MakeFromType(JSON.Load(body), route.RequestType);
			}
			object response = route.ResponseType != null ? Dtos.Make(route.ResponseType, requestDto) : null;
			Func<Route, object, object, object> handler;
			if (handlers.TryGetValue(route.Path, out handler))
			{
				response = handler(route, requestDto, response);
			}
			else
			{
				response = Player.Apply(route, requestDto, response);
			}
			if (Player.SessionToken != null)
			{
				context.Response.AddHeader(Headers.XSessionToken, Player.SessionToken);
			}
			context.Response.AddHeader(Headers.XServerVersion, PlayerState.ServerVersion);
			Write(context.Response, 200, "application/json", response != null ? JSON.Dump(response, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties) : "{}");
		}

		private object HealthCheck(Route route, object request, object response)
		{
			Dtos.Set(response, "clientSupport", ClientSupport.Ok.ToString());
			Dtos.Set(response, "serverTime", DateTime.UtcNow);
			Dtos.Set(response, "serverBuildNumber", PlayerState.ServerBuildNumber);
			Dtos.Set(response, "serverVersion", PlayerState.ServerVersion);
			Dtos.Set(response, "cdn", BaseUrl + "/cdn");
			Dtos.Set(response, "cdns", BaseUrl + "/cdn");
			return response;
		}

		private object Login(Route route, object request, object response)
		{
			bool created = Player.UserId == null;
			Player.Login();
			Dtos.Set(response, "userId", Player.UserId);
			Dtos.Set(response, "sessionToken", Player.SessionToken);
			Dtos.Set(response, "sessionExpiry", (long)(DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalMilliseconds);
			Dtos.Set(response, "accountSecret", Player.AccountSecret);
			Dtos.Set(response, "created", created);
			object user = Dtos.Get(response, "user");
			Dtos.Set(user, "userId", Player.UserId);
			Dtos.Set(user, "id", Player.UserId);
			Dtos.Set(user, "username", "player" + Player.UserId);
			Dtos.Set(user, "displayName", "Player " + Player.UserId);
			return response;
		}

		public static void Write(HttpListenerResponse response, int status, string contentType, string text)
		{
			Write(response, status, contentType, Encoding.UTF8.GetBytes(text));
		}

		public static void Write(HttpListenerResponse response, int status, string contentType, byte[] bytes)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.OutputStream.Close();
		}
	}
}
