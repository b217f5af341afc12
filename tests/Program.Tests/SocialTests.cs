/*
 * Drives the social, invitation, relation, gifting and chat-ticker code against a local GameServer
 * or a bare HttpListener, with the frame loop stepped by hand while answers arrive on other
 * threads. RunUntil polls a condition between frames, and Factory gives every client a
 * RequestFactory that already holds a session. Each test first resets the frame loop and the
 * static state of the managers it uses. After that it starts those managers over their clients,
 * and only then makes calls and checks their callbacks and the server's request log. Callback
 * order is checked by appending labels to one shared list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using common.x.tinyjson;
using online.client.bootstrap;
using online.client.services.invitation;
using online.client.services.relation;
using online.common;
using online.common.services.gifting;
using online.common.services.invitation;
using online.common.services.photon;
using online.common.services.relation;
using StandInServer;
using TalviNia.Gifting;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// Social sign-in, friends and invitations: the game's managers over its own clients, against the server stand-in.
	public class SocialTests
	{
		/// <summary>
		/// Steps the frame loop one frame at a time, sleeping 2 ms between steps, until the
		/// condition holds or 10 seconds of wall-clock time have passed.
		/// </summary>
		static bool RunUntil(Func<bool> condition)
		{
			DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
			while (!condition() && DateTime.UtcNow < giveUp)
			{
				FrameLoop.Step();
				Thread.Sleep(2);
			}
			// The condition is tested once more after the loop, so one that turns true on the last
			// step still counts as met.
			return condition();
		}

		/// <summary>
		/// Each call adds a new GameObject carrying its own UnityHttpProvider, so two factories in
		/// one test do not share a provider.
		/// </summary>
		static RequestFactory Factory(string baseUrl)
		{
			UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
			RequestFactory factory = new RequestFactory("device-1", ClientType.Android, "1.2.3", baseUrl, http, null, UseHttps.Url, null, null);
			// The session for user 42 is set before any request is built from this factory, so
			// every request it makes carries that user and token.
			factory.authenticator.SetSession(42, "token-42", null);
			return factory;
		}

		[Fact]
		public void GooglePlaySignInFromTheLoginScreenAnswersNotSignedInAndShowsTheFailedSignInPopup()
		{
			using (StandInGame game = new StandInGame())
			{
				// The screen and social statics are cleared first, so no screen or login state
				// from an earlier test is on the stack.
				ScreenManager.ResetStaticVariables();
				BentoSocialUI.ResetStaticVariables();
				new GameObject("social").AddComponent<BentoSocial>().Initialize();
				GameObject popup = new GameObject("GenericPopupOne");
				popup.transform.SetParent(ScreenManager.Instance.transform, false);
				GameObject title = new GameObject("TitleLabel");
				title.transform.SetParent(popup.transform, false);
				RagTag.Add(title, "TitleLabel");
				UILabel titleLabel = title.AddComponent<UILabel>();
				// The popup component is added only after its tagged title child exists, the same
				// order MakeEmptyTrooperViewPopup uses.
				popup.AddComponent<GenericPopupOne>();
				SocialWrapperLoginScreen screen = ScreenManager.Instance.PushScreen<SocialWrapperLoginScreen>();

				screen.OnGooglePlayLoginButton();

				GenericPopupOne failed = Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen());
				// The popup's title has to equal the localised text for that key, and the
				// GooglePlay wrapper has to be logged out.
				Assert.Equal(TalviNia.LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 5456)), titleLabel.text);
				Assert.Equal(BentoSocialWrapper.State.LoggedOut, BentoSocial.instance.activeWrappers[BentoSocial.WrapperType.GooglePlay].connectionState);
				// Closing the popup pops it, leaving the login screen on top with login still not
				// complete.
				failed.OnButtonClick();
				Assert.Same(screen, ScreenManager.Instance.GetTopScreen());
				Assert.False(BentoSocialUI.IsLoginComplete);
			}
		}

		[Fact]
		public void InvitationAndRelationCallsReachTheServerAndTellTheManagersListenersBeforeTheCaller()
		{
			FrameLoop.Reset();
			InvitationManager.ResetStaticVariables();
			RelationManager.ResetStaticVariables();
			using (GameServer server = new GameServer(OnlineSession.FreePort()))
			{
				server.Start();
				RequestFactory factory = Factory(server.BaseUrl);
				InvitationClient invitationClient = new InvitationClient(factory, null);
				InvitationManager.Instance.StartManager(invitationClient);
				// The relation client is built over the same factory and the same invitation
				// client that the invitation manager uses.
				RelationManager.Instance.StartManager(new RelationClient(factory, invitationClient, null));

				List<string> seen = new List<string>();
				InvitationManager.Instance.onRefreshInvitationsSuccess += response => seen.Add("invitations event");
				RelationManager.Instance.onAddRelationSuccess += response => seen.Add("relation event");
				InvitationManager.Instance.RefreshAllInvitations(response => seen.Add("invitations caller"));
				// The test waits until both the event and the caller have answered before making
				// the second call. That way the two requests cannot interleave, and the final
				// order only reflects listener-before-caller within each call.
				Assert.True(RunUntil(() => seen.Count == 2));
				RelationManager.Instance.AddRelation(7, 3, response => seen.Add("relation caller"));
				Assert.True(RunUntil(() => seen.Count == 4));

				Assert.Equal(new[] { "invitations event", "invitations caller", "relation event", "relation caller" }, seen);
				// The server logs each request as its method and path, so these entries show that
				// both calls reached it.
				Assert.Contains("POST " + GameServer.ServicePath + "/inviteget", server.Requests);
				Assert.Contains("POST " + GameServer.ServicePath + "/relationadd", server.Requests);
			}
		}

		[Fact]
		public void InvitationPastTheLimitIsRefusedWithoutACallAndAFailedCallReachesTheGenericFailure()
		{
			FrameLoop.Reset();
			InvitationManager.ResetStaticVariables();
			using (GameServer server = new GameServer(OnlineSession.FreePort()))
			{
				server.Start();
				InvitationClient invitationClient = new InvitationClient(Factory(server.BaseUrl), null);
				// The limit and one pending invitation of type 3 are fed to the client before the
				// manager starts. A send of type 3 is then refused locally with
				// Failure_InvitationOverflow, and no /invitesend request is made.
				invitationClient.OnInvitationLimitChanged(3, 1);
				invitationClient.OnInvitationReceived(new InvitationDTO { id = 90, invitationType = 3, status = InvitationStatus.Pending });
				InvitationManager.Instance.StartManager(invitationClient);
				InvitationSendResponse sent = null;
				InvitationManager.Instance.SendInvitation(7, 3, response => sent = response);
				Assert.True(RunUntil(() => sent != null));
				Assert.Equal(InvitationResponseStatus.Failure_InvitationOverflow, sent.responseStatus);
				Assert.DoesNotContain(server.Requests, r => r.Contains("/invitesend"));

				// The manager is started again over a client whose base URL ends in /gone, and the
				// cancel call below is expected to fail there.
				InvitationManager.Instance.StartManager(new InvitationClient(Factory(server.BaseUrl + "/gone"), null));
				List<string> seen = new List<string>();
				InvitationManager.Instance.onGenericServerFailure += () => seen.Add("event");
				InvitationManager.Instance.onCancelInvitationSuccess += response => seen.Add("success");
				// Both success paths would add "success", so its absence from the list shows that
				// neither success handler ran.
				InvitationManager.Instance.CancelInvitation(90, response => seen.Add("success"), () => seen.Add("caller"));
				Assert.True(RunUntil(() => seen.Count == 2));
				Assert.Equal(new[] { "event", "caller" }, seen);
			}
		}

		[Fact]
		public void QueuedGiftsGoOutTogetherInOneBatchOnceTheTimerRunsOut()
		{
			FrameLoop.Reset();
			int port = OnlineSession.FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			List<string> paths = new List<string>();
			string body = null;
			// This background task serves requests until the listener stops. Stop makes GetContext
			// throw, which ends the task through the catch. Each request overwrites body, records
			// its path and gets "{}" back as JSON.
			Task.Run(() =>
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
					using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}
					// Paths are added under a lock because this task runs on a thread other than
					// the test's.
					lock (paths)
					{
						paths.Add(context.Request.Url.AbsolutePath);
					}
					byte[] answer = Encoding.UTF8.GetBytes("{}");
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
			});
			try
			{
				// With 2f as the third argument, a first Tick of 1.5 leaves both commands queued.
				// A further Tick of 0.5 (2.0 in all) empties the queue and sends them.
				GiftingController gifting = new GiftingController(Factory("http://127.0.0.1:" + port), null, 2f);
				gifting.QueueSendGift(5, 7, false, "for you", null);
				gifting.QueueUseGiftCard(8, 33, "card", null);
				gifting.Tick(1.5f);
				Assert.Equal(2, gifting.PendingCommands.Count);
				gifting.Tick(0.5f);
				Assert.Empty(gifting.PendingCommands);
				Assert.True(RunUntil(() => paths.Count > 0));

				// A single path in the list means both commands went out in one request. That is
				// why the body, which is overwritten on every request, holds both of them.
				Assert.Equal(new[] { "/gifting/batch" }, paths);
				// The parsed body shows how the queue calls map to fields. QueueSendGift(5, 7, …)
				// becomes giftDef_id 5 for to_user_id 7, and QueueUseGiftCard(8, 33, …) becomes
				// user_id 8 with giftCard_id 33.
				SendCollectIgnoreRequest sent = JSON.Load(body).Make<SendCollectIgnoreRequest>();
				Assert.Equal(7, sent.sendGifts.Single().to_user_id);
				Assert.Equal(5, sent.sendGifts.Single().giftDef_id);
				Assert.Equal(33, sent.sendGiftCards.Single().giftCard_id);
				Assert.Equal(8, sent.sendGiftCards.Single().user_id);
			}
			finally
			{
				// Stopping in finally ends the listener task even when an assertion above has
				// failed.
				listener.Stop();
			}
		}

		[Fact]
		public void ChatServiceTicksNoMoreOftenThanTheDelayItWasMadeWith()
		{
			FrameLoop.Reset();
			// Made with 60000, the ticker is expected to tick exactly once across ten frames after
			// BeginServiceTick.
			IPhotonServiceTicker ticker = PhotonServiceTickerFactory.MakeServiceTicker(60000);
			int ticks = 0;
			ticker.OnServiceTick += () => ticks++;
			ticker.BeginServiceTick();
			FrameLoop.RunFrames(10);
			Assert.Equal(1, ticks);
		}
	}
}
