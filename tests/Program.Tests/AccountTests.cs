using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using blackcomb.common.services.inventory;
using online.client.bootstrap;
using online.common.services.accounts;
using StandInServer;
using TalviNia.BentoIdentity;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// The game's online manager and its clients, with a session of the server stand-in's player on a free port of 127.0.0.1.
	internal sealed class StandInGame : IDisposable
	{
		/// <summary>
		/// Tests read its Player, Requests, Port and StateFile to see what the client did on the
		/// server side.
		/// </summary>
		public readonly GameServer Server;
		public readonly BlackcombOnlineManager Manager;
		/// <summary>
		/// Captured when the game is made, so Dispose can put GameLoader.DataManager back if a test
		/// replaced it.
		/// </summary>
		private readonly Lornetro.SimDataManager data = GameLoader.DataManager;
		/// <summary>
		/// The asset hook as it stood before UsePrefabsOfTheStart may overwrite it; Dispose
		/// restores this value.
		/// </summary>
		private readonly Func<string, Type, UnityEngine.Object> unlisted = UnityEngine.StandIn.Assets.Unlisted;

		public StandInGame()
		{
			// Reset comes first so objects, timers, coroutines and recorded exceptions left by an
			// earlier test cannot run or be reported here; DeleteAll clears any account the
			// previous test saved on the "device".
			FrameLoop.Reset();
			PlayerPrefs.DeleteAll();
			// The port is picked before the server exists because the same number is used both to
			// start it and to build the service URL below.
			int port = OnlineSession.FreePort();
			Server = new GameServer(port);
			Server.Start();
			Server.Player.Login();
			// Set through reflection with a null target, because the property is static; the URL
			// is the loopback address, the port and the server's service path joined together.
			typeof(ServerSelector).GetProperty("SelectedServerUrl").SetValue(null, "http://127.0.0.1:" + port + GameServer.ServicePath);
			// Account statics are cleared before the manager is created, so the new manager does
			// not pick up a login left by another test.
			GameAccountManager.ResetStaticVariables();
			Manager = BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>());
			Manager.Initialize();
			// The user id is held as a string on the server but parsed to a long here; a
			// non-numeric id would throw FormatException before any test runs.
			Manager.RequestFactory.authenticator.SetSession(long.Parse(Server.Player.UserId), Server.Player.SessionToken, null);
		}

		public blackcomb.client.BlackcombClient Client
		{
			get { return Manager.Client; }
		}

		// Runs frames (and lets the server answer) until the condition holds.
		public static void RunUntil(Func<bool> condition)
		{
			// The limit is wall-clock time, not a frame count, so a slow answer gets 15 real
			// seconds whatever FrameLoop.FrameTime is; each pass steps one frame and then sleeps 2
			// ms.
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (!condition() && DateTime.UtcNow < giveUp)
			{
				FrameLoop.Step();
				Thread.Sleep(2);
			}
			// The condition is checked again after the loop, so a time-out fails here; the message
			// names the top screen and lists every exception the frame loop caught, one per line.
			Assert.True(condition(), "timed out; top screen " + ScreenManager.Instance.GetTopScreen() + string.Concat(FrameLoop.Exceptions.ConvertAll(e => "\n" + e)));
		}

		// Runs a request to its end and gives its response.
		public static T Run<T>(IServiceRequest<T> request) where T : class
		{
			// Unlike RunUntil, no frames are stepped here: only the handle's MoveNext is called,
			// so this suits requests that need no frame-driven scripts.
			IRequestHandle<T> handle = request.Execute(10f);
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (handle.MoveNext() && DateTime.UtcNow < giveUp)
			{
				Thread.Sleep(2);
			}
			// Read once the loop ends, whether because the handle finished or because the 15
			// seconds ran out.
			return handle.Response;
		}

		// The prefabs the game loads by name made as the start makes them (its asset hook), until the game is disposed.
		public void UsePrefabsOfTheStart()
		{
			// Fetches the private static Unlisted method of Start.BootScene; GetMethod returns
			// null if no method has that name and those binding flags.
			System.Reflection.MethodInfo startsPrefab = typeof(Start.BootScene).GetMethod("Unlisted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			// From now on, any Assets.Find that asks the host for unlisted assets goes through the
			// start's method; reflection wraps its exceptions in TargetInvocationException.
			UnityEngine.StandIn.Assets.Unlisted = (path, type) => (UnityEngine.Object)startsPrefab.Invoke(null, new object[] { path, type });
		}

		// Stops the server and gives back the tuning data, social sign-in and prefabs the test may have replaced.
		public void Dispose()
		{
			// The server is stopped before the statics are restored, so no late answer can reach a
			// restored hook.
			Server.Dispose();
			GameLoader.DataManager = data;
			BentoSocial.ResetStaticVariables();
			UnityEngine.StandIn.Assets.Unlisted = unlisted;
		}
	}

	public class AccountTests
	{
		[Fact]
		public void LinkedIdentitiesAreKeptPerProviderAndUnlinkingRemovesOnlyThatOne()
		{
			using (StandInGame game = new StandInGame())
			{
				GameAccountManager accounts = GameAccountManager.Instance;
				LinkExternalIdentityResponse email = null, google = null;
				// The failure callback fails the test with the error code. The two links run one
				// after the other, each waiting for its response, so the server sees them in
				// order.
				accounts.LinkAccount(BentoSocial.WrapperType.RoadhouseSocial, "ana@example.com", "Secret123", false, resp => email = resp, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => email != null);
				accounts.LinkAccount(BentoSocial.WrapperType.GooglePlay, "g-77", "gtoken", false, resp => google = resp, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => google != null);
				// Only the e-mail result is checked for SUCCESS, but both wrappers must report
				// being linked; Facebook was never linked and must stay false.
				Assert.Equal(LinkExternalIdentityResult.Result.SUCCESS, email.results[0].result);
				Assert.True(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.RoadhouseSocial));
				Assert.True(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.GooglePlay));
				Assert.False(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.Facebook));

				UnlinkExternalIdentityResponse unlinked = null;
				// Unlinking GooglePlay must leave the RoadhouseSocial link untouched, showing that
				// links are stored per provider.
				accounts.UnlinkAccount(BentoSocial.WrapperType.GooglePlay, resp => unlinked = resp, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => unlinked != null);
				Assert.False(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.GooglePlay));
				Assert.True(accounts.IsLinkedWithWrapper(BentoSocial.WrapperType.RoadhouseSocial));
			}
		}

		// After a reset the device holds no account and the game asks for a new one: the server makes it, with a new user id,
		// and keeps the old account (in its saved state too), whose user still logs in to it.
		[Fact]
		public void CreateAfterAResetMakesANewAccountAndKeepsTheOld()
		{
			// A temporary file holds the server's saved state, so the old account can be read back
			// after a restart.
			string state = System.IO.Path.GetTempFileName();
			using (StandInGame game = new StandInGame())
			{
				game.Server.StateFile = state;
				string oldUser = game.Server.Player.UserId, oldSecret = game.Server.Player.AccountSecret;
				// The credit goes to the old player before the new login, so its gold total is
				// what proves, after the restart, that the old account was kept.
				game.Server.Player.Credit(ItemDefIds.GOLD, 123);
				string userId = null;
				bool created = false;

				GameAccountManager.Instance.Login((id, isNew) => { userId = id; created = isNew; }, code => Assert.Fail(code.ToString()));
				StandInGame.RunUntil(() => userId != null);

				Assert.True(created);
				Assert.NotEqual(oldUser, userId);
				// The new account's gold must be 2000, not the credited 123 or a sum, which shows
				// it is a fresh account and not the old one.
				Assert.Equal(2000, game.Server.Player.Items.Single(i => i.itemDef_id == ItemDefIds.GOLD).quantity);
				game.Server.Dispose();
				// Reuses the same port and state file, so the restarted server loads the state the
				// first one saved on disposal.
				using (GameServer restarted = new GameServer(game.Server.Port) { StateFile = state })
				{
					restarted.Start();
					LoginResponse back = StandInGame.Run(game.Client.AccountsClient.Login(oldUser, oldSecret));
					Assert.Equal(oldUser, back.userId);
					Assert.False(back.created);
					// 2123 is 2000 plus the 123 credited at the start, so the old account kept its
					// balance through the save and reload.
					Assert.Equal(2123, restarted.Player.Items.Single(i => i.itemDef_id == ItemDefIds.GOLD).quantity);
				}
			}
			System.IO.File.Delete(state);
		}

		// The e-mail login screen as its prefab would be: the e-mail and password fields, tagged, under the screen object.
		static BlackcombEmailLoginScreen PushEmailLoginScreen(out UIInput email, out UIInput password)
		{
			// The screen object is placed under the ScreenManager's transform, as the screen's
			// prefab would be.
			GameObject screen = new GameObject("BlackcombEmailLoginScreen");
			screen.transform.SetParent(ScreenManager.Instance.transform, false);
			// Both fields are made before the screen component is added, so they already exist
			// when it is attached.
			email = Field(screen, "EmailField");
			password = Field(screen, "PasswordField");
			screen.AddComponent<BlackcombEmailLoginScreen>();
			return ScreenManager.Instance.PushScreen<BlackcombEmailLoginScreen>();
		}

		static UIInput Field(GameObject screen, string tag)
		{
			GameObject field = new GameObject(tag);
			field.transform.SetParent(screen.transform, false);
			// Tags the field with the same string as its name, so it can be looked up by tag.
			RagTag.Add(field, tag);
			return field.AddComponent<UIInput>();
		}

		static void Login(BlackcombEmailLoginScreen screen, UIInput email, UIInput password, string emailText, string passwordText, Func<bool> done)
		{
			email.value = emailText;
			password.value = passwordText;
			// Called as the login button would call it; RunUntil then steps frames until the given
			// condition holds.
			screen.OnLogin();
			StandInGame.RunUntil(done);
		}

		[Fact]
		public void EmailLoginScreenRefusesBadInputAndWrongPasswordsAndLogsInWithTheRightOne()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				BentoSocialUI.ResetStaticVariables();
				GameAccountManager accounts = GameAccountManager.Instance;
				// Links an e-mail identity with a password to the server's player, so a login with
				// those credentials resolves to that user.
				game.Server.LinkIdentity(game.Server.Player.UserId, ExternalIdentityProvider.Roadhouse.ToString(), "ana@example.com", "Secret123");
				UIInput email, password;
				BlackcombEmailLoginScreen screen = PushEmailLoginScreen(out email, out password);
				// The request count is noted first so the malformed-address case can show that it
				// sent nothing to the server.
				int requests = game.Server.Requests.Count;

				// A malformed address must produce a popup and, as the next line checks, no
				// request at all.
				Login(screen, email, password, "not-an-email", "Secret123", () => ScreenManager.Instance.GetTopScreen() is GenericPopupThree);
				Assert.Equal(requests, game.Server.Requests.Count);
				ScreenManager.Instance.PopScreen();

				// The wrong password must also produce a popup and leave LoginUserId null; after
				// the popup is popped, the e-mail screen must be on top again.
				Login(screen, email, password, "ana@example.com", "Wrong1234", () => ScreenManager.Instance.GetTopScreen() is GenericPopupThree);
				Assert.Null(accounts.LoginUserId);
				ScreenManager.Instance.PopScreen();
				Assert.Same(screen, ScreenManager.Instance.GetTopScreen());

				// With the right password, the login user id and e-mail must match the server's
				// player.
				Login(screen, email, password, "ana@example.com", "Secret123", () => accounts.LoginUserId != null);
				Assert.Equal(game.Server.Player.UserId, accounts.LoginUserId);
				Assert.Equal("ana@example.com", accounts.LoginUserEmail);
				// The loading screen is popped by type before waiting for BentoSocialUI to report
				// that login is complete.
				ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
				StandInGame.RunUntil(() => BentoSocialUI.IsLoginComplete);

				Login(screen, email, password, "ana@example.com", "Wrong1234", () => ScreenManager.Instance.GetTopScreen() is GenericPopupThree);
				// Contains searches the server's whole request log, so this only shows that a
				// getUserByEmail POST was made at some point in the test.
				Assert.Contains("POST " + StandInServer.GameServer.ServicePath + "/accounts/getUserByEmail", game.Server.Requests);
			}
		}

		[Fact]
		public void IdentityFlowLinksASignedInIdentityAndEndsASignedOutLoginAfterItsPopup()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				BentoSocial.ResetStaticVariables();
				// The social component is made and initialized on a new object after its statics
				// are reset, so its wrappers start out as they do on a fresh boot.
				new GameObject("social").AddComponent<BentoSocial>().Initialize();
				ExternalIdentityFlow flow = new ExternalIdentityFlow();
				IdentityFlowResult result = null;

				flow.Login(new ExternalIdentity(BentoSocial.WrapperType.Facebook), r => result = r);
				// With Facebook not signed in, the failure popup appears at once, and no result is
				// given until its button is clicked.
				GenericPopupOne failed = Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen());
				Assert.Null(result);
				failed.OnButtonClick();
				Assert.NotEqual(IdentityFlowResult.Code.Success, result.code);
				Assert.Null(ScreenManager.Instance.GetTopScreen());

				BentoSocialWrapper google = BentoSocial.instance.activeWrappers[BentoSocial.WrapperType.GooglePlay];
				// The GooglePlay wrapper's state is set directly to LoggedIn, so Link treats the
				// identity as already signed in.
				google.connectionState = BentoSocialWrapper.State.LoggedIn;
				ExternalIdentity identity = new ExternalIdentity(BentoSocial.WrapperType.GooglePlay);
				result = null;
				flow.Link(identity, r => result = r, new IdentityAuthData("g-77", "gtoken"), false);
				// The loading screen is shown before any answer arrives; the success popup appears
				// only after frames let the server respond.
				Assert.IsType<BentoLoadingScreen>(ScreenManager.Instance.GetTopScreen());
				StandInGame.RunUntil(() => ScreenManager.Instance.GetTopScreen() is GenericPopupFour);
				((GenericPopupFour)ScreenManager.Instance.GetTopScreen()).OnButtonClick();
				Assert.Equal(IdentityFlowResult.Code.Success, result.code);
				Assert.True(identity.IsLinked());
				Assert.Null(ScreenManager.Instance.GetTopScreen());

				// A second Link of an identity that is already linked must give Success
				// synchronously and add no request to the server's log.
				int requests = game.Server.Requests.Count;
				result = null;
				flow.Link(identity, r => result = r, new IdentityAuthData("g-77", "gtoken"), false);
				Assert.Equal(IdentityFlowResult.Code.Success, result.code);
				Assert.Equal(requests, game.Server.Requests.Count);
			}
		}

		[Fact]
		public void IdentityFlowEndsAnInviteWhoseLoginFailsAfterItsPopups()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				BentoSocial.ResetStaticVariables();
				new GameObject("social").AddComponent<BentoSocial>().Initialize();
				IdentityFlowResult result = null;

				// The invite's failed login shows two popups in turn; the result is given only
				// after the second one is clicked.
				new ExternalIdentityFlow().Invite(new ExternalIdentity(BentoSocial.WrapperType.Facebook), r => result = r);
				Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen()).OnButtonClick();
				Assert.Null(result);
				Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen()).OnButtonClick();
				Assert.NotEqual(IdentityFlowResult.Code.Success, result.code);
				Assert.Null(ScreenManager.Instance.GetTopScreen());
			}
		}

		/// <summary>
		/// A scripted platform that is also its own local user. Authenticate calls back at once
		/// with the configured answer and counts the calls; authenticated is true only once it has
		/// been asked and the answer is true.
		/// </summary>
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
			// This test needs no server, so it resets the frame loop, prefs and helper statics
			// itself.
			FrameLoop.Reset();
			PlayerPrefs.DeleteAll();
			SocialLoginHelper.ResetStaticVariables();
			SignInPlatform platform = new SignInPlatform();
			ISocialPlatform before = Social.Active;
			Social.Active = platform;
			try
			{
				bool? result = null;
				// With no earlier sign-in, the helper gives false without asking the platform at
				// all, so asked stays 0.
				SocialLoginHelper.AuthenticateIfPreviouslySignedIn(ok => result = ok);
				Assert.False(result);
				Assert.Equal(0, platform.asked);

				// Asks the platform once (asked becomes 1); the refusal turns
				// ShouldAttemptSocialLogin off.
				SocialLoginHelper.Authenticate(ok => result = ok);
				Assert.False(result);
				Assert.False(SocialLoginHelper.ShouldAttemptSocialLogin);

				result = null;
				platform.answer = true;
				// Even though the platform would now say yes, it is not asked again (asked stays
				// 1) and the result is false: a refusal stops automatic sign-in.
				SocialLoginHelper.Authenticate(ok => result = ok);
				Assert.False(result);
				Assert.Equal(1, platform.asked);

				int succeeded = 0;
				SocialLoginHelper.LoginSucceeded += () => succeeded++;
				// Passing true lets a request the user made get through: the result is true,
				// LoginSucceeded fires once and ShouldAttemptSocialLogin turns back on.
				SocialLoginHelper.Authenticate(ok => result = ok, true);
				Assert.True(result);
				Assert.Equal(1, succeeded);
				Assert.True(SocialLoginHelper.ShouldAttemptSocialLogin);
			}
			finally
			{
				// Restored in finally, so a failed assert does not leave the scripted platform
				// active for later tests.
				Social.Active = before;
			}
		}
	}
}
