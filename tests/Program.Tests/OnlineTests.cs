using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using common.x.tinyjson;
using online.client.bootstrap;
using online.client.services.datastore2;
using online.common;
using online.common.services.datastore2;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	public class OnlineTests
	{
		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		[Fact]
		public async Task ServiceCallGoesThroughRequestFactoryAndUnityHttpProvider()
		{
			int port = FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			string seenPath = null, seenMethod = null, seenBody = null, seenToken = null, seenClientType = null;
			Task server = Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				seenPath = context.Request.Url.AbsolutePath;
				seenMethod = context.Request.HttpMethod;
				seenToken = context.Request.Headers[Headers.XSessionToken];
				seenClientType = context.Request.Headers[Headers.XClientType];
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					seenBody = reader.ReadToEnd();
				}
				byte[] answer = Encoding.UTF8.GetBytes("{\"kvps\":[{\"k\":\"lastOffer\",\"v\":\"1700000000\",\"lastModifiedOn\":12}]}");
				context.Response.ContentType = "application/json";
				context.Response.Headers[Headers.XServerVersion] = "7";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			});

			try
			{
				UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
				RequestFactory factory = new RequestFactory("device-1", ClientType.Android, "1.2.3",
					"http://127.0.0.1:" + port + "/blackcomb-backend-service", http, null, UseHttps.Url, null, null);
				factory.authenticator.SetSession(42, "token-42", null);
				Datastore2Client client = new Datastore2Client(factory);

				GetKeysResponse received = null;
				IRequestHandle<GetKeysResponse> handle = client.GetKeys(new[] { "lastOffer" })
					.WithSuccessHandler(resp => received = resp)
					.Execute(10f);
				DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
				while (handle.MoveNext() && DateTime.UtcNow < giveUp)
				{
					Thread.Sleep(5);
				}

				await server.WaitAsync(TimeSpan.FromSeconds(5));
				Assert.Equal("/blackcomb-backend-service/datastore2/getKeys", seenPath);
				Assert.Equal("POST", seenMethod);
				Assert.Equal("token-42", seenToken);
				Assert.Equal("Android", seenClientType);
				string[] sentKeys = JSON.Load(seenBody)["keys"].Make<string[]>();
				Assert.Equal(new[] { "lastOffer" }, sentKeys);

				Assert.NotNull(received);
				Assert.Same(received, handle.Response);
				Assert.Equal("lastOffer", received.kvps[0].k);
				Assert.Equal("1700000000", received.kvps[0].v);
				Assert.Equal(12L, received.kvps[0].lastModifiedOn);
				Assert.Equal("7", factory.ServerVersion);
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public async Task FailedCallReachesTheFailureHandlerWithTheServersReason()
		{
			int port = FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task server = Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				context.Response.StatusCode = 500;
				context.Response.Headers[Headers.XHttpErrorReason] = ((int)ApplicationCode.SessionExpired).ToString();
				context.Response.Close();
			});

			try
			{
				UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
				RequestFactory factory = new RequestFactory("device-1", ClientType.Android, "1.2.3",
					"http://127.0.0.1:" + port, http, null, UseHttps.Url, null, null);
				factory.authenticator.SetSession(42, "token-42", null);
				int? status = null;
				int reason = 0;
				IRequestHandle<SetKeysResponse> handle = new Datastore2Client(factory)
					.SetKeys(new[] { new SetKeyValueDTO { k = "a", v = "b" } })
					.WithFailureHandler((info, why, description) =>
					{
						status = info.HttpStatusCode;
						reason = why;
						return true;
					})
					.Execute(10f);
				DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
				while (handle.MoveNext() && DateTime.UtcNow < giveUp)
				{
					Thread.Sleep(5);
				}

				await server.WaitAsync(TimeSpan.FromSeconds(5));
				Assert.Equal(500, status);
				Assert.Equal((int)ApplicationCode.SessionExpired, reason);
				Assert.Null(handle.Response);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
