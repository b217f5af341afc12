// Stand-in for the game's server: quests and PvE matches. A match start spends the quest's stamina, records the quest
// and its team and counts the play; a match end applies the outcome - on a win the quest's drop and the loot of the
// enemies killed (the game's loot evaluator over the loot tables they name), the player's and the team's experience, the quest's success and the
// objectives met (stars) by the game's quest rules, and the challenges it advances; on a loss nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services.match;
using blackcomb.common.random;
using blackcomb.common.services.challenges;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.match;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using common.x.systemex;
using common.x.tinyjson;
using Lornetro;
using online.common.services;
using online.common.services.itemtx;
using online.common.services.matches;

namespace StandInServer
{
	public partial class GameServer
	{
		// The player's quest instances; each change of one raises its changeNumber above all before.
		public List<BlackcombQuestDTO> Quests = new List<BlackcombQuestDTO>();
		public const string QuestCacheKey = "BlackcombQuestInstance";

		private int NewestQuestChange
		{
			get { return Quests.Count == 0 ? 0 : Quests.Max(q => q.changeNumber); }
		}

		// A match started and not yet ended: its quest and the item instances of its team.
		private class PveMatch
		{
			public long Id;
			public int QuestId;
			public long[] Team;
		}
		private readonly Dictionary<long, PveMatch> matches = new Dictionary<long, PveMatch>();
		private long lastMatchId;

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
			resp.errorRecovery = since > NewestQuestChange;
			resp.questInstances = Quests.Where(q => resp.errorRecovery || q.changeNumber > since).ToArray();
			resp.cacheHash = new Dictionary<string, string> { { QuestCacheKey, NewestQuestChange.ToString() } };
			return resp;
		}

		private IBlackcombQuestDef QuestDef(long questId)
		{
			return Data == null ? null : (Data.GetTunableObjectOfType(SimDataTypes.Quest, questId, true) ?? Data.GetTunableObjectOfType(SimDataTypes.StoryQuest, questId, true)) as IBlackcombQuestDef;
		}

		// The quest's instance (made on its first play), changed by the action given and numbered as the newest change.
		private BlackcombQuestUpdateOutput ChangeQuest(int questId, Action<BlackcombQuestDTO> change)
		{
			BlackcombQuestDTO quest = Quests.FirstOrDefault(q => q.questDefId == questId);
			if (quest == null)
			{
				quest = new BlackcombQuestDTO { id = Quests.Count + 1, questDefId = questId, questDefVersion = 1, firstTimeUnlock = DateTimeEx.ToUnixTime(DateTime.UtcNow), lastTimeUnlock = DateTimeEx.ToUnixTime(DateTime.UtcNow) };
				Quests.Add(quest);
			}
			change(quest);
			quest.changeNumber = NewestQuestChange + 1;
			return new BlackcombQuestUpdateOutput
			{
				questParamsResp = new[] { new BlackcombQuestUpdateOutputParam { questInstance = quest, status = QuestUpdateParamResponse.SUCCESS } },
				lastCacheChangeNumber = quest.changeNumber
			};
		}

		// Stamina made by the player's generator since its schedule's next run, as the client reckons it
		// (ItemTxClient.GetResourcesGenerated: a unit at the next run and one each interval after, up to the storage):
		// credited, and the schedule moved on by the runs made. Done at the start, from which alone the client takes the schedule.
		private static void Regenerate(ItemRules rules)
		{
			ItemInstanceDTO generator = rules.Items.GetFirstItemInstanceFromItemDefId(ItemDefIds.STAMINA_GENERATOR);
			ItemTxScheduleInstanceDTO schedule = generator == null ? null : rules.Items.GetItemTxScheduleFromItemInstance(generator.id);
			if (schedule == null)
			{
				return;
			}
			foreach (ItemInstanceDTO made in rules.Items.GetResourcesGenerated(generator.id))
			{
				ItemInstanceDTO stack;
				rules.Client.Credit(made.itemDef_id, made.quantity, out stack);
				rules.Items.userItemInstanceCache[stack.id] = stack;
			}
			int runs = Runs(schedule);
			if (runs > 0)
			{
				schedule.lastRunOn = schedule.nextRunOn.Value.AddSeconds((runs - 1) * Catalog.StaminaSeconds);
				schedule.nextRunOn = schedule.nextRunOn.Value.AddSeconds(runs * Catalog.StaminaSeconds);
			}
			rules.Items.BuildLookupTables();
		}

		// The runs of a schedule since its next run, as the client counts them.
		private static int Runs(ItemTxScheduleInstanceDTO schedule)
		{
			double elapsed = schedule.nextRunOn.HasValue ? (DateTime.UtcNow - schedule.nextRunOn.Value).TotalSeconds : -1;
			return elapsed < 0 ? 0 : 1 + (int)(elapsed / Catalog.StaminaSeconds);
		}

		// Spends stamina from what the client reckons the player holds (the stack and what the generator made), leaving the
		// generator's schedule as the client has it: the stack is left so that the client's reckoning gives the rest.
		private static bool SpendStamina(ItemRules rules, int cost)
		{
			ItemInstanceDTO stack = rules.Items.GetFirstItemInstanceFromItemDefId(ItemDefIds.STAMINA);
			ItemInstanceDTO generator = rules.Items.GetFirstItemInstanceFromItemDefId(ItemDefIds.STAMINA_GENERATOR);
			ItemTxScheduleInstanceDTO schedule = generator == null ? null : rules.Items.GetItemTxScheduleFromItemInstance(generator.id);
			Func<int> held = () => stack.quantity + (generator == null ? 0 : rules.Items.GetResourcesGenerated(generator.id).Where(i => i.itemDef_id == ItemDefIds.STAMINA).Sum(i => i.quantity));
			if (stack == null || held() < cost)
			{
				return false;
			}
			int left = held() - cost;
			stack.quantity = left - (schedule == null ? 0 : Runs(schedule));
			if (held() != left)
			{
				stack.quantity = left;
			}
			return true;
		}

		private object MatchStart(Route route, object request, object response)
		{
			return StartMatch((BlackcombMatchStartRequest)request);
		}

		private BlackcombMatchStartResponse StartMatch(BlackcombMatchStartRequest req)
		{
			CompleteTutorials(req.tutorialDTO);
			BlackcombMatchStartResponse resp = new BlackcombMatchStartResponse { activeModifiers = new int[0], player = Player.PlayerDto(), challengeResponse = Player.Challenges };
			IBlackcombQuestDef quest = QuestDef(req.questId);
			if (quest == null)
			{
				resp.result = BlackcombMatchStartResponse.Result.FAILURE_QUEST_NOT_FOUND;
				return resp;
			}
			BlackcombTeamDeckDto deck = null;
			if (req.updateTeamDeckReq != null && req.updateTeamDeckReq.updatedTeamDecks != null)
			{
				resp.teamDeckResp = SaveTeamDecks(req.updateTeamDeckReq);
				if (resp.teamDeckResp.result != BlackcombUpdateTeamDecksReponse.Result.SUCCESS)
				{
					resp.result = BlackcombMatchStartResponse.Result.FAILURE_VERIFY_PARTY;
					return resp;
				}
				deck = req.updateTeamDeckReq.updatedTeamDecks[req.updateTeamDeckReq.defaultDeckId];
			}
			ItemRules rules = new ItemRules(Player);
			SimQuestDefinition battle = quest as SimQuestDefinition;
			if (battle != null && battle.playBattleCost > 0 && !SpendStamina(rules, battle.playBattleCost))
			{
				resp.result = BlackcombMatchStartResponse.Result.FAILURE_ITEM_TX_FAIL;
				return resp;
			}
			PveMatch match = new PveMatch
			{
				Id = ++lastMatchId,
				QuestId = quest.Id,
				Team = deck == null ? new long[0] : new[] { deck.e1, deck.e2, deck.e3, deck.a1, deck.a2, deck.a3 }.Where(id => id != 0).ToArray()
			};
			matches[match.Id] = match;
			Player.ActiveQuestId = quest.Id;
			resp.itemTxOutput = rules.Commit();
			resp.questProgressOutput = ChangeQuest(quest.Id, q =>
			{
				q.playsCounter++;
				q.lastTimePlayed = DateTimeEx.ToUnixTime(DateTime.UtcNow);
				q.firstTimePlayed = q.firstTimePlayed ?? q.lastTimePlayed;
			});
			resp.matchDto = new BlackcombMatchStartDto { matchId = match.Id };
			Player.Party = req.party ?? Player.Party;
			resp.player = Player.PlayerDto();
			resp.result = BlackcombMatchStartResponse.Result.SUCCESS;
			return resp;
		}

		private object MatchEnd(Route route, object request, object response)
		{
			return EndMatch((BlackcombMatchEndRequest)request);
		}

		private BlackcombMatchEndResponse EndMatch(BlackcombMatchEndRequest req)
		{
			CompleteTutorials(req.tutorialDTO);
			BlackcombMatchEndResponse resp = new BlackcombMatchEndResponse { matchId = req.matchId, lootOutput = new LootTableEvaluatorOutput { Result = LootTableEvaluationResult.WarningEmptyLootInput } };
			PveMatch match;
			if (!matches.TryGetValue(req.matchId, out match))
			{
				resp.result = BlackcombMatchEndResponse.Result.FAILURE_MATCH_NOT_FOUND;
				return resp;
			}
			matches.Remove(req.matchId);
			IBlackcombQuestDef quest = QuestDef(match.QuestId);
			if (req.matchOutcome == MatchOutcome.Win)
			{
				ItemRules rules = new ItemRules(Player);
				LootTableEvaluatorInput input = new LootTableEvaluatorInput();
				SimLootGraphNodeDefinition drop = quest is SimQuestDefinition ? Data.GetLootTable(((SimQuestDefinition)quest).dropInfo, 1) : null;
				if (drop != null)
				{
					input.Parameters.Add(new LootTableEvaluatorInput.Parameter { LootTable = drop, Value = 1, Version = 1 });
				}
				foreach (SimBattleReport.KilledEnemyReport killed in req.killedEnemies ?? new SimBattleReport.KilledEnemyReport[0])
				{
					SimLootGraphNodeDefinition table = Data.GetLootTable(killed.killLootTable, 1);
					if (table != null)
					{
						input.Parameters.Add(new LootTableEvaluatorInput.Parameter { LootTable = table, Value = killed.value, Version = 1 });
					}
				}
				if (input.Parameters.Count > 0)
				{
					resp.lootOutput = BlackcombLootEvaluator.Evaluate(input, Data, new HashExRandomProvider(match.Id, long.Parse(Player.UserId)));
				}
				if (resp.lootOutput.Result == LootTableEvaluationResult.Success)
				{
					rules.Award(resp.lootOutput);
					rules.AwardPlayerXp(resp.lootOutput.PlayerXP.Quantity);
					foreach (long member in match.Team)
					{
						AwardCharacterXp(rules, member, (int)resp.lootOutput.XP.Quantity);
					}
				}
				resp.rewards = new ItemTxResponse { txOutput = rules.Commit() };
				Stat[] stats = req.playerStats != null && req.playerStats.Length > 0 && req.playerStats[0].stats != null ? req.playerStats[0].stats : new Stat[0];
				resp.questUpdateResponse = ChangeQuest(match.QuestId, q =>
				{
					q.successCounter++;
					q.successSinceUnlock++;
					q.lastTimeSuccess = DateTimeEx.ToUnixTime(DateTime.UtcNow);
					q.firstTimeSuccess = q.firstTimeSuccess ?? q.lastTimeSuccess;
					q.objective1Counter = Objective(stats, quest.Objective1Type, q.objective1Counter);
					q.objective2Counter = Objective(stats, quest.Objective2Type, q.objective2Counter);
					q.objective3Counter = Objective(stats, quest.Objective3Type, q.objective3Counter);
					q.objective1Met = q.objective1Met || BlackcombQuestValidator.IsObjectiveComplete(quest.Objective1Amount, q.objective1Counter, Comparison(quest.Objective1Type, quest.Objective1ComparisonFunction));
					q.objective2Met = q.objective2Met || BlackcombQuestValidator.IsObjectiveComplete(quest.Objective2Amount, q.objective2Counter, Comparison(quest.Objective2Type, quest.Objective2ComparisonFunction));
					q.objective3Met = q.objective3Met || BlackcombQuestValidator.IsObjectiveComplete(quest.Objective3Amount, q.objective3Counter, Comparison(quest.Objective3Type, quest.Objective3ComparisonFunction));
				});
				AdvanceChallenges(ChallengeTypes.WIN, ChallengeTypes.CLEAR_QUEST);
				SetChallenges(done => (int)Player.Level, ChallengeTypes.PLAYER_RANK);
			}
			else
			{
				AdvanceChallenges(ChallengeTypes.LOSE);
			}
			resp.player = Player.PlayerDto();
			resp.challengeResponse = Player.Challenges;
			resp.result = BlackcombMatchEndResponse.Result.SUCCESS;
			return resp;
		}

		// Objectives met in no more turns or seconds than their amount, as the battle judges them (SimObjectiveManager); the
		// others by reaching it.
		private static readonly string[] FewerIsBetter = { SimObjectiveType.TurnsUsed.ToString(), SimObjectiveType.SecondsTaken.ToString() };

		// An objective's counter: the stat the client reported under the objective's type, kept at its best.
		private static int? Objective(Stat[] stats, string type, int? counter)
		{
			Stat stat = stats.FirstOrDefault(s => s.name == type);
			return stat == null ? counter : FewerIsBetter.Contains(type) ? Math.Min(counter ?? int.MaxValue, (int)stat.value) : Math.Max(counter ?? 0, (int)stat.value);
		}

		private static string Comparison(string type, string comparison)
		{
			return FewerIsBetter.Contains(type) ? BlackcombQuestValidator.ObjectiveComparisonFunction.LesserThanEqual : comparison;
		}

		// A team member's experience and level, by its rank data as the client's power-up reckons them.
		private void AwardCharacterXp(ItemRules rules, long instanceId, int xp)
		{
			ItemInstanceDTO character = rules.Items.GetItemInstanceByItemId(instanceId);
			SimItemUpgradeableDefinition def = character == null ? null : Data.GetSimItemUpgradeableDefinition((int)character.itemDef_id);
			SimTunableObject curve;
			if (def == null || xp <= 0 || !Data.GetAllTunableObjectsOfType(SimDataTypes.CharacterRankData, 1).TryGetValue(def.starLevel, out curve))
			{
				return;
			}
			Dictionary<string, string> meta = MetaHelper.GetMetaMap(character);
			int before = int.Parse(MetaHelper.ReadMetaValue(meta, ExperienceMetaTags.LEVEL_META_CLAZZ, ExperienceMetaTags.LEVEL_META_KEY));
			long level;
			int after;
			UpgradeableRankDataIndexes.CalculateLevelChange(((SimGrowthCurveDefinition)curve).Data, GlobalVars.GetMaxLevelForItemTier(SimDataTypes.Characters, def.starLevel), def.starLevel, character.level, before, xp, out level, out after);
			meta[ExperienceMetaTags.LEVEL_META_CLAZZ] = after.ToString();
			character.meta = JSON.Dump(meta, EncodeOptions.NoTypeHints);
			character.level = (int)level;
		}

		// Open challenges whose type is one of those given advance by one; those reaching their goal are completed.
		private void AdvanceChallenges(params string[] types)
		{
			SetChallenges(done => done + 1, types);
		}

		// Open challenges whose type is one of those given take the progress given; those reaching their goal are completed.
		private void SetChallenges(Func<int, int> next, params string[] types)
		{
			FetchChallengeResponse challenges = Player.Challenges;
			if (challenges == null)
			{
				return;
			}
			foreach (blackcomb.common.services.dailyChallenges.DailyChallengeDto c in challenges.DailyChallenges ?? new blackcomb.common.services.dailyChallenges.DailyChallengeDto[0])
			{
				int status = c.Status;
				c.Progress = Advance(string.IsNullOrEmpty(c.Challenge) ? null : ChallengeHelpers.GetDailyChallengeSimDef(c.Challenge), c.Progress, types, next, ref status);
				c.Status = status;
			}
			foreach (blackcomb.common.services.missionChallenge.MissionChallengeDto c in challenges.MissionChallenges ?? new blackcomb.common.services.missionChallenge.MissionChallengeDto[0])
			{
				int status = c.Status;
				c.Progress = Advance(string.IsNullOrEmpty(c.Challenge) ? null : ChallengeHelpers.GetMissionChallengeSimDef(c.Challenge), c.Progress, types, next, ref status);
				c.Status = status;
			}
			foreach (blackcomb.common.services.achievementChallenge.AchievementChallengeDto c in challenges.AchievementChallenges ?? new blackcomb.common.services.achievementChallenge.AchievementChallengeDto[0])
			{
				int status = c.Status;
				c.Progress = Advance(string.IsNullOrEmpty(c.Challenge) ? null : ChallengeHelpers.GetAchievementChallengeSimDef(c.Challenge), c.Progress, types, next, ref status);
				c.Status = status;
			}
		}

		private static string Advance(SimTunableObject def, string progress, string[] types, Func<int, int> next, ref int status)
		{
			if (def == null)
			{
				return progress;
			}
			string type = (string)def.GetType().GetField("challengeType").GetValue(def);
			int goal, done;
			int.TryParse((string)def.GetType().GetField("challengeGoal").GetValue(def), out goal);
			int.TryParse(progress, out done);
			if (status != ChallengeStatus.OPEN || !ChallengeHelpers.DeserializeChallengeType(type).Values.Intersect(types).Any())
			{
				return progress;
			}
			done = next(done);
			status = done >= goal ? ChallengeStatus.COMPLETED : status;
			return done.ToString();
		}

		// A story or achievement quest played without a battle: started and won at once.
		private object MatchStartAndEnd(Route route, object request, object response)
		{
			BlackcombMatchStartAndEndRequest req = (BlackcombMatchStartAndEndRequest)request;
			BlackcombMatchStartAndEndResponse resp = (BlackcombMatchStartAndEndResponse)response;
			resp.startResponse = StartMatch(req.startRequest);
			resp.endResponse = new BlackcombMatchEndResponse { result = resp.startResponse.result, lootOutput = new LootTableEvaluatorOutput { Result = LootTableEvaluationResult.WarningEmptyLootInput } };
			if (resp.startResponse.result == BlackcombMatchStartResponse.Result.SUCCESS)
			{
				req.endRequest.matchId = resp.startResponse.matchDto.matchId;
				req.endRequest.matchOutcome = MatchOutcome.Win;
				resp.endResponse = EndMatch(req.endRequest);
			}
			return resp;
		}

		// A match the client could not finish: forgotten, with nothing applied.
		private object MatchError(Route route, object request, object response)
		{
			BlackcombMatchErrorResponse resp = (BlackcombMatchErrorResponse)response;
			resp.result = matches.Remove(((BlackcombMatchErrorRequest)request).matchId) ? BlackcombMatchErrorResponse.Result.SUCCESS : BlackcombMatchErrorResponse.Result.FAILURE_MATCH_NOT_FOUND;
			return resp;
		}

		// A revive in the match under way costs its quest's revive cost in premium currency.
		private object Revive(Route route, object request, object response)
		{
			BlackcombReviveResponse resp = (BlackcombReviveResponse)response;
			PveMatch match = matches.Values.LastOrDefault();
			SimQuestDefinition quest = match == null ? null : QuestDef(match.QuestId) as SimQuestDefinition;
			ItemRules rules = new ItemRules(Player);
			List<ItemInstanceDTO> spent;
			if (quest == null || rules.Items.GetItemDefQuantity(ItemDefIds.PREMIUM) < quest.reviveBattleCost || !rules.Client.Debit(ItemDefIds.PREMIUM, quest.reviveBattleCost, out spent))
			{
				resp.result = BlackcombReviveResponse.Result.Failed_ItemTx;
				resp.txOutput = PlayerState.TxOutput(new ItemDelta[0]);
				resp.txOutput.txInstanceOutputs[0].result = ItemTxResponse.Result.Failure_RequirementsNotMet;
				return resp;
			}
			resp.result = BlackcombReviveResponse.Result.Success;
			resp.txOutput = rules.Commit();
			return resp;
		}
	}
}
