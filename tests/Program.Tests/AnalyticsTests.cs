/*
 * Tests check that events queued on the NavigatorAnalytics singleton are posted to a local
 * GameServer, and that saved analytics data comes back through PlayerPrefs. Uploads run as
 * coroutines on the NavigatorAnalytics object, and the tests advance them with FrameLoop until a
 * completion flag is set. Each network test first resets FrameLoop and destroys NavigatorAnalytics
 * and WWWCallHelper, so no earlier test's instance or queued events carry over. It also clears
 * ConnectionStringSetting in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StandInServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class AnalyticsTests
	{
		/// <summary>
		/// Wraps an upload so the test learns when it ends: done runs only when the runner resumes
		/// this coroutine after first.
		/// </summary>
		static IEnumerator Then(IEnumerator first, Action done)
		{
			yield return first;
			done();
		}

		/// <summary>
		/// Steps frames and sleeps 2 ms between steps, giving the background WWW tasks time to
		/// finish. The condition is checked once more after the ten-second deadline, so a result
		/// arriving on the last step still counts. Otherwise the method returns false, which the
		/// callers assert against.
		/// </summary>
		static bool RunUntil(Func<bool> condition)
		{
			DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
			while (!condition() && DateTime.UtcNow < giveUp)
			{
				FrameLoop.Step();
				Thread.Sleep(2);
			}
			return condition();
		}

		static string[] Uploads(GameServer server)
		{
			// Copies the analytics requests while holding a lock on the server's request list, so
			// the assertions work on a snapshot.
			lock (server.Requests)
			{
				return server.Requests.Where(r => r.Contains("/NavAn/")).ToArray();
			}
		}

		[Fact]
		public void NavigatorEventsGoToTheServerStandInOnePostPerEndpointAndAreThenFlushed()
		{
			FrameLoop.Reset();
			NavigatorAnalytics.Destroy();
			WWWCallHelper.Destroy();
			using (GameServer server = new GameServer(OnlineSession.FreePort()))
			{
				server.Start();
				// The trailing slash matters: the endpoint paths are appended to it, as the
				// asserted request lines show.
				NavigatorAnalytics.ConnectionStringSetting = server.BaseUrl + "/NavAn/";
				try
				{
					NavigatorAnalytics navigator = NavigatorAnalytics.Instance;
					navigator.Initialize(false);
					navigator.TrackRetentionEvent("77", "Login");
					navigator.TrackRetentionEvent("77", "ReturnUser");
					navigator.HealthCheck();

					bool done = false;
					navigator.StartCoroutine(Then(navigator.UploadEventsInner(), () => done = true));
					Assert.True(RunUntil(() => done));
					// The two retention events share one POST and the health check gets its own,
					// so exactly one request is made per endpoint.
					Assert.Equal(new[]
					{
						"POST " + GameServer.ServicePath + "/NavAn/v1/event/retention",
						"POST " + GameServer.ServicePath + "/NavAn/v1/event/healthcheck"
					}, Uploads(server));

					// A second upload with nothing new queued must send nothing. The count staying
					// at 2 shows the events were flushed after the successful post.
					done = false;
					navigator.StartCoroutine(Then(navigator.UploadEventsInner(), () => done = true));
					Assert.True(RunUntil(() => done));
					Assert.Equal(2, Uploads(server).Length);
					Assert.Empty(FrameLoop.Exceptions);
				}
				finally
				{
					NavigatorAnalytics.ConnectionStringSetting = null;
					NavigatorAnalytics.Destroy();
				}
			}
		}

		[Fact]
		public void FailedUploadTellsTheCallerAndKeepsTheEventsForTheNextUpload()
		{
			FrameLoop.Reset();
			NavigatorAnalytics.Destroy();
			WWWCallHelper.Destroy();
			// Nothing listens on this port until the server starts further down, so the first
			// upload is meant to fail.
			int port = OnlineSession.FreePort();
			// Built by hand in the same form as BaseUrl, because no server object exists yet.
			NavigatorAnalytics.ConnectionStringSetting = "http://127.0.0.1:" + port + GameServer.ServicePath + "/NavAn/";
			try
			{
				NavigatorAnalytics navigator = NavigatorAnalytics.Instance;
				navigator.Initialize(false);
				List<string> failures = new List<string>();
				string answer = null;
				navigator.RequestPerformanceSetting((response, navEvent) => answer = response, (error, navEvent) => failures.Add(error));

				bool done = false;
				navigator.StartCoroutine(Then(navigator.UploadEventsInner(), () => done = true));
				Assert.True(RunUntil(() => done));
				// The error callback fired and the response callback did not.
				Assert.NotEmpty(failures);
				Assert.Null(answer);

				using (GameServer server = new GameServer(port))
				{
					server.Start();
					done = false;
					navigator.StartCoroutine(Then(navigator.UploadEventsInner(), () => done = true));
					Assert.True(RunUntil(() => done));
					// After the failure the same event is posted once the server is up, and its
					// response reaches the callback.
					Assert.Equal(new[] { "POST " + GameServer.ServicePath + "/NavAn/v1/event/requestPerformance" }, Uploads(server));
					Assert.Equal("{}", answer);
				}
			}
			finally
			{
				NavigatorAnalytics.ConnectionStringSetting = null;
				NavigatorAnalytics.Destroy();
			}
		}

		[Fact]
		public void SavedAnalyticsDataComesBackForTheSameDeviceAndAnEditedCopyIsRefused()
		{
			// The device id becomes part of the PlayerPrefs key, so both objects share one saved
			// entry.
			LornetroAnalyticsData written = new LornetroAnalyticsData("device-analytics-test");
			written.savedData.pvpHighestRank = 12;
			written.savedData.tutorialEventsTriggered.Add("77intro");
			written.WriteSavedData();

			LornetroAnalyticsData read = new LornetroAnalyticsData("device-analytics-test");
			read.LoadSavedData();
			Assert.Equal(12, read.savedData.pvpHighestRank);
			Assert.Contains("77intro", read.savedData.tutorialEventsTriggered);

			// The key is recomputed with the same LimitByteLength call at 28 bytes, so the test
			// can reach the stored string directly.
			string key = LornetroAnalyticsData.LimitByteLength("bc.analyticsdatadevice-analytics-test", 28);
			// Changing one value inside the stored JSON must make LoadSavedData refuse the copy.
			// Assert.Throws<Exception> passes only for exactly System.Exception, not a subclass.
			PlayerPrefs.SetString(key, PlayerPrefs.GetString(key).Replace("\"pvpHighestRank\":12", "\"pvpHighestRank\":99"));
			Assert.Throws<Exception>(() => read.LoadSavedData());
			// Removes the entry so it does not outlive the test.
			PlayerPrefs.DeleteKey(key);
		}
	}
}
