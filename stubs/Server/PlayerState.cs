// Stand-in for the game's server: the one player's state that its answers are made from.
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.challenges;
using blackcomb.common.services.eventRewards;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using common.x.tinyjson;
using Lornetro;
using offerPacks;
using online.common.services.datastore2;
using online.common.services.deeplink;
using online.common.services.itemtx;
using online.common.services.matches;
using online.common.services.productkey;

namespace StandInServer
{
	public class PlayerState
	{
		public const long ServerBuildNumber = 1;
		public const string ServerVersion = "1";

		// A new player's first items: item definition id and quantity - the characters, talismans and items the game data
		// gives a new player (notes/data-ids.md), the currencies, the stamina generator and the slot expansions. The
		// first three characters make the new player's team (eddie, two allies).
		public static readonly long[][] StarterItems =
		{
			new long[] { 30000001, 1 }, new long[] { 30000002, 1 }, new long[] { 30000003, 1 }, new long[] { 30000004, 1 },
			new long[] { 60000001, 1 }, new long[] { 60000002, 1 }, new long[] { 110000001, 3 }, new long[] { 110000002, 3 },
			new long[] { 50000001, 1 }, new long[] { 120000001, 1 }, new long[] { 150000001, 10 },
			new long[] { ItemDefIds.GOLD, 2000 }, new long[] { ItemDefIds.PREMIUM, 50 }, new long[] { ItemDefIds.STAMINA, 30 },
			new long[] { ItemDefIds.STAMINA_GENERATOR, 1 }, new long[] { ItemDefIds.ASYNCPVPTICKET, 5 }, new long[] { ItemDefIds.ASYNCPVPTICKET_GENERATOR, 1 },
			new long[] { ItemDefIds.ASYNCPVPCOIN, 0 },
			new long[] { ItemDefIds.SLOT_EXPANSION_CHARACTERS, 1 }, new long[] { ItemDefIds.SLOT_EXPANSION_TALISMAN, 1 },
		};

		public static long NextUserId = 1000;

		// The story quests' gameplay mode, under the name the client's TeamDecksManager gives it.
		public static readonly string CampaignMode = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7952);
		// The secret location's quests' gameplay mode, likewise.
		public static readonly string SecretLocationMode = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 8353);

		public string UserId;
		public string SessionToken;
		public string AccountSecret;

		public long Level = 1;
		public int Experience;
		public string Progress = string.Empty;
		// The player's meta as the server keeps it (the interval rewards' claims...); exp_percent is computed on each answer.
		public readonly Dictionary<string, string> Meta = new Dictionary<string, string>();
		public BlackcombPartyDTO Party = new BlackcombPartyDTO();
		public long RepCharacterSequence;
		public int TrooperDeletes;
		public long? ActiveQuestId;

		// The player's items, the slots where they differ from the catalog's, and the generators' schedules.
		public readonly List<ItemInstanceDTO> Items = new List<ItemInstanceDTO>();
		public readonly List<ItemSlotDTO> Slots = new List<ItemSlotDTO>();
		public readonly List<ItemTxScheduleInstanceDTO> Schedules = new List<ItemTxScheduleInstanceDTO>();
		private long lastItemId;

		// The game's data, as the server holds it (GameServer.Data).
		public SimDataManager Data;

		// Async PvP: the player's victory points, streak and defense team, and each finished attack (defender id, outcome).
		public int VictoryPoints = -1;
		public int Streak;
		public BlackcombPartyDTO DefenseParty;
		public readonly List<KeyValuePair<long, MatchOutcome>> Attacks = new List<KeyValuePair<long, MatchOutcome>>();

		// The challenges (daily, missions, achievements) as they stand, sent with the start and each match end.
		public FetchChallengeResponse Challenges;

		// Event rewards offered (the new player calendar; each txProgram a JSON list of TxProgramParam, the first granted)
		// and the player's place in them.
		public readonly List<BlackcombEventRewardDto> EventRewards = new List<BlackcombEventRewardDto>();
		public int NewPlayerRewardSeq;
		public DateTime NewPlayerFirstCollection;
		public DateTime NewPlayerLastCollection;

		// The daily rewards' login streak: its length and the player's local day of the last collection.
		public int LoginSequence;
		public DateTime? LastLoginLocalDay;

		// Product keys a redeem code or a deeplink can redeem: key -> item definition id and quantity; used keys are kept.
		public readonly Dictionary<string, long[]> ProductKeys = new Dictionary<string, long[]>();
		public readonly HashSet<string> UsedProductKeys = new HashSet<string>();

		// Offer packs: when each was last offered, in seconds since 1970.
		public readonly Dictionary<string, double> LastOffered = new Dictionary<string, double>();

		public void Login()
		{
			if (UserId == null)
			{
				UserId = (NextUserId++).ToString();
				AccountSecret = Guid.NewGuid().ToString("N");
				foreach (long[] item in StarterItems)
				{
					Add(item[0], (int)item[1]);
				}
				ProductKeys["WELCOME1"] = new long[] { ItemDefIds.GOLD, 500 };
				// The first character (slot sequence 1) stands for the new player.
				RepCharacterSequence = 1;
				EventRewards.AddRange(Catalog.NewPlayerCalendar());
				Challenges = Catalog.Challenges(Data);
			}
			SessionToken = Guid.NewGuid().ToString("N");
		}

		public long NewItemId()
		{
			lastItemId = Math.Max(lastItemId, Items.Count == 0 ? 0 : Items.Max(i => i.id)) + 1;
			return lastItemId;
		}

		// A new instance of an item definition, in its default slot's first free sequence.
		public ItemInstanceDTO Add(long itemDefId, int quantity)
		{
			long slot = Catalog.DefaultSlot(itemDefId);
			long sequence = Catalog.CurrencySequence(itemDefId);
			while (sequence == 0 || Items.Any(i => i.itemSlot_id == slot && i.itemSlotSequence == sequence))
			{
				sequence++;
			}
			ItemInstanceDTO item = new ItemInstanceDTO
			{
				id = NewItemId(), itemDef_id = itemDefId, itemSlot_id = slot, itemSlotSequence = sequence, quantity = quantity, level = slot == SlotId.EXPANSION_SLOT ? 0 : 1, meta = Catalog.NewMeta(itemDefId),
				user_id = UserId == null ? (long?)null : long.Parse(UserId), createdOn = DateTime.UtcNow
			};
			Items.Add(item);
			if (itemDefId == ItemDefIds.STAMINA_GENERATOR)
			{
				Schedules.Add(new ItemTxScheduleInstanceDTO { id = item.id, itemTxScheduleDef_id = Level, itemInstance_id = item.id, lastRunOn = DateTime.UtcNow, nextRunOn = DateTime.UtcNow.AddSeconds(Catalog.StaminaSeconds) });
			}
			else if (itemDefId == ItemDefIds.ASYNCPVPTICKET_GENERATOR)
			{
				Schedules.Add(new ItemTxScheduleInstanceDTO { id = item.id, itemTxScheduleDef_id = Catalog.TicketScheduleDef, itemInstance_id = item.id, lastRunOn = DateTime.UtcNow, nextRunOn = DateTime.UtcNow.AddSeconds(Catalog.TicketSeconds) });
			}
			return item;
		}

		// Adds a quantity of an item definition (to its stack, where it stacks) and answers the changed instance.
		public ItemDelta Credit(long itemDefId, int quantity)
		{
			ItemInstanceDTO item = Catalog.IsStackable(itemDefId) ? Items.FirstOrDefault(i => i.itemDef_id == itemDefId) : null;
			if (item == null)
			{
				item = Add(itemDefId, quantity);
			}
			else
			{
				item.quantity += quantity;
			}
			return new ItemDelta { itemInstance_id = item.id, itemDef_id = itemDefId, itemSlot_id = item.itemSlot_id, itemSlotSequence = item.itemSlotSequence, quantityDelta = quantity, itemInstance = item.Clone() };
		}

		// Adds the items to the player's and answers with the deltas, as an inventory transaction does.
		public ItemTxResponse.TxOutputDTO Grant(long itemDefId, int quantity)
		{
			return TxOutput(new[] { Credit(itemDefId, quantity) });
		}

		public static ItemTxResponse.TxOutputDTO TxOutput(IEnumerable<ItemDelta> deltas)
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

		// The player's meta as the client reads it: what the server keeps, and the progress to the next level by the
		// game's player rank data.
		public string MetaJson()
		{
			Dictionary<string, string> meta = new Dictionary<string, string>(Meta);
			SimTunableObject curve = null;
			float progress = 0;
			if (Data != null && Data.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData).TryGetValue(PlayerRankDataIndexes.XP, out curve)
				&& ((SimGrowthCurveDefinition)curve).Data.Length > Level)
			{
				int lastXp, nextLevel, nextXp;
				PlayerRankDataIndexes.GetProgressToNextLevel(((SimGrowthCurveDefinition)curve).Data, (int)Level, out lastXp, out nextLevel, out nextXp);
				progress = nextXp > lastXp ? (Experience - lastXp) / (float)(nextXp - lastXp) : 1f;
			}
			meta["exp_percent"] = progress.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return JSON.Dump(meta, EncodeOptions.NoTypeHints);
		}

		public BlackcombPlayerDTO PlayerDto()
		{
			return new BlackcombPlayerDTO
			{
				level = Level,
				experience = Experience,
				progress = Progress,
				meta = MetaJson(),
				partyDTO = new BlackcombPartyDTO(Party),
				repCharacterSequence = RepCharacterSequence,
				trooperDeletes = TrooperDeletes,
				activeQuestId = ActiveQuestId,
				versions = string.Empty,
				canCollectDailyRewards = BlackcombPlayerHelper.AreMandatoryTutorialsCompleted(Progress),
				newPlayerRewardVersion = 1,
				newPlayerRewardCollectionSeq = NewPlayerRewardSeq,
				newPlayerFirstCollection = NewPlayerFirstCollection,
				newPlayerRewardCollectionTime = NewPlayerLastCollection,
				newPlayerRewardsCompleted = EventRewards.Any(r => r.name == "newplayer") && NewPlayerRewardSeq >= EventRewards.Where(r => r.name == "newplayer").Max(r => r.sequence)
			};
		}

		// Takes the player as the game's rules left it on the server's copy (level, experience, meta, party).
		public void Update(BlackcombPlayerDTO player)
		{
			Level = player.level;
			Experience = player.experience;
			foreach (KeyValuePair<string, string> entry in MetaHelper.GetMetaMap(player.meta))
			{
				Meta[entry.Key] = entry.Value;
			}
			Meta.Remove("exp_percent");
			Party = player.partyDTO ?? Party;
			RepCharacterSequence = player.repCharacterSequence;
		}

		// The item system's start: the catalog made from the game data and the player's items, slots and schedules.
		public StartItemTxSystemResponse ItemTxStart()
		{
			StartItemTxSystemResponse resp = Catalog.ItemTxStart(Data);
			resp.userItemInstances = Items.Select(i => i.Clone()).ToArray();
			resp.userItemSlots = resp.itemSlots.Select(s => Slots.FirstOrDefault(own => own.id == s.id) ?? s).Concat(Slots.Where(own => !resp.itemSlots.Any(s => s.id == own.id))).ToArray();
			resp.userItemTxScheduleInstances = Schedules.Select(s => s.Clone()).ToArray();
			resp.userItemTxParamDelayed = new ItemTxParamDelayedDTO[0];
			resp.serverTime = DateTime.UtcNow;
			return resp;
		}

		// The answer of a route with no handler of its own: the response as made from the request.
		public object Apply(Route route, object request, object response)
		{
			switch (route.Path)
			{
				case "/blackcombEventRewards":
					((BlackcombEventRewardsDataResponse)response).result = "ok";
					((BlackcombEventRewardsDataResponse)response).rewardData = EventRewards.ToArray();
					BlackcombEventRewardDto end = EventRewards.Where(r => r.name == "newplayer").OrderByDescending(r => r.sequence).ThenBy(r => r.selection).FirstOrDefault();
					((BlackcombEventRewardsDataResponse)response).selectedNewPlayerReward = end == null ? null : new SelectedReward { Selection = end.selection, Reward = JSON.Load(end.txProgram).Make<List<TxProgramParam>>() };
					break;
				case "/blackcombNewPlayerReward":
					return CollectNewPlayerReward((CollectNewPlayerRewardRequest)request, (CollectNewPlayerRewardResponse)response);
				case "/deeplink/{ukey}/click":
					return Click((ClickRequest)request, (ClickResponse)response);
				case "/productkeys/redeem":
					return Redeem(((RedeemProductKeyRequest)request).productKey);
				case "/offerPackUpdate":
					double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
					foreach (string key in ((OfferPackUpdateRequest)request).LastOfferedTypes ?? new string[0])
					{
						LastOffered[key] = now;
					}
					((OfferPackUpdateResponse)response).UpdatedData = LastOffered.Select(kv => new GetKeyValueDTO { k = kv.Key, v = kv.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) }).ToArray();
					break;
			}
			return response;
		}

		// /blackcombNewPlayerReward: the next day of the calendar, one a day from the first collection; its first choice is granted.
		private object CollectNewPlayerReward(CollectNewPlayerRewardRequest request, CollectNewPlayerRewardResponse response)
		{
			BlackcombEventRewardDto reward = EventRewards.Where(r => r.name == "newplayer" && r.sequence == request.selectedEndReward)
				.OrderBy(r => r.selection).FirstOrDefault();
			response.player = PlayerDto();
			if (request.selectedEndReward != NewPlayerRewardSeq + 1 || reward == null
				|| (NewPlayerFirstCollection != default(DateTime) && request.selectedEndReward > (DateTime.UtcNow.Date - NewPlayerFirstCollection.Date).TotalDays + 1))
			{
				response.result = "outOfSync";
				return response;
			}
			NewPlayerRewardSeq++;
			NewPlayerLastCollection = DateTime.UtcNow;
			if (NewPlayerFirstCollection == default(DateTime))
			{
				NewPlayerFirstCollection = NewPlayerLastCollection;
			}
			response.result = "ok";
			TxProgramParam granted = JSON.Load(reward.txProgram).Make<List<TxProgramParam>>()[0];
			response.reward = Grant(granted.ItemDefId, (int)granted.Quantity);
			response.player = PlayerDto();
			return response;
		}

		// A product key redeemed once: its product granted; an unknown key or one already used is refused.
		private RedeemProductKeyResponse Redeem(string key)
		{
			RedeemProductKeyResponse redeem = new RedeemProductKeyResponse();
			long[] product;
			if (key == null || !ProductKeys.TryGetValue(key, out product))
			{
				redeem.result = RedeemProductKeyResponse.Result.Failure_KeyUnknown;
			}
			else if (!UsedProductKeys.Add(key))
			{
				redeem.result = RedeemProductKeyResponse.Result.Failure_KeyInUse;
			}
			else
			{
				redeem.result = RedeemProductKeyResponse.Result.Success;
				redeem.itemTxOutput = Grant(product[0], (int)product[1]);
				redeem.productKeyRedemptions = new[] { new ProductKeyRedemption { productKey = key, product_id = product[0], redeemedOn = DateTime.UtcNow } };
			}
			return redeem;
		}

		// /deeplink/{ukey}/click: redeems the product key named by the link and answers with the redemption.
		private object Click(ClickRequest request, ClickResponse response)
		{
			RedeemProductKeyResponse redeem = Redeem(request == null ? null : request.ukey);
			response.parameters = new Dictionary<string, string>();
			response.effectPayloadJsonsByAction = new Dictionary<string, List<string>>
			{
				{ ServerAction.KEYS, new List<string> { JSON.Dump(redeem, EncodeOptions.NoTypeHints) } }
			};
			return response;
		}

		// /blackcombStart: the player, the item system, quests, challenges, event calendar and team decks.
		public BlackcombStartResponse Start(BlackcombStartResponse response, IEnumerable<BlackcombQuestDTO> quests, int newestQuestChange)
		{
			response.player = PlayerDto();
			response.startItemTxResponse = ItemTxStart();
			response.startQuestSystemResponse = new StartBlackcombQuestClientResponse
			{
				questInstances = quests.ToArray(),
				cacheHash = new Dictionary<string, string> { { GameServer.QuestCacheKey, newestQuestChange.ToString() } },
				errorRecovery = true
			};
			response.challengeResponse = Challenges;
			// A mode's decks until the player saves them: the new player's team first, then empty decks.
			foreach (string mode in new[] { CampaignMode, SecretLocationMode, BlackcombGameplayMode.PVP_OFFENSE, BlackcombGameplayMode.PVP_DEFENSE })
			{
				if (!response.teamDecksResponse.teamDecksByGameplayMode.ContainsKey(mode))
				{
					long[] team = Items.Where(i => i.itemSlot_id == SlotId.CHARACTERS).OrderBy(i => i.itemSlotSequence).Select(i => i.id).Concat(new long[3]).Take(3).ToArray();
					response.teamDecksResponse.teamDecksByGameplayMode[mode] = new[] { new BlackcombTeamDeckDto { e1 = team[0], a1 = team[1], a2 = team[2] } }
						.Concat(Enumerable.Range(1, Math.Max(0, GlobalVars.TeamDeckCount - 1)).Select(i => new BlackcombTeamDeckDto())).ToArray();
					response.teamDecksResponse.defaultTabsByGameplayMode[mode] = 0;
				}
			}
			return response;
		}
	}
}
