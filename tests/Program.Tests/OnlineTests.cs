/*
 * Drives a real client call over HTTP against a one-shot HttpListener on a free loopback port. A
 * background task answers the single request and records what it received. The test polls the
 * request handle until it finishes, awaits the server task, then checks both the wire request and
 * the parsed response or failure. The listener is stopped in finally, so the port is freed even
 * when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using common.x.tinyjson;
using blackcomb.common.services.teamdecks;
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
		[Fact]
		public async Task ServiceCallGoesThroughRequestFactoryAndUnityHttpProvider()
		{
			int port = OnlineSession.FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// These are written on the server task and only read after the await below, which
			// orders the writes before the asserts.
			string seenPath = null, seenMethod = null, seenBody = null, seenToken = null, seenClientType = null;
			Task server = Task.Run(() =>
			{
				// GetContext blocks until the one request arrives; after it answers, the task
				// ends, so a second request would get no reply.
				HttpListenerContext context = listener.GetContext();
				seenPath = context.Request.Url.AbsolutePath;
				seenMethod = context.Request.HttpMethod;
				seenToken = context.Request.Headers[Headers.XSessionToken];
				seenClientType = context.Request.Headers[Headers.XClientType];
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					seenBody = reader.ReadToEnd();
				}
				// The answer's field names match the response type's, and the deck values repeat
				// the ones sent, so both directions can be checked against "11,12,13,21,22,23".
				byte[] answer = Encoding.UTF8.GetBytes("{\"result\":\"SUCCESS\",\"gameplayMode\":\"PVE\",\"defaultDeckId\":2," +
					"\"updatedTeamDecks\":[{\"e1\":11,\"e2\":12,\"e3\":13,\"a1\":21,\"a2\":22,\"a3\":23}]}");
				context.Response.ContentType = "application/json";
				// This header value surfaces later as factory.ServerVersion, which is asserted to
				// be "7".
				context.Response.Headers[Headers.XServerVersion] = "7";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			});

			try
			{
				UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
				// The base URL includes the service path, and the call appends its method name,
				// giving the path /blackcomb-backend-service/blackcombUpdateTeamDecks seen by the
				// server.
				RequestFactory factory = new RequestFactory("device-1", ClientType.Android, "1.2.3",
					"http://127.0.0.1:" + port + "/blackcomb-backend-service", http, null, UseHttps.Url, null, null);
				// The session token set here is what the server reads from the XSessionToken
				// header.
				factory.authenticator.SetSession(42, "token-42", null);
				BlackcombTeamDeckClient client = new BlackcombTeamDeckClient(factory);

				BlackcombUpdateTeamDecksReponse received = null;
				IRequestHandle<BlackcombUpdateTeamDecksReponse> handle = client
					.UpdateTeamDecks("PVE", 2, new[] { new BlackcombTeamDeckDto(new long[] { 11, 12, 13, 21, 22, 23 }) })
					.WithSuccessHandler(resp => received = resp)
					.Execute(10f);
				// MoveNext stays true while the request is pending; the 15-second cap keeps a
				// stuck request from hanging the test, and the sleep yields time to the HTTP
				// provider.
				DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
				while (handle.MoveNext() && DateTime.UtcNow < giveUp)
				{
					Thread.Sleep(5);
				}

				// WaitAsync throws a TimeoutException if the server task has not finished within 5
				// seconds.
				await server.WaitAsync(TimeSpan.FromSeconds(5));
				Assert.Equal("/blackcomb-backend-service/blackcombUpdateTeamDecks", seenPath);
				Assert.Equal("POST", seenMethod);
				Assert.Equal("token-42", seenToken);
				Assert.Equal("Android", seenClientType);
				// The raw body is parsed back with tinyjson into the request type to check what
				// the client serialized.
				BlackcombUpdateTeamDecksRequest sent = JSON.Load(seenBody).Make<BlackcombUpdateTeamDecksRequest>();
				Assert.Equal("PVE", sent.gameplayMode);
				Assert.Equal(2, sent.defaultDeckId);
				Assert.Equal("11,12,13,21,22,23", sent.updatedTeamDecks[0].ToString());

				Assert.NotNull(received);
				// The success handler receives the same object that the handle exposes as
				// Response.
				Assert.Same(received, handle.Response);
				Assert.Equal(BlackcombUpdateTeamDecksReponse.Result.SUCCESS, received.result);
				Assert.Equal(2, received.defaultDeckId);
				Assert.Equal("11,12,13,21,22,23", received.updatedTeamDecks[0].ToString());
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
			int port = OnlineSession.FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task server = Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				context.Response.StatusCode = 500;
				// The reason travels only as the numeric ApplicationCode in the XHttpErrorReason
				// header, and there is no body.
				context.Response.Headers[Headers.XHttpErrorReason] = ((int)ApplicationCode.HttpServerServiceUnavailable).ToString();
				context.Response.Close();
			});

			try
			{
				UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
				RequestFactory factory = new RequestFactory("device-1", ClientType.Android, "1.2.3",
					"http://127.0.0.1:" + port, http, null, UseHttps.Url, null, null);
				factory.authenticator.SetSession(42, "token-42", null);
				int? status = null;
				// Because reason starts at 0, the later assert that it equals the code can only
				// pass if the failure handler ran.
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
				Assert.Equal((int)ApplicationCode.HttpServerServiceUnavailable, reason);
				// On failure, the handle's Response stays null.
				Assert.Null(handle.Response);
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
