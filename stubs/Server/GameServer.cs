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
				{ "/blackcombStart", (route, request, response) => StartSocial(Start(route, request, response)) },
				{ "/accounts/getUserByEmail", GetUserByEmail },
				{ "/accounts/linkExternalIdentity", LinkExternalIdentity },
				{ "/accounts/unlinkExternalIdentity", UnlinkExternalIdentity },
				{ "/blackcombUpdateTeamDecks", UpdateTeamDecks },
				{ "/blackcombDailyRewards", DailyRewards },
				{ "/blackcombChallenge/collectRewards", CollectChallengeRewards },
				{ "/blackcombQuestSysStart", StartQuests },
				{ "/blackcombFragmentClaim", ClaimFromFragments },
				{ "/blackcombItemTxUpdate", UpdateItems },
				{ "/iap/verify", VerifyPurchase },
				{ "/inviteget", GetInvitations },
				{ "/invitesend", SendInvitation },
				{ "/invitesetstatus", SetInvitationStatus },
				{ "/invitecancel", CancelInvitation },
				{ "/gifting/start", StartGifting },
				{ "/gifting/refresh", RefreshGifting },
				{ "/gifting/batch", GiftingBatch },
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
		private readonly List<ExternalAuthentication> identities = new List<ExternalAuthentication>();

		// The team decks saved by gameplay mode, with the default tab of each.
		private readonly Dictionary<string, BlackcombTeamDeckDto[]> teamDecks = new Dictionary<string, BlackcombTeamDeckDto[]>();
		private readonly Dictionary<string, int> defaultDecks = new Dictionary<string, int>();

		// The daily rewards' login streak: its length and the player's local day of the last collection.
		private int loginSequence;
		private DateTime? lastLoginLocalDay;
		public const long DailyRewardItemDefId = 3002;
		public const int DailyRewardPerStreakDay = 100;

		// The game's tuning data, as the server holds it (fragment recipes and the like); none until it is given.
		public Lornetro.SimDataManager Data;

		private ItemDelta Debit(long[] item, int quantity)
		{
			item[2] -= quantity;
			ItemInstanceDTO instance = new ItemInstanceDTO { id = item[0], itemDef_id = item[1], quantity = (int)item[2], level = 1 };
			return new ItemDelta { itemInstance_id = item[0], itemDef_id = item[1], quantityDelta = -quantity, itemInstance = instance };
		}

		// Turns the fragment recipe's quantity of fragments into a new instance of the item they make.
		private object ClaimFromFragments(Route route, object request, object response)
		{
			BlackcombFragmentClaimRequest req = (BlackcombFragmentClaimRequest)request;
			BlackcombFragmentClaimResponse resp = (BlackcombFragmentClaimResponse)response;
			Lornetro.SimFragmentDefinition recipe = Data == null ? null
				: Data.GetTunableObjectOfType(Lornetro.SimDataTypes.Fragments, (int)req.fragmentDefId) as Lornetro.SimFragmentDefinition;
			long[] fragments = Player.Items.FirstOrDefault(i => i[1] == req.fragmentDefId);
			if (recipe == null || recipe.quantityRequired <= 0 || recipe.itemDefId == 0)
			{
				resp.result = BlackcombFragmentClaimResponse.INVALID_FRAGMENT_CONFIG;
				return resp;
			}
			if (fragments == null || fragments[2] < recipe.quantityRequired)
			{
				resp.result = BlackcombFragmentClaimResponse.INSUFFICIENT_QUANTITY;
				return resp;
			}
			ItemDelta spent = Debit(fragments, recipe.quantityRequired);
			long[] made = { Player.Items.Max(i => i[0]) + 1, recipe.itemDefId, Math.Max(1, recipe.itemQuantityRedeemed) };
			Player.Items.Add(made);
			ItemInstanceDTO instance = new ItemInstanceDTO { id = made[0], itemDef_id = made[1], quantity = (int)made[2], level = 1, createdOn = DateTime.UtcNow };
			ItemDelta gained = new ItemDelta { itemInstance_id = made[0], itemDef_id = made[1], quantityDelta = (int)made[2], itemInstance = instance };
			resp.result = BlackcombFragmentClaimResponse.SUCCESS;
			resp.rewards = TxOutput(new[] { spent, gained });
			return resp;
		}

		// The player's item slots, and the level of each item instance whose level has changed from the first.
		public readonly List<ItemSlotDTO> Slots = new List<ItemSlotDTO>();
		private readonly Dictionary<long, int> levels = new Dictionary<long, int>();

		private int LevelOf(long instanceId)
		{
			int level;
			return levels.TryGetValue(instanceId, out level) ? level : 1;
		}

		// The player's start, with the player's item slots (where the server has any) and item levels.
		private object Start(Route route, object request, object response)
		{
			BlackcombStartResponse resp = Player.Start(route, request, response) as BlackcombStartResponse;
			if (resp == null || resp.startItemTxResponse == null)
			{
				return resp ?? response;
			}
			if (Slots.Count > 0)
			{
				resp.startItemTxResponse.userItemSlots = Slots.ToArray();
			}
			if (levels.Count > 0 && resp.startItemTxResponse.userItemInstances != null)
			{
				foreach (ItemInstanceDTO instance in resp.startItemTxResponse.userItemInstances)
				{
					instance.level = LevelOf(instance.id);
				}
			}
			return resp;
		}

		// Replays the client's inventory commands on the player's items; the first one that can't be done refuses them all.
		private object UpdateItems(Route route, object request, object response)
		{
			BlackcombItemTxUpdateRequest req = (BlackcombItemTxUpdateRequest)request;
			BlackcombItemTxUpdateResponse resp = (BlackcombItemTxUpdateResponse)response;
			List<long[]> before = Player.Items.Select(i => (long[])i.Clone()).ToList();
			Dictionary<long, int> levelsBefore = new Dictionary<long, int>(levels);
			List<ItemDelta> deltas = new List<ItemDelta>();
			string failure = null;
			foreach (online.common.services.itemtx.client.ItemTxCommandDTO command in req.Commands ?? new List<online.common.services.itemtx.client.ItemTxCommandDTO>())
			{
				failure = command.Type == "ExpandSlot" ? ExpandSlot(JSON.Load(command.Data), deltas) : ItemTxResultCodes.FAILED_BAD_DATA;
				if (failure != null)
				{
					break;
				}
			}
			if (failure != null)
			{
				Player.Items.Clear();
				Player.Items.AddRange(before);
				levels.Clear();
				foreach (KeyValuePair<long, int> level in levelsBefore)
				{
					levels[level.Key] = level.Value;
				}
				deltas.Clear();
			}
			resp.Result = failure ?? ItemTxResultCodes.OK;
			resp.ErrorString = failure ?? string.Empty;
			resp.Output = TxOutput(deltas);
			return resp;
		}

		// Pays the next expansion of the slot (by the game's tuning) and raises the slot's expansion item to its limit.
		private string ExpandSlot(Variant command, List<ItemDelta> deltas)
		{
			long slotId = (long)command["SlotId"];
			long payItemDefId = (long)command["PayItemDefId"];
			long expansionId = (long)command["ExpansionItemInstanceId"];
			List<Lornetro.SimSlotExpansionDefinition> expansions;
			long[] expansion = Player.Items.FirstOrDefault(i => i[0] == expansionId);
			if (Data == null || Data.SlotExpansionIndex == null || !Data.SlotExpansionIndex.TryGetValue(slotId, out expansions) || expansion == null)
			{
				return ItemTxResultCodes.FAILED_BAD_DATA;
			}
			Lornetro.SimSlotExpansionDefinition next = expansions.FirstOrDefault(e => e.limitExpansion > LevelOf(expansionId));
			if (next == null || (long)command["CurrentExpansionLimit"] != LevelOf(expansionId))
			{
				return ItemTxResultCodes.FAILED_BAD_DATA;
			}
			long cost = payItemDefId == next.item1 ? next.cost1 : payItemDefId == next.item2 ? next.cost2 : -1;
			long[] pay = Player.Items.FirstOrDefault(i => i[1] == payItemDefId);
			if (cost < 0 || pay == null || pay[2] < cost)
			{
				return ItemTxResultCodes.FAILED_INV__NO_ITEMS;
			}
			deltas.Add(Debit(pay, (int)cost));
			levels[expansionId] = next.limitExpansion;
			ItemInstanceDTO raised = new ItemInstanceDTO { id = expansion[0], itemDef_id = expansion[1], quantity = (int)expansion[2], level = next.limitExpansion };
			deltas.Add(new ItemDelta { itemInstance_id = expansion[0], itemDef_id = expansion[1], levelDelta = next.limitExpansion - (int)command["CurrentExpansionLimit"], itemInstance = raised });
			return null;
		}

		// The player's quest instances; each change of one raises its changeNumber above all before.
		public readonly List<BlackcombQuestDTO> Quests = new List<BlackcombQuestDTO>();
		public const string QuestCacheKey = "BlackcombQuestInstance";

		// The quest instances changed since the change number the client's cache hash names, and the newest change number.
		private object StartQuests(Route route, object request, object response)
		{
			StartBlackcombQuestClientRequest req = (StartBlackcombQuestClientRequest)request;
			StartBlackcombQuestClientResponse resp = (StartBlackcombQuestClientResponse)response;
			string known;
			int since = 0;
			if (req != null && req.cacheHash != null && req.cacheHash.TryGetValue(QuestCacheKey, out known))
			{
				int.TryParse(known, out since);
			}
			int newest = Quests.Count == 0 ? 0 : Quests.Max(q => q.changeNumber);
			resp.errorRecovery = since > newest;
			resp.questInstances = Quests.Where(q => resp.errorRecovery || q.changeNumber > since).ToArray();
			resp.cacheHash = new Dictionary<string, string> { { QuestCacheKey, newest.ToString() } };
			return resp;
		}

		// Today's daily challenges of the player, as the client was sent them.
		public readonly List<DailyChallengeDto> DailyChallenges = new List<DailyChallengeDto>();

		// Credits a quantity of an item definition to the player and answers the changed instance.
		private ItemInstanceDTO Credit(long itemDefId, int quantity)
		{
			long[] item = Player.Items.FirstOrDefault(i => i[1] == itemDefId);
			if (item == null)
			{
				item = new long[] { Player.Items.Count == 0 ? 1 : Player.Items.Max(i => i[0]) + 1, itemDefId, 0 };
				Player.Items.Add(item);
			}
			item[2] += quantity;
			return new ItemInstanceDTO { id = item[0], itemDef_id = item[1], quantity = (int)item[2], level = 1, createdOn = DateTime.UtcNow };
		}

		private static ItemTxResponse.TxOutputDTO TxOutput(IEnumerable<ItemDelta> deltas)
		{
			ItemDelta[] all = deltas.ToArray();
			return new ItemTxResponse.TxOutputDTO
			{
				serverTime = DateTime.UtcNow,
				txInstanceOutputs = new[]
				{
					new ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO
					{
						quantity = 1,
						result = ItemTxResponse.Result.Success,
						itemDeltas = all,
						itemsChanged = all.Select(d => d.itemInstance).ToArray()
					}
				}
			};
		}

		// Pays each completed daily challenge's rewards once; a challenge not completed (or already paid) fails the call.
		private object CollectChallengeRewards(Route route, object request, object response)
		{
			CollectChallengeRewardsRequest req = (CollectChallengeRewardsRequest)request;
			CollectChallengeRewardsResponse resp = (CollectChallengeRewardsResponse)response;
			List<DailyChallengeDto> collected = new List<DailyChallengeDto>();
			foreach (long id in req.dailyChallengeIds ?? new List<long>())
			{
				DailyChallengeDto challenge = DailyChallenges.FirstOrDefault(c => c.Id == id);
				if (challenge == null || challenge.Status != DailyChallengeStatus.COMPLETED)
				{
					resp.result = CollectChallengeRewardsResponse.Result.FAILURE_REWARDS_NOT_COLLECTED;
					resp.TxOutput = TxOutput(new ItemDelta[0]);
					return resp;
				}
				collected.Add(challenge);
			}
			List<ItemDelta> deltas = new List<ItemDelta>();
			foreach (DailyChallengeDto challenge in collected)
			{
				challenge.Status = DailyChallengeStatus.REWARDED;
				foreach (Variant reward in (ProxyArray)JSON.Load(string.IsNullOrEmpty(challenge.Rewards) ? "[]" : challenge.Rewards))
				{
					long defId = (long)reward["itemDefId"];
					int quantity = (int)reward["quantity"];
					deltas.Add(new ItemDelta { itemInstance_id = 0, itemDef_id = defId, quantityDelta = quantity, itemInstance = Credit(defId, quantity) });
				}
			}
			foreach (ItemDelta delta in deltas)
			{
				delta.itemInstance_id = delta.itemInstance.id;
			}
			resp.result = CollectChallengeRewardsResponse.Result.SUCCESS;
			resp.TxOutput = TxOutput(deltas);
			return resp;
		}

		// Links an identity with the player's account, as done from another device.
		public void LinkIdentity(string provider, string uid, string token)
		{
			identities.Add(new ExternalAuthentication { provider = provider, uid = uid, token = token });
		}

		private ExternalAuthentication FindIdentity(string provider, string uid)
		{
			return identities.FirstOrDefault(i => i.provider == provider && i.uid == uid);
		}

		private bool IsEmailAccount(string email, string password)
		{
			return identities.Any(i => (i.provider == ExternalIdentityProvider.Roadhouse.ToString() || i.provider == ExternalIdentityProvider.Email.ToString())
				&& string.Equals(i.uid, email, StringComparison.OrdinalIgnoreCase) && i.token == password);
		}

		private ExternalIdentityDTO[] IdentityDtos()
		{
			return identities.Select(i => new ExternalIdentityDTO { provider = i.provider, id = i.uid, displayName = i.uid }).ToArray();
		}

		private object Login(Route route, object request, object response)
		{
			LoginByEmailRequest byEmail = request as LoginByEmailRequest;
			LoginRequest login = request as LoginRequest;
			if (byEmail != null && !IsEmailAccount(byEmail.email, byEmail.password))
			{
				Dtos.Set(response, "result", "NOT_FOUND");
				return response;
			}
			if (login != null && login.userId == null && login.externalAuthentications != null
				&& !login.externalAuthentications.All(a => FindIdentity(a.provider, a.uid) != null))
			{
				Dtos.Set(response, "result", "NOT_FOUND");
				return response;
			}
			bool created = Player.UserId == null;
			Player.Login();
			Dtos.Set(response, "result", "SUCCESS");
			Dtos.Set(response, "userId", Player.UserId);
			Dtos.Set(response, "sessionToken", Player.SessionToken);
			Dtos.Set(response, "sessionExpiry", (long)(DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalMilliseconds);
			Dtos.Set(response, "accountSecret", Player.AccountSecret);
			Dtos.Set(response, "created", created);
			Dtos.Set(response, "externalIdentities", IdentityDtos());
			SetUser(Dtos.Get(response, "user"));
			return response;
		}

		private void SetUser(object user)
		{
			Dtos.Set(user, "userId", Player.UserId);
			Dtos.Set(user, "id", Player.UserId);
			Dtos.Set(user, "username", "player" + Player.UserId);
			Dtos.Set(user, "displayName", "Player " + Player.UserId);
			ExternalAuthentication email = identities.FirstOrDefault(i => i.provider == ExternalIdentityProvider.Roadhouse.ToString() || i.provider == ExternalIdentityProvider.Email.ToString());
			Dtos.Set(user, "email", email != null ? email.uid : null);
		}

		// An e-mail account's user ("" as the result where it exists), or NOT_FOUND.
		private object GetUserByEmail(Route route, object request, object response)
		{
			GetUserByEmailRequest req = (GetUserByEmailRequest)request;
			GetUserResponse resp = (GetUserResponse)response;
			resp.result = req != null && IsEmailAccount(req.email, req.password) ? string.Empty : "NOT_FOUND";
			if (resp.result == string.Empty)
			{
				resp.userId = Player.UserId;
				SetUser(resp.user);
				resp.externalIdentities = IdentityDtos();
				resp.saveGameDesc = new SaveGameDescription { userId = Player.UserId, saveGameData = Player.Progress };
			}
			return resp;
		}

		// Links each identity with the account, unless another token already holds it there.
		private object LinkExternalIdentity(Route route, object request, object response)
		{
			LinkExternalIdentityRequest req = (LinkExternalIdentityRequest)request;
			LinkExternalIdentityResponse resp = (LinkExternalIdentityResponse)response;
			List<LinkExternalIdentityResult> results = new List<LinkExternalIdentityResult>();
			foreach (ExternalAuthentication auth in req.externalAuthentications ?? new ExternalAuthentication[0])
			{
				LinkExternalIdentityResult result = new LinkExternalIdentityResult();
				ExternalAuthentication linked = FindIdentity(auth.provider, auth.uid);
				if (string.IsNullOrEmpty(auth.uid) || string.IsNullOrEmpty(auth.token))
				{
					result.result = LinkExternalIdentityResult.Result.AUTHENTICATION_FAILED;
				}
				else if (linked != null)
				{
					result.result = linked.token == auth.token ? LinkExternalIdentityResult.Result.ALREADY_LINKED : LinkExternalIdentityResult.Result.AUTHENTICATION_FAILED;
				}
				else if (identities.Any(i => i.provider == auth.provider))
				{
					result.result = LinkExternalIdentityResult.Result.ACCOUNT_ALREADY_IN_USE;
				}
				else
				{
					identities.Add(auth);
					result.result = LinkExternalIdentityResult.Result.SUCCESS;
				}
				result.externalIdentity = new ExternalIdentityDTO { provider = auth.provider, id = auth.uid, displayName = auth.uid };
				results.Add(result);
			}
			resp.userId = Player.UserId;
			SetUser(resp.user);
			resp.results = results.ToArray();
			resp.externalIdentities = IdentityDtos();
			return resp;
		}

		private object UnlinkExternalIdentity(Route route, object request, object response)
		{
			UnlinkExternalIdentityRequest req = (UnlinkExternalIdentityRequest)request;
			foreach (online.common.services.social.ExternalIdentityLookup lookup in req.externalIdentities ?? new online.common.services.social.ExternalIdentityLookup[0])
			{
				identities.RemoveAll(i => i.provider == lookup.provider.ToString() && i.uid == lookup.id);
			}
			((UnlinkExternalIdentityResponse)response).externalIdentities = IdentityDtos();
			return response;
		}

		// Saves a mode's decks where every character in them is the player's; answers the mode's saved decks.
		private object UpdateTeamDecks(Route route, object request, object response)
		{
			BlackcombUpdateTeamDecksRequest req = (BlackcombUpdateTeamDecksRequest)request;
			BlackcombUpdateTeamDecksReponse resp = (BlackcombUpdateTeamDecksReponse)response;
			HashSet<long> owned = new HashSet<long>(Player.Items.Select(item => item[0]));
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

		// The first login of each local day collects the streak's reward; a missed day starts the streak again.
		private object DailyRewards(Route route, object request, object response)
		{
			BlackcombDailyRewardsRequest req = (BlackcombDailyRewardsRequest)request;
			BlackcombDailyRewardsResponse resp = (BlackcombDailyRewardsResponse)response;
			StartDailyRewardsResponse rewards = resp.dailyRewardsResponse;
			DateTime today = req.dailyRewardsRequest.loginLocalTime.Date;
			int missedDays = lastLoginLocalDay.HasValue ? Math.Max(0, (int)(today - lastLoginLocalDay.Value).TotalDays - 1) : 0;
			bool collect = !lastLoginLocalDay.HasValue || today > lastLoginLocalDay.Value;
			if (collect)
			{
				loginSequence = missedDays > 0 ? 1 : loginSequence + 1;
				lastLoginLocalDay = today;
				int quantity = DailyRewardPerStreakDay * loginSequence;
				ItemInstanceDTO instance = Credit(DailyRewardItemDefId, quantity);
				rewards.txOutputs = new[] { TxOutput(new[] { new ItemDelta { itemInstance_id = instance.id, itemDef_id = instance.itemDef_id, quantityDelta = quantity, itemInstance = instance } }) };
			}
			else
			{
				rewards.txOutputs = new ItemTxResponse.TxOutputDTO[0];
			}
			rewards.userState = new DRUserStateDTO
			{
				loginSequence = loginSequence,
				missedDays = missedDays,
				streakBroken = collect && missedDays > 0,
				lastLoginLocalTime = req.dailyRewardsRequest.loginLocalTime
			};
			Dtos.Set(resp.player, "level", Player.Level);
			Dtos.Set(resp.player, "experience", Player.Experience);
			Dtos.Set(resp.player, "progress", Player.Progress);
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
