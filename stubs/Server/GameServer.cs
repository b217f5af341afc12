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
using System.Text.RegularExpressions;
using System.Threading;
using blackcomb.common.services;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.dailyRewards;
using blackcomb.common.services.inventory;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using common.x.tinyjson;
using common.x.tinyjson.types;
using online.common;
using online.common.services.accounts;
using online.common.services.dailyrewards;
using online.common.services.itemtx;

namespace StandInServer
{
	public partial class GameServer : IDisposable
	{
		public const string ServicePath = "/blackcomb-backend-service";

		private readonly HttpListener listener = new HttpListener();
		private readonly List<Route> routes;
		private readonly Dictionary<string, Func<Route, object, object, object>> handlers;
		private Thread thread;

		public PlayerState Player = new PlayerState();

		public readonly List<string> Requests = new List<string>();

		public GameServer(int port)
		{
			Port = port;
			Data = ServerData.Load();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Prefixes.Add("http://localhost:" + port + "/");
			routes = RouteTable.Build(typeof(RhRoute).Assembly);
			handlers = new Dictionary<string, Func<Route, object, object, object>>
			{
				{ "/healthcheck", HealthCheck },
				{ "/accounts/create", Login },
				{ "/accounts/login", Login },
				{ "/accounts/loginByEmail", Login },
				{ "/blackcombStart", (route, request, response) => StartSocial(Start(route, request, response)) },
				{ "/accounts/getUserByEmail", GetUserByEmail },
				{ "/accounts/linkExternalIdentity", LinkExternalIdentity },
				{ "/accounts/unlinkExternalIdentity", UnlinkExternalIdentity },
				{ "/blackcombUpdateTeamDecks", UpdateTeamDecks },
				{ "/blackcombDailyRewards", DailyRewards },
				{ "/blackcombChallenge/collectRewards", CollectChallengeRewards },
				{ "/blackcombQuestSysStart", StartQuests },
				{ "/blackcombFragmentClaim", ClaimFromFragments },
				{ "/blackcombFragmentConvert", ConvertFragments },
				{ "/blackcombItemTxUpdate", UpdateItems },
				{ "/iap/verify", VerifyPurchase },
				{ "/blackcombGacha", OpenGacha },
				{ "/blackcombSacrifice", Sacrifice },
				{ "/blackcombSacrificeLoot", SacrificeLoot },
				{ "/blackcombIntervalRewardFirstInteract", FirstIntervalRewardInteraction },
				{ "/blackcombIntervalRewardClaim", ClaimIntervalReward },
				{ "/blackcombCheat", Cheat },
				{ "/blackcombMatchStart", MatchStart },
				{ "/blackcombMatchEnd", MatchEnd },
				{ "/blackcombMatchStartAndEnd", MatchStartAndEnd },
				{ "/blackcombMatchError", MatchError },
				{ "/blackcombRevive", Revive },
				{ "/asyncPVPOpponents", PvpOpponents },
				{ "/asyncPVPMatchStart", PvpMatchStart },
				{ "/asyncPVPMatchEnd", PvpMatchEnd },
				{ "/asyncPVPTeamUpdate", PvpTeamUpdate },
				{ "/asyncPVPGetDefenseTeam", PvpDefenseTeam },
				{ "/asyncPVPGetPlayerData", PvpPlayerData },
				{ "/asyncPVPGetUIDefenseTeam", PvpOwnDefenseTeam },
				{ "/asyncPVPRanking", PvpRanking },
				{ "/asyncPVPDefHistory", PvpDefenseHistory },
				{ "/asyncPVPNewHistoryCount", PvpNewHistoryCount },
				{ "/asyncPVPMatchError", PvpMatchError },
				{ "/asyncPVPPeriodReward", PvpPeriodReward },
				{ "/itemtx/start", (route, request, response) => Player.ItemTxStart() },
				{ "/inviteget", GetInvitations },
				{ "/invitesend", SendInvitation },
				{ "/invitesetstatus", SetInvitationStatus },
				{ "/invitecancel", CancelInvitation },
				{ "/gifting/start", StartGifting },
				{ "/gifting/refresh", RefreshGifting },
				{ "/gifting/batch", GiftingBatch },
				{ "/blackcombRemoveRelation", RemoveRelations },
				{ "/blackcombRecommendedFriends", RecommendedFriends },
				{ "/social/reportFriends", ReportFriends },
				{ "/blackcombRemoteInspect", RemoteInspect },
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
			LoadState();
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
			Match tokens = route.Pattern.Match(path);
			foreach (string token in route.Pattern.GetGroupNames().Where(name => !char.IsDigit(name[0])))
			{
				if (route.RequestType != null)
				{
					requestDto = requestDto ?? Activator.CreateInstance(route.RequestType);
					Dtos.Set(requestDto, token, Uri.UnescapeDataString(tokens.Groups[token].Value));
				}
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
			SaveState();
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

		// The identities linked with the player's account: provider, id and the token (for e-mail, the password).
		private List<ExternalAuthentication> identities = new List<ExternalAuthentication>();

		// The team decks saved by gameplay mode, with the default tab of each.
		private Dictionary<string, BlackcombTeamDeckDto[]> teamDecks = new Dictionary<string, BlackcombTeamDeckDto[]>();
		private Dictionary<string, int> defaultDecks = new Dictionary<string, int>();

		// The game's data, as the server holds it (item definitions, loot tables, quests and the like); none until it is given.
		public Lornetro.SimDataManager Data
		{
			get { return Player.Data; }
			set { Player.Data = value; }
		}

		// Links an identity with a user's account, as the game's link call does from that user's device.
		public LinkExternalIdentityResult.Result LinkIdentity(string userId, string provider, string uid, string token)
		{
			Saved account = Accounts.FirstOrDefault(a => a.Player.UserId == userId);
			LinkExternalIdentityResult.Result result = account == null ? LinkExternalIdentityResult.Result.UNKNOWN_ERROR : Link(account, new ExternalAuthentication { provider = provider, uid = uid, token = token });
			SaveState();
			return result;
		}

		// The account that holds an identity.
		private Saved Holder(string provider, string uid)
		{
			return Accounts.FirstOrDefault(a => a.Identities.Any(i => i.provider == provider && i.uid == uid));
		}

		private Saved EmailAccount(string email, string password)
		{
			return Accounts.FirstOrDefault(a => a.Identities.Any(i => (i.provider == ExternalIdentityProvider.Roadhouse.ToString() || i.provider == ExternalIdentityProvider.Email.ToString())
				&& string.Equals(i.uid, email, StringComparison.OrdinalIgnoreCase) && i.token == password));
		}

		private static ExternalIdentityDTO[] IdentityDtos(Saved account)
		{
			return account.Identities.Select(i => new ExternalIdentityDTO { provider = i.provider, id = i.uid, displayName = i.uid }).ToArray();
		}

		// A create makes a new account (with a user id no other account has), where one is in play; a login plays the
		// account of its user, e-mail or identities.
		private object Login(Route route, object request, object response)
		{
			LoginByEmailRequest byEmail = request as LoginByEmailRequest;
			LoginRequest login = request as LoginRequest;
			Saved account = State;
			if (byEmail != null)
			{
				account = EmailAccount(byEmail.email, byEmail.password);
			}
			else if (login != null && login.userId == null && login.externalAuthentications != null)
			{
				account = Accounts.FirstOrDefault(a => login.externalAuthentications.All(auth => a.Identities.Any(i => i.provider == auth.provider && i.uid == auth.uid)));
			}
			else if (login != null)
			{
				account = Accounts.FirstOrDefault(a => a.Player.UserId == login.userId) ?? State;
			}
			else if (Player.UserId != null)
			{
				PlayerState.NextUserId = Math.Max(PlayerState.NextUserId, Accounts.Max(a => long.Parse(a.Player.UserId)) + 1);
				account = new Saved();
			}
			if (account == null)
			{
				Dtos.Set(response, "result", "NOT_FOUND");
				return response;
			}
			Play(account);
			bool created = Player.UserId == null;
			Player.Login();
			Dtos.Set(response, "result", "SUCCESS");
			Dtos.Set(response, "userId", Player.UserId);
			Dtos.Set(response, "sessionToken", Player.SessionToken);
			Dtos.Set(response, "sessionExpiry", (long)(DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalMilliseconds);
			Dtos.Set(response, "accountSecret", Player.AccountSecret);
			Dtos.Set(response, "created", created);
			Dtos.Set(response, "externalIdentities", IdentityDtos(State));
			SetUser(Dtos.Get(response, "user"), State);
			return response;
		}

		private static void SetUser(object user, Saved account)
		{
			Dtos.Set(user, "userId", account.Player.UserId);
			Dtos.Set(user, "id", account.Player.UserId);
			Dtos.Set(user, "username", "player" + account.Player.UserId);
			Dtos.Set(user, "displayName", "Player " + account.Player.UserId);
			ExternalAuthentication email = account.Identities.FirstOrDefault(i => i.provider == ExternalIdentityProvider.Roadhouse.ToString() || i.provider == ExternalIdentityProvider.Email.ToString());
			Dtos.Set(user, "email", email != null ? email.uid : null);
		}

		// An e-mail account's user ("" as the result where it exists), or NOT_FOUND.
		private object GetUserByEmail(Route route, object request, object response)
		{
			GetUserByEmailRequest req = (GetUserByEmailRequest)request;
			GetUserResponse resp = (GetUserResponse)response;
			Saved account = req == null ? null : EmailAccount(req.email, req.password);
			resp.result = account != null ? string.Empty : "NOT_FOUND";
			if (account != null)
			{
				resp.userId = account.Player.UserId;
				SetUser(resp.user, account);
				resp.externalIdentities = IdentityDtos(account);
				resp.saveGameDesc = new SaveGameDescription { userId = account.Player.UserId, saveGameData = account.Player.Progress };
			}
			return resp;
		}

		// Links each identity with the account in play.
		private object LinkExternalIdentity(Route route, object request, object response)
		{
			LinkExternalIdentityRequest req = (LinkExternalIdentityRequest)request;
			LinkExternalIdentityResponse resp = (LinkExternalIdentityResponse)response;
			List<LinkExternalIdentityResult> results = new List<LinkExternalIdentityResult>();
			foreach (ExternalAuthentication auth in req.externalAuthentications ?? new ExternalAuthentication[0])
			{
				LinkExternalIdentityResult result = new LinkExternalIdentityResult();
				result.result = Link(State, auth);
				result.externalIdentity = new ExternalIdentityDTO { provider = auth.provider, id = auth.uid, displayName = auth.uid };
				results.Add(result);
			}
			resp.userId = Player.UserId;
			SetUser(resp.user, State);
			resp.results = results.ToArray();
			resp.externalIdentities = IdentityDtos(State);
			return resp;
		}

		// Links an identity with an account, unless another token already holds it there, or another account holds it.
		private LinkExternalIdentityResult.Result Link(Saved account, ExternalAuthentication auth)
		{
			Saved holder = Holder(auth.provider, auth.uid);
			if (string.IsNullOrEmpty(auth.uid) || string.IsNullOrEmpty(auth.token))
			{
				return LinkExternalIdentityResult.Result.AUTHENTICATION_FAILED;
			}
			if (holder != null && holder.Player == account.Player)
			{
				return holder.Identities.First(i => i.provider == auth.provider && i.uid == auth.uid).token == auth.token ? LinkExternalIdentityResult.Result.ALREADY_LINKED : LinkExternalIdentityResult.Result.AUTHENTICATION_FAILED;
			}
			if (holder != null || account.Identities.Any(i => i.provider == auth.provider))
			{
				return LinkExternalIdentityResult.Result.ACCOUNT_ALREADY_IN_USE;
			}
			account.Identities.Add(auth);
			return LinkExternalIdentityResult.Result.SUCCESS;
		}

		private object UnlinkExternalIdentity(Route route, object request, object response)
		{
			UnlinkExternalIdentityRequest req = (UnlinkExternalIdentityRequest)request;
			foreach (online.common.services.social.ExternalIdentityLookup lookup in req.externalIdentities ?? new online.common.services.social.ExternalIdentityLookup[0])
			{
				identities.RemoveAll(i => i.provider == lookup.provider.ToString() && i.uid == lookup.id);
			}
			((UnlinkExternalIdentityResponse)response).externalIdentities = IdentityDtos(State);
			return response;
		}

		// Saves a mode's decks where every character in them is the player's; answers the mode's saved decks.
		private object UpdateTeamDecks(Route route, object request, object response)
		{
			return SaveTeamDecks((BlackcombUpdateTeamDecksRequest)request);
		}

		private BlackcombUpdateTeamDecksReponse SaveTeamDecks(BlackcombUpdateTeamDecksRequest req)
		{
			BlackcombUpdateTeamDecksReponse resp = new BlackcombUpdateTeamDecksReponse();
			HashSet<long> owned = new HashSet<long>(Player.Items.Select(item => item.id));
			bool valid = req.updatedTeamDecks != null && req.defaultDeckId >= 0 && req.defaultDeckId < req.updatedTeamDecks.Length
				&& req.updatedTeamDecks.All(deck => deck != null && new[] { deck.e1, deck.e2, deck.e3, deck.a1, deck.a2, deck.a3 }
					.All(id => id == 0 || owned.Contains(id)));
			if (valid)
			{
				teamDecks[req.gameplayMode] = req.updatedTeamDecks;
				defaultDecks[req.gameplayMode] = req.defaultDeckId;
			}
			BlackcombTeamDeckDto[] saved;
			int defaultDeck;
			teamDecks.TryGetValue(req.gameplayMode, out saved);
			defaultDecks.TryGetValue(req.gameplayMode, out defaultDeck);
			resp.result = valid ? BlackcombUpdateTeamDecksReponse.Result.SUCCESS : BlackcombUpdateTeamDecksReponse.Result.FAILURE_INVALID_TEAM_DECK;
			resp.gameplayMode = req.gameplayMode;
			resp.defaultDeckId = defaultDeck;
			resp.updatedTeamDecks = saved ?? new BlackcombTeamDeckDto[0];
			return resp;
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
