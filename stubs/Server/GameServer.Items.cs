// Stand-in for the game's server: the start and the routes that change the player's items - inventory commands, gacha,
// sacrifice, fragments, interval and daily rewards, challenge rewards and the user data script - each answered by the
// game's own rules (ItemRules, the loot helpers and evaluator) over the player's items and the game data.
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.random;
using blackcomb.common.services;
using blackcomb.common.services.challenges;
using blackcomb.common.services.cheats;
using blackcomb.common.services.dailyRewards;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.teamdecks;
using common.x.systemex;
using common.x.tinyjson;
using Lornetro;
using online.common.services.dailyrewards;
using online.common.services.itemtx;
using online.common.services.itemtx.client;
using online.common.services.photon;

namespace StandInServer
{
	public partial class GameServer
	{
		// The player's sacrifice state, and the loot of each sacrifice by the hash the client sent with it.
		public readonly BlackcombSacrificeDTO SacrificeData = new BlackcombSacrificeDTO { sacrificeDataVersion = 1, vortexDataVersion = 1, vortexTierId = -1 };
		private readonly Dictionary<ulong, BlackcombSacrificeLootResponse> sacrificeLoot = new Dictionary<ulong, BlackcombSacrificeLootResponse>();

		// The user data the client's scripts last applied (its receipts).
		public List<string> Receipts = new List<string>();

		// The player's start: the player, items, quests, challenges, saved team decks, sacrifice state and daily rewards.
		private object Start(Route route, object request, object response)
		{
			BlackcombStartRequest req = (BlackcombStartRequest)request;
			BlackcombStartResponse resp = (BlackcombStartResponse)response;
			resp.finishedMatches = new List<blackcomb.common.services.match.BlackcombMatchEndResponse>();
			foreach (blackcomb.common.services.match.BlackcombMatchEndRequest unfinished in req != null && req.unfinishedMatches != null ? req.unfinishedMatches : new List<blackcomb.common.services.match.BlackcombMatchEndRequest>())
			{
				blackcomb.common.services.match.BlackcombMatchEndResponse ended = EndMatch(unfinished);
				if (ended.result == blackcomb.common.services.match.BlackcombMatchEndResponse.Result.SUCCESS)
				{
					ended.result = AuthenticatePhotonClientResponse.StopAllConnections("", 8576);
					resp.finishedMatches.Add(ended);
				}
			}
			foreach (KeyValuePair<string, BlackcombTeamDeckDto[]> decks in teamDecks)
			{
				resp.teamDecksResponse.teamDecksByGameplayMode[decks.Key] = decks.Value;
				resp.teamDecksResponse.defaultTabsByGameplayMode[decks.Key] = defaultDecks[decks.Key];
			}
			resp.sacrificeData = SacrificeData;
			resp.startDailyRewardsResponse = CollectDailyReward(req != null && req.startDailyRewardRequest != null ? req.startDailyRewardRequest.loginLocalTime : DateTime.Now);
			if (req != null && req.dataSync)
			{
				resp.dataSyncResult = new Dictionary<string, string> { { "receipts", JSON.Dump(Receipts, EncodeOptions.NoTypeHints) } };
			}
			resp.startIapSystemResponse = StartIap(req == null ? null : req.startIAPRequest);
			ItemRules rules = new ItemRules(Player);
			Regenerate(rules);
			rules.Commit();
			return Player.Start(resp, Quests, NewestQuestChange);
		}

		// Replays the client's inventory commands on the player's items by the client's own rules; the first one that
		// can't be done refuses them all.
		private object UpdateItems(Route route, object request, object response)
		{
			BlackcombItemTxUpdateRequest req = (BlackcombItemTxUpdateRequest)request;
			BlackcombItemTxUpdateResponse resp = (BlackcombItemTxUpdateResponse)response;
			ItemRules rules = new ItemRules(Player);
			string failure = null;
			foreach (ItemTxCommandDTO command in req.Commands ?? new List<ItemTxCommandDTO>())
			{
				failure = rules.Replay(command);
				if (failure != null)
				{
					Console.WriteLine("[server] " + command.Type + " refused: " + failure);
					break;
				}
			}
			resp.Result = failure ?? ItemTxResultCodes.OK;
			resp.ErrorString = failure ?? string.Empty;
			resp.Output = failure == null ? rules.Commit() : PlayerState.TxOutput(new ItemDelta[0]);
			resp.Output.txInstanceOutputs[0].result = failure == null ? ItemTxResponse.Result.Success : ItemTxResponse.Result.Failure_RequirementsNotMet;
			foreach (ItemTxCommandDTO command in failure == null ? req.Commands ?? new List<ItemTxCommandDTO>() : new List<ItemTxCommandDTO>())
			{
				AdvanceChallenges(command.Type == "PowerUp" ? ChallengeTypes.POWER_UP : command.Type == "ExpandSlot" ? ChallengeTypes.EXPAND_INVENTORY : command.Type == "SetRepChar" ? ChallengeTypes.SET_REP_CHAR : null);
			}
			resp.ChallengeResponse = Player.Challenges;
			return resp;
		}

		// Opens each ticket as the client's OpenGacha does, by the ticket's roll sequence; a mismatch refuses them all.
		private object OpenGacha(Route route, object request, object response)
		{
			BlackcombGachaRequest req = (BlackcombGachaRequest)request;
			BlackcombGachaResponse resp = (BlackcombGachaResponse)response;
			ItemRules rules = new ItemRules(Player);
			resp.gachaResult = BlackcombGachaResponse.EBlackcombGachaResult.SUCCESS;
			resp.lootResult = LootTableEvaluationResult.Success;
			foreach (GachaTicketDTO ticket in req.tickets ?? new GachaTicketDTO[0])
			{
				ItemInstanceDTO item = rules.Items.GetItemInstanceByItemId(ticket.ItemInstanceId);
				LootTableEvaluatorOutput loot = null;
				string roll = item == null ? null : MetaHelper.ReadMetaValue(MetaHelper.GetMetaMap(item), Catalog.GachaRollKey);
				if (item == null || item.itemDef_id != ticket.ItemDefId || roll != ticket.RollSequence.ToString()
					|| !rules.Client.OpenGacha(item, null, out loot, rules.Versions))
				{
					resp.gachaResult = loot == null || loot.Result == LootTableEvaluationResult.Success ? BlackcombGachaResponse.EBlackcombGachaResult.FAILURE : BlackcombGachaResponse.EBlackcombGachaResult.FAILURE_LOOT_MISMATCH;
					resp.lootResult = loot != null ? loot.Result : LootTableEvaluationResult.Failure;
					break;
				}
			}
			bool opened = resp.gachaResult == BlackcombGachaResponse.EBlackcombGachaResult.SUCCESS;
			resp.txResponse = new ItemTxResponse { txOutput = opened ? rules.Commit() : PlayerState.TxOutput(new ItemDelta[0]) };
			resp.txResponse.txOutput.txInstanceOutputs[0].result = opened ? ItemTxResponse.Result.Success : ItemTxResponse.Result.Failure_RequirementsNotMet;
			resp.challengeResponse = Player.Challenges;
			return resp;
		}

		// Sacrifices the characters at the slots and sequences named: their sacrifice values choose the tier, whose loot
		// lands; the points fill the vortex, whose next tier's loot lands once they reach it.
		private object Sacrifice(Route route, object request, object response)
		{
			BlackcombSacrificeRequest req = (BlackcombSacrificeRequest)request;
			BlackcombSacrificeResponse resp = (BlackcombSacrificeResponse)response;
			ItemRules rules = new ItemRules(Player);
			List<ItemInstanceDTO> characters = (req.sacrificeItems ?? new List<SacrificeItemRequest>())
				.Select(s => rules.Items.GetItemInstanceFromSlotSequence(s.itemSlotId, s.itemSequenceId)).ToList();
			if (Data == null || characters.Count == 0 || characters.Any(c => c == null || c.itemSlot_id != SlotId.CHARACTERS || !(Data.GetTunableObjectOfType(SimDataTypes.Characters, c.itemDef_id, true) is SimCharacterDefinition)))
			{
				resp.sacrificeResult = AuthenticatePhotonClientResponse.StopAllConnections("触", 5665);
				return resp;
			}
			int value = 0;
			foreach (ItemInstanceDTO character in characters)
			{
				SimCharacterDefinition def = (SimCharacterDefinition)Data.GetTunableObjectOfType(SimDataTypes.Characters, character.itemDef_id, true);
				value += SacrificeHelper.CalculateSacrificeValue(character.level, def.MaxLevel, def.starLevel, SacrificeHelper.GetSkillShardCount(character.meta), def.sacrificeValue);
				rules.Items.userItemInstanceCache.Remove(character.id);
			}
			SimSacrificeTierDefinition tier = BlackcombInventoryLootHelpers.GetSacrificeTier(Data, value, SacrificeData.sacrificeDataVersion);
			resp.sacrificeLoot = BlackcombInventoryLootHelpers.DoLootForSacrifice(Data, tier, value, new HashExRandomProvider(long.Parse(Player.UserId), SacrificeData.rollSequence), rules.Versions);
			rules.Award(resp.sacrificeLoot);
			SacrificeData.rollSequence++;
			SacrificeData.vortexPoints += value;
			Dictionary<int, SimTunableObject> vortexTiers = Data.GetAllTunableObjectsOfType(SimDataTypes.VortexTiers, SacrificeData.vortexDataVersion);
			SimTunableObject next;
			if (vortexTiers.TryGetValue(SacrificeData.vortexTierId + 1, out next) && SacrificeData.vortexPoints >= ((SimVortexTierDefinition)next).vortexValue)
			{
				resp.vortexLoot = BlackcombInventoryLootHelpers.DoLootForVortexReward(Data, 1, (SimVortexTierDefinition)next, new HashExRandomProvider(long.Parse(Player.UserId), SacrificeData.rollSequence), rules.Versions);
				rules.Award(resp.vortexLoot);
				SacrificeData.vortexTierId++;
				resp.vortexResult = AuthenticatePhotonClientResponse.StopAllConnections("触", 5276);
			}
			SetChallenges(done => done + value, ChallengeTypes.SACRIFICE_POINTS);
			SetChallenges(done => done + characters.Count, ChallengeTypes.SACRIFICE_EDDIES);
			resp.sacrificeResult = AuthenticatePhotonClientResponse.StopAllConnections("触", 9702);
			resp.sacrificeData = SacrificeData;
			resp.loot = rules.Commit();
			resp.invMngOutput = PlayerState.TxOutput(new ItemDelta[0]);
			resp.challengeResponse = Player.Challenges;
			sacrificeLoot[req.requestHash] = new BlackcombSacrificeLootResponse { sacrificeLoot = resp.sacrificeLoot, vortexLoot = resp.vortexLoot };
			return resp;
		}

		// The loot of the sacrifice the client sent with this hash (none where there was no such sacrifice).
		private object SacrificeLoot(Route route, object request, object response)
		{
			BlackcombSacrificeLootResponse loot;
			return sacrificeLoot.TryGetValue(((BlackcombSacrificeLootRequest)request).requestHash, out loot) ? loot : new BlackcombSacrificeLootResponse();
		}

		// Turns the fragment recipe's quantity of fragments, and its gold, into a new instance of the item they make.
		private object ClaimFromFragments(Route route, object request, object response)
		{
			BlackcombFragmentClaimRequest req = (BlackcombFragmentClaimRequest)request;
			BlackcombFragmentClaimResponse resp = (BlackcombFragmentClaimResponse)response;
			SimFragmentDefinition recipe = Data == null ? null : Data.GetTunableObjectOfType(SimDataTypes.Fragments, req.fragmentDefId, true) as SimFragmentDefinition;
			resp.rewards = PlayerState.TxOutput(new ItemDelta[0]);
			if (recipe == null || recipe.quantityRequired <= 0 || recipe.itemDefId == 0)
			{
				resp.result = BlackcombFragmentClaimResponse.INVALID_FRAGMENT_CONFIG;
				return resp;
			}
			ItemRules rules = new ItemRules(Player);
			long gold = recipe.lootValue > 0 || recipe.lootValueOverride > 0 ? BlackcombInventoryLootHelpers.CalculateGoldCost(Data, recipe.id) : 0;
			ItemInstanceDTO made;
			List<ItemInstanceDTO> spent;
			if (rules.Items.GetItemDefQuantity(recipe.id) < recipe.quantityRequired || rules.Items.GetItemDefQuantity(ItemDefIds.GOLD) < gold
				|| !rules.Client.Debit(recipe.id, recipe.quantityRequired, out spent) || !rules.Client.Debit(ItemDefIds.GOLD, gold, out spent))
			{
				resp.result = BlackcombFragmentClaimResponse.INSUFFICIENT_QUANTITY;
				return resp;
			}
			if (!rules.Client.Credit(recipe.itemDefId, Math.Max(1, recipe.itemQuantityRedeemed), out made))
			{
				resp.result = BlackcombFragmentClaimResponse.ITEMSLOTILLEGALQUANTITY;
				return resp;
			}
			rules.Items.userItemInstanceCache[made.id] = made;
			AdvanceChallenges(ChallengeTypes.FRAGMENTS_CLAIM);
			resp.result = BlackcombFragmentClaimResponse.SUCCESS;
			resp.rewards = rules.Commit();
			resp.challengeResponse = Player.Challenges;
			return resp;
		}

		// Converts all of a fragment into generic fragments by its convert percent.
		private object ConvertFragments(Route route, object request, object response)
		{
			BlackcombFragmentConvertRequest req = (BlackcombFragmentConvertRequest)request;
			BlackcombFragmentConvertResponse resp = (BlackcombFragmentConvertResponse)response;
			SimFragmentDefinition fragment = Data == null ? null : Data.GetTunableObjectOfType(SimDataTypes.Fragments, req.fragmentDefId, true) as SimFragmentDefinition;
			resp.rewards = PlayerState.TxOutput(new ItemDelta[0]);
			if (fragment == null || fragment.id == ItemDefIds.FRAGMENT_GENERIC || fragment.convertPercent <= 0)
			{
				resp.result = BlackcombFragmentConvertResponse.INVALID_FRAGMENT_CONFIG;
				return resp;
			}
			ItemRules rules = new ItemRules(Player);
			int quantity = rules.Items.GetItemDefQuantity(fragment.id);
			int converted = FragmentsHelper.CalculateConversionQuantity(fragment, quantity);
			List<ItemInstanceDTO> spent;
			ItemInstanceDTO generic;
			if (converted < 1 || !rules.Client.Debit(fragment.id, quantity, out spent))
			{
				resp.result = BlackcombFragmentConvertResponse.INVALID_QUANTITY;
				return resp;
			}
			if (!rules.Client.Credit(ItemDefIds.FRAGMENT_GENERIC, converted, out generic))
			{
				resp.result = BlackcombFragmentConvertResponse.ITEMSLOTILLEGALQUANTITY;
				return resp;
			}
			rules.Items.userItemInstanceCache[generic.id] = generic;
			resp.result = BlackcombFragmentConvertResponse.SUCCESS;
			resp.rewards = rules.Commit();
			return resp;
		}

		// The player's meta keys of an interval reward's first look and last claim, as the game's interval rewards read them.
		private static readonly string IntervalRewardSeenKey = AuthenticatePhotonClientResponse.StopAllConnections("", 8759);
		private static readonly string IntervalRewardClaimKey = AuthenticatePhotonClientResponse.StopAllConnections("", 8856);

		// The first look at an interval reward is kept (its button asks once); its rewards accrue from the last claim, none
		// made yet counting as long ago, as the button reckons them (its claim and its first look may arrive in either order).
		private object FirstIntervalRewardInteraction(Route route, object request, object response)
		{
			IntervalRewardFirstInteractResponse resp = (IntervalRewardFirstInteractResponse)response;
			Player.Meta[IntervalRewardSeenKey] = "1";
			resp.result = AuthenticatePhotonClientResponse.StopAllConnections("", 7487);
			resp.updatedPlayer = Player.PlayerDto();
			return resp;
		}

		// Claims one accrued interval reward by the game's interval reward data and its loot table for the player's level;
		// one claimed before its interval has passed is refused.
		private object ClaimIntervalReward(Route route, object request, object response)
		{
			BlackcombIntervalRewardClaimRequest req = (BlackcombIntervalRewardClaimRequest)request;
			BlackcombIntervalRewardClaimResponse resp = (BlackcombIntervalRewardClaimResponse)response;
			ItemRules rules = new ItemRules(Player);
			string last;
			long lastClaim = Player.Meta.TryGetValue(IntervalRewardClaimKey, out last) ? long.Parse(last) : 0;
			DateTime now = DateTime.UtcNow;
			SimIntervalRewardDefinition def = Data == null ? null : IntervalRewardHelper.GetIntervalRewardDefinition(Data, rules.Versions, req.rewardType);
			resp.updatedPlayer = Player.PlayerDto();
			resp.rewards = PlayerState.TxOutput(new ItemDelta[0]);
			if (def == null || def.intervalDuration <= 0 || IntervalRewardHelper.CalculateRewardsEarned(lastClaim, def, now) < 1)
			{
				resp.result = AuthenticatePhotonClientResponse.StopAllConnections("", 7516);
				return resp;
			}
			resp.loot = BlackcombInventoryLootHelpers.DoLootForIntervalReward(Data, Player.Level, req.rewardType, 1, new HashExRandomProvider(long.Parse(Player.UserId), lastClaim), rules.Versions);
			rules.Award(resp.loot);
			resp.rewards = rules.Commit();
			long nowSeconds = (long)(now - DateTimeEx.Epoch).TotalSeconds;
			Player.Meta[IntervalRewardClaimKey] = (Math.Max(lastClaim, nowSeconds - def.accrualMax * def.intervalDuration) + def.intervalDuration).ToString();
			resp.rewardsCollected = 1;
			resp.result = AuthenticatePhotonClientResponse.StopAllConnections("", 5561);
			resp.updatedPlayer = Player.PlayerDto();
			return resp;
		}

		private DRUserStateDTO DailyRewardState(int missedDays, bool streakBroken, DateTime? lastLogin)
		{
			return new DRUserStateDTO { policy_id = Catalog.DailyRewardPolicy, loginSequence = Player.LoginSequence, missedDays = missedDays, streakBroken = streakBroken, meta = "{}", lastLoginLocalTime = lastLogin };
		}

		// The tutorials the client reports done, then the day's reward where the player may collect it (Daily.cs).
		private object DailyRewards(Route route, object request, object response)
		{
			BlackcombDailyRewardsRequest req = (BlackcombDailyRewardsRequest)request;
			BlackcombDailyRewardsResponse resp = (BlackcombDailyRewardsResponse)response;
			CompleteTutorials(req.tutorialDTO);
			resp.dailyRewardsResponse = CollectDailyReward(req.dailyRewardsRequest.loginLocalTime);
			resp.player = Player.PlayerDto();
			return resp;
		}

		// Pays each completed challenge's rewards once; one already paid (the client sends again what it holds rewarded) pays
		// nothing again, one not completed fails the call.
		private object CollectChallengeRewards(Route route, object request, object response)
		{
			CollectChallengeRewardsRequest req = (CollectChallengeRewardsRequest)request;
			CollectChallengeRewardsResponse resp = (CollectChallengeRewardsResponse)response;
			FetchChallengeResponse challenges = Player.Challenges ?? new FetchChallengeResponse();
			List<Action> rewarded = new List<Action>();
			List<string> rewards = new List<string>();
			foreach (long id in req.dailyChallengeIds ?? new List<long>())
			{
				blackcomb.common.services.dailyChallenges.DailyChallengeDto challenge = (challenges.DailyChallenges ?? new blackcomb.common.services.dailyChallenges.DailyChallengeDto[0]).FirstOrDefault(c => c.Id == id);
				rewarded.Add(challenge == null || challenge.Status == ChallengeStatus.OPEN ? null : (Action)(() => challenge.Status = ChallengeStatus.REWARDED));
				rewards.Add(challenge == null || challenge.Status == ChallengeStatus.REWARDED ? null : challenge.Rewards);
			}
			foreach (long id in req.missionChallengeIds ?? new List<long>())
			{
				blackcomb.common.services.missionChallenge.MissionChallengeDto challenge = (challenges.MissionChallenges ?? new blackcomb.common.services.missionChallenge.MissionChallengeDto[0]).FirstOrDefault(c => c.Id == id);
				rewarded.Add(challenge == null || challenge.Status == ChallengeStatus.OPEN ? null : (Action)(() => challenge.Status = ChallengeStatus.REWARDED));
				rewards.Add(challenge == null || challenge.Status == ChallengeStatus.REWARDED ? null : challenge.Rewards);
			}
			foreach (long id in req.achievementChallengeIds ?? new List<long>())
			{
				blackcomb.common.services.achievementChallenge.AchievementChallengeDto challenge = (challenges.AchievementChallenges ?? new blackcomb.common.services.achievementChallenge.AchievementChallengeDto[0]).FirstOrDefault(c => c.Id == id);
				rewarded.Add(challenge == null || challenge.Status == ChallengeStatus.OPEN ? null : (Action)(() => challenge.Status = ChallengeStatus.REWARDED));
				rewards.Add(challenge == null || challenge.Status == ChallengeStatus.REWARDED ? null : challenge.Rewards);
			}
			if (rewarded.Contains(null))
			{
				resp.result = CollectChallengeRewardsResponse.Result.FAILURE_REWARDS_NOT_COLLECTED;
				resp.TxOutput = PlayerState.TxOutput(new ItemDelta[0]);
				return resp;
			}
			List<ItemDelta> deltas = new List<ItemDelta>();
			rewarded.ForEach(reward => reward());
			foreach (ChallengeItem item in rewards.SelectMany(ChallengeHelpers.DeserializeRewards))
			{
				deltas.Add(Player.Credit(item.itemDefId, (int)item.quantity));
			}
			resp.result = CollectChallengeRewardsResponse.Result.SUCCESS;
			resp.TxOutput = PlayerState.TxOutput(deltas);
			return resp;
		}

		// A user data script (the client's receipts, as a JSON list) applied to what the server keeps of the user.
		private object Cheat(Route route, object request, object response)
		{
			BlackcombCheatRequest req = (BlackcombCheatRequest)request;
			if (req != null && !string.IsNullOrEmpty(req.script))
			{
				Receipts = JSON.Load(req.script).Make<List<string>>() ?? Receipts;
			}
			return response;
		}
	}
}
