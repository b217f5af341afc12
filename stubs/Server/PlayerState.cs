// Stand-in for the game's server: the one player's state that its answers are made from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.challenges;
using blackcomb.common.services.eventRewards;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using common.x.tinyjson;
using offerPacks;
using online.common.services;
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

		// A new player's first items: item definition id and quantity. The definitions themselves come with the
		// game's tuning data, which the client reads from its own resources.
		public static readonly long[][] StarterItems = { new long[] { 1, 1 } };

		private static long nextUserId = 1000;

		public string UserId;
		public string SessionToken;
		public string AccountSecret;

		public long Level = 1;
		public int Experience;
		public string Progress = string.Empty;
		public readonly List<long[]> Items = new List<long[]>();

		// Async PvP: the opponents offered, and each finished attack (defender id, outcome).
		public readonly List<AsyncPVPDefenderDTO> Opponents = new List<AsyncPVPDefenderDTO>
		{
			new AsyncPVPDefenderDTO { userId = 2001, playerLevel = 3, vp = 120, rank = 5, userInfo = new UserInfo { id = "2001", username = "rival1" } },
			new AsyncPVPDefenderDTO { userId = 2002, playerLevel = 4, vp = 150, rank = 4, userInfo = new UserInfo { id = "2002", username = "rival2" } },
		};
		public readonly List<KeyValuePair<long, MatchOutcome>> Attacks = new List<KeyValuePair<long, MatchOutcome>>();

		// The reward of the last finished PvP period, not yet claimed: reward tier, item definition id and quantity.
		public long[] PeriodReward;

		// The challenges (daily, missions, achievements) as they stand, sent with each match end.
		public FetchChallengeResponse Challenges;

		// Event rewards offered (the new player calendar; each txProgram a JSON list of TxProgramParam, the first granted)
		// and the player's place in them.
		public readonly List<BlackcombEventRewardDto> EventRewards = new List<BlackcombEventRewardDto>();
		public int NewPlayerRewardSeq;
		public DateTime NewPlayerFirstCollection;
		public DateTime NewPlayerLastCollection;

		// Product keys a deeplink can redeem: key -> item definition id and quantity; used keys are kept.
		public readonly Dictionary<string, long[]> ProductKeys = new Dictionary<string, long[]>();
		public readonly HashSet<string> UsedProductKeys = new HashSet<string>();

		// Offer packs: when each was last offered, in seconds since 1970.
		public readonly Dictionary<string, double> LastOffered = new Dictionary<string, double>();

		public void Login()
		{
			if (UserId == null)
			{
				UserId = (nextUserId++).ToString();
				AccountSecret = Guid.NewGuid().ToString("N");
				long instanceId = 1;
				foreach (long[] item in StarterItems)
				{
					Items.Add(new long[] { instanceId++, item[0], item[1] });
				}
			}
			SessionToken = Guid.NewGuid().ToString("N");
		}

		// The answer of a route with no handler of its own: the response as made from the request.
		public object Apply(Route route, object request, object response)
		{
			switch (route.Path)
			{
				case "/asyncPVPOpponents":
					((AsyncPVPOpponentsResponse)response).result = AsyncPVPOpponentsResponse.Result.Success;
					((AsyncPVPOpponentsResponse)response).opponents = new List<AsyncPVPDefenderDTO>(Opponents);
					break;
				case "/asyncPVPPeriodReward":
					AsyncPVPPeriodRewardResponse period = (AsyncPVPPeriodRewardResponse)response;
					period.result = AsyncPVPPeriodRewardResponse.Result.Success;
					period.itemTxOutput = null;
					if (PeriodReward != null)
					{
						period.rewardTierId = (int)PeriodReward[0];
						period.itemTxOutput = Grant(PeriodReward[1], (int)PeriodReward[2]);
						PeriodReward = null;
					}
					break;
				case "/asyncPVPMatchEnd":
					AsyncPVPMatchEndRequest end = (AsyncPVPMatchEndRequest)request;
					Attacks.Add(new KeyValuePair<long, MatchOutcome>(end.matchId, end.matchOutcome));
					((AsyncPVPMatchEndResponse)response).result = AsyncPVPMatchEndResponse.Result.Success;
					((AsyncPVPMatchEndResponse)response).rewards = null;
					((AsyncPVPMatchEndResponse)response).player = null;
					((AsyncPVPMatchEndResponse)response).challengeResponse = Challenges;
					((AsyncPVPMatchEndResponse)response).rewardResp = null;
					break;
				case "/blackcombEventRewards":
					((BlackcombEventRewardsDataResponse)response).result = "ok";
					((BlackcombEventRewardsDataResponse)response).rewardData = EventRewards.ToArray();
					((BlackcombEventRewardsDataResponse)response).selectedNewPlayerReward = null;
					break;
				case "/blackcombNewPlayerReward":
					return CollectNewPlayerReward((CollectNewPlayerRewardRequest)request, (CollectNewPlayerRewardResponse)response);
				case "/deeplink/{ukey}/click":
					return Click((ClickRequest)request, (ClickResponse)response);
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

		// Adds the items to the player's and answers with the deltas, as an inventory transaction does.
		public ItemTxResponse.TxOutputDTO Grant(long itemDefId, int quantity)
		{
			long[] item = Items.FirstOrDefault(i => i[1] == itemDefId);
			if (item == null)
			{
				item = new long[] { Items.Count == 0 ? 1 : Items.Max(i => i[0]) + 1, itemDefId, 0 };
				Items.Add(item);
			}
			item[2] += quantity;
			ItemInstanceDTO instance = new ItemInstanceDTO { id = item[0], itemDef_id = item[1], quantity = (int)item[2], level = 1, user_id = long.Parse(UserId), createdOn = DateTime.UtcNow };
			return new ItemTxResponse.TxOutputDTO
			{
				serverTime = DateTime.UtcNow,
				txInstanceOutputs = new[]
				{
					new ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO
					{
						quantity = 1,
						result = ItemTxResponse.Result.Success,
						itemDeltas = new[] { new ItemDelta { itemInstance_id = item[0], itemDef_id = itemDefId, quantityDelta = quantity, itemInstance = instance } },
						itemsChanged = new[] { instance }
					}
				}
			};
		}

		public BlackcombPlayerDTO PlayerDto()
		{
			return new BlackcombPlayerDTO
			{
				level = Level,
				experience = Experience,
				progress = Progress,
				meta = "{}",
				newPlayerRewardVersion = 1,
				newPlayerRewardCollectionSeq = NewPlayerRewardSeq,
				newPlayerFirstCollection = NewPlayerFirstCollection,
				newPlayerRewardCollectionTime = NewPlayerLastCollection,
				newPlayerRewardsCompleted = EventRewards.Count > 0 && NewPlayerRewardSeq >= EventRewards.Where(r => r.name == "newplayer").Max(r => r.sequence)
			};
		}

		// /blackcombNewPlayerReward: the next day of the calendar, once a day; its first choice is granted.
		private object CollectNewPlayerReward(CollectNewPlayerRewardRequest request, CollectNewPlayerRewardResponse response)
		{
			BlackcombEventRewardDto reward = EventRewards.Where(r => r.name == "newplayer" && r.sequence == request.selectedEndReward)
				.OrderBy(r => r.selection).FirstOrDefault();
			response.player = PlayerDto();
			if (request.selectedEndReward != NewPlayerRewardSeq + 1 || reward == null)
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

		// /deeplink/{ukey}/click: redeems the product key named by the link and answers with the redemption
		// (a key the request doesn't carry is unknown).
		private object Click(ClickRequest request, ClickResponse response)
		{
			RedeemProductKeyResponse redeem = new RedeemProductKeyResponse();
			long[] product;
			if (request == null || request.ukey == null || !ProductKeys.TryGetValue(request.ukey, out product))
			{
				redeem.result = RedeemProductKeyResponse.Result.Failure_KeyUnknown;
			}
			else if (!UsedProductKeys.Add(request.ukey))
			{
				redeem.result = RedeemProductKeyResponse.Result.Failure_KeyInUse;
			}
			else
			{
				redeem.result = RedeemProductKeyResponse.Result.Success;
				redeem.itemTxOutput = Grant(product[0], (int)product[1]);
				redeem.productKeyRedemptions = new[] { new ProductKeyRedemption { productKey = request.ukey, product_id = product[0], redeemedOn = DateTime.UtcNow } };
			}
			response.parameters = new Dictionary<string, string>();
			response.effectPayloadJsonsByAction = new Dictionary<string, List<string>>
			{
				{ ServerAction.KEYS, new List<string> { JSON.Dump(redeem, EncodeOptions.NoTypeHints) } }
			};
			return response;
		}

		// /blackcombStart: the player, inventory, quests, daily rewards and team decks, and no finished matches.
		public object Start(Route route, object request, object response)
		{
			object player = Dtos.Get(response, "player");
			Dtos.Set(player, "level", Level);
			Dtos.Set(player, "experience", Experience);
			Dtos.Set(player, "progress", Progress);
			Dtos.Set(player, "meta", "{}");

			object itemTx = Dtos.Get(response, "startItemTxResponse");
			Type instanceArray = Dtos.TypeOf(itemTx, "userItemInstances");
			if (instanceArray != null)
			{
				Array instances = Array.CreateInstance(instanceArray.GetElementType(), Items.Count);
				for (int i = 0; i < Items.Count; i++)
				{
					object instance = Dtos.Make(instanceArray.GetElementType(), null);
					Dtos.Set(instance, "id", Items[i][0]);
					Dtos.Set(instance, "itemDef_id", Items[i][1]);
					Dtos.Set(instance, "quantity", Items[i][2]);
					Dtos.Set(instance, "level", 1);
					Dtos.Set(instance, "user_id", UserId);
					Dtos.Set(instance, "createdOn", DateTime.UtcNow);
					instances.SetValue(instance, i);
				}
				Dtos.Set(itemTx, "userItemInstances", instances);
			}
			Dtos.Set(itemTx, "serverTime", DateTime.UtcNow);

			object decks = Dtos.Get(response, "teamDecksResponse");
			IDictionary byMode = Dtos.Get(decks, "teamDecksByGameplayMode") as IDictionary;
			IDictionary tabs = Dtos.Get(decks, "defaultTabsByGameplayMode") as IDictionary;
			Type deckArray = Dtos.TypeOf(decks, "teamDecksByGameplayMode") != null ? Dtos.TypeOf(decks, "teamDecksByGameplayMode").GetGenericArguments()[1] : null;
			if (byMode != null && tabs != null && deckArray != null)
			{
				Array deckList = Array.CreateInstance(deckArray.GetElementType(), 1);
				object deck = Dtos.Make(deckArray.GetElementType(), null);
				if (Items.Count > 0)
				{
					Dtos.Set(deck, "e1", Items[0][0]);
				}
				deckList.SetValue(deck, 0);
				byMode[BlackcombGameplayMode.CAMPAIGN] = deckList;
				tabs[BlackcombGameplayMode.CAMPAIGN] = 0;
			}
			return response;
		}
	}
}
