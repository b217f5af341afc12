using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using online.client.bootstrap;
using online.common.services.accounts;
using StandInServer;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// The game's online manager and its clients, with a session of the server stand-in's player on a free port of 127.0.0.1.
	internal sealed class StandInGame : IDisposable
	{
		public readonly GameServer Server;
		public readonly BlackcombOnlineManager Manager;

		public StandInGame()
		{
			FrameLoop.Reset();
			PlayerPrefs.DeleteAll();
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new GameServer(port);
			Server.Start();
			Server.Player.Login();
			typeof(ServerSelector).GetProperty("SelectedServerUrl").SetValue(null, "http://127.0.0.1:" + port + GameServer.ServicePath);
			GameAccountManager.ResetStaticVariables();
			Manager = BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>());
			Manager.Initialize();
			Manager.RequestFactory.authenticator.SetSession(long.Parse(Server.Player.UserId), Server.Player.SessionToken, null);
		}

		public blackcomb.client.BlackcombClient Client
		{
			get { return Manager.Client; }
		}

		// Runs frames (and lets the server answer) until the condition holds.
		public static void RunUntil(Func<bool> condition)
		{
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (!condition() && DateTime.UtcNow < giveUp)
			{
				FrameLoop.Step();
				Thread.Sleep(2);
			}
			Assert.True(condition(), "timed out");
		}

		// Runs a request to its end and gives its response.
		public static T Run<T>(IServiceRequest<T> request) where T : class
		{
			IRequestHandle<T> handle = request.Execute(10f);
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (handle.MoveNext() && DateTime.UtcNow < giveUp)
			{
				Thread.Sleep(2);
			}
			return handle.Response;
		}

		public void Dispose()
		{
			Server.Dispose();
		}
	}

	public class AccountTests
	{
		[Fact]
		public void LinkedEmailSwitchesIntoTheAccountAndAWrongPasswordIsNotFound()
		{
			using (StandInGame game = new StandInGame())
			{
				GameAccountManager accounts = GameAccountManager.Instance;
				LinkExternalIdentityResponse linked = null;
				accounts.LinkAccount(BentoSocial.WrapperType.RoadhouseSocial, "ana@example.com", "Secret123", false, resp => linked = resp, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => linked != null);
				Assert.Equal(LinkExternalIdentityResult.Result.SUCCESS, linked.results[0].result);
				Assert.True(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.RoadhouseSocial));
				Assert.False(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.Facebook));

				LoginResponse switched = null;
				accounts.onSwitchSuccess += resp => switched = resp;
				accounts.SwitchAccountByEmail("ana@example.com", "wrong-password");
				StandInGame.RunUntil(() => switched != null);
				Assert.Equal("NOT_FOUND", switched.result);

				switched = null;
				accounts.SwitchAccountByEmail("ana@example.com", "Secret123");
				StandInGame.RunUntil(() => switched != null);
				Assert.Equal("SUCCESS", switched.result);
				Assert.Equal(game.Server.Player.UserId, accounts.LoginUserId);
				Assert.Equal("ana@example.com", accounts.LoginUserEmail);
				Assert.Equal(game.Server.Player.SessionToken, game.Manager.RequestFactory.authenticator.sessionToken);
			}
		}

		[Fact]
		public void UnlinkingRemovesOnlyThatProvidersIdentity()
		{
			using (StandInGame game = new StandInGame())
			{
				GameAccountManager accounts = GameAccountManager.Instance;
				int links = 0;
				accounts.LinkAccount(BentoSocial.WrapperType.RoadhouseSocial, "ana@example.com", "Secret123", false, resp => links++, code => Assert.Fail(code.ToString()));
				accounts.LinkAccount(BentoSocial.WrapperType.GooglePlay, "g-77", "gtoken", false, resp => links++, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => links == 2);

				UnlinkExternalIdentityResponse unlinked = null;
				accounts.UnlinkAccount(BentoSocial.WrapperType.GooglePlay, resp => unlinked = resp, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => unlinked != null);
				Assert.False(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.GooglePlay));
				Assert.True(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.RoadhouseSocial));
			}
		}

		sealed class SignInPlatform : ISocialPlatform, ILocalUser
		{
			public bool answer;
			public int asked;

			public ILocalUser localUser { get { return this; } }
			public bool authenticated { get { return answer && asked > 0; } }
			public void Authenticate(Action<bool> callback) { asked++; callback(answer); }
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) { }
			public void ShowAchievementsUI() { }
		}

		[Fact]
		public void SignedOutAnswerStopsFurtherSocialLoginUntilTheUserAsks()
		{
			FrameLoop.Reset();
			PlayerPrefs.DeleteAll();
			SocialLoginHelper.ResetStaticVariables();
			SignInPlatform platform = new SignInPlatform();
			ISocialPlatform before = Social.Active;
			Social.Active = platform;
			try
			{
				bool? result = null;
				SocialLoginHelper.AuthenticateIfPreviouslySignedIn(ok => result = ok);
				Assert.False(result);
				Assert.Equal(0, platform.asked);

				SocialLoginHelper.Authenticate(ok => result = ok);
				Assert.False(result);
				Assert.False(SocialLoginHelper.ShouldAttemptSocialLogin);

				result = null;
				platform.answer = true;
				SocialLoginHelper.Authenticate(ok => result = ok);
				Assert.False(result);
				Assert.Equal(1, platform.asked);

				int succeeded = 0;
				SocialLoginHelper.LoginSucceeded += () => succeeded++;
				SocialLoginHelper.Authenticate(ok => result = ok, true);
				Assert.True(result);
				Assert.Equal(1, succeeded);
				Assert.True(SocialLoginHelper.ShouldAttemptSocialLogin);
			}
			finally
			{
				Social.Active = before;
			}
		}
	}
}
