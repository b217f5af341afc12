using System.Collections.Generic;
using blackcomb.client.services;
using blackcomb.client.services.match;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using Lornetro;
using online.client.cache;
using online.common.services;
using online.common.services.matches;
using Xunit;

namespace Program.Tests
{
	public class MatchTests
	{
		const int QuestId = SimDataDefinition.questBaseValue + 1;
		const int KillTable = 7;

		[Fact]
		public void WonMatchLandsTheKilledEnemiesLootAndTheQuestsStarsALostOneNothing()
		{
			using (StandInGame game = new StandInGame())
			{
				SimDataManager data = new SimDataManager();
				data.UpdateData(new SimQuestDefinition
				{
					id = QuestId, name = "quest", DataManager = data, numberofplays = -1, playBattleCost = 5,
					star1Type = SimObjectiveType.PerfectHits, star1Value = 3, star2Type = SimObjectiveType.UsedSpecialMove, star2Value = 2, star3Type = SimObjectiveType.PerfectHits, star3Value = 9,
				});
				data.GetAllTunableObjectsOfType(SimDataTypes.LootTable)[KillTable] = new SimLootGraphNodeDefinition
				{
					id = KillTable, name = "kill", Operator = SimLootTableOperator.Or, DataManager = data,
					lootTypes = new[] { SimLootType.Gold }, typeReferenceIds = new[] { 0 }, weights = new[] { 1 }, quantityOverrides = new[] { 40 },
				};
				data.QuestIndex = new Dictionary<string, int> { { "quest", QuestId } };
				game.Server.Data = data;
				game.Client.InventoryClient.SimDataManager = data;
				BlackcombMatchClient match = game.Client.MatchClient;
				match.SimDataManager = data;
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
				game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				game.Client.QuestClient.DeleteCacheEntriesFromDisk();
				game.Client.QuestClient.Start(start.startQuestSystemResponse);
				int gold = game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.GOLD), stamina = game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.STAMINA);
				BlackcombUpdateTeamDecksRequest deck = new BlackcombUpdateTeamDecksRequest { gameplayMode = BlackcombGameplayMode.CAMPAIGN, updatedTeamDecks = new[] { new BlackcombTeamDeckDto() } };
				BlackcombMatchEndResponse Play(MatchOutcome outcome)
				{
					BlackcombMatchStartResponse started = StandInGame.Run(match.StartMatch(QuestId, new BlackcombPartyDTO(), null, deck));
					Assert.Equal(BlackcombMatchStartResponse.Result.SUCCESS, started.result);
					SimBattleReport report = new SimBattleReport();
					report.AddKilledEnemy(1, KillTable, 1, SimDataDefinition.characterBaseValue + 9);
					return StandInGame.Run(match.EndMatch(new MatchEndParameters
					{
						userId = game.Server.Player.UserId, matchId = started.matchDto.matchId, matchOutcome = outcome, commandLogData = new byte[0], battleReport = report,
						stats = new[] { new Stat { name = SimObjectiveType.PerfectHits.ToString(), value = 3 } }, trooperUserIds = new string[0]
					}));
				}

				Assert.Equal(BlackcombMatchEndResponse.Result.SUCCESS, Play(MatchOutcome.Lose).result);
				Assert.Equal(gold, game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.GOLD));
				Assert.False(game.Client.QuestClient.IsCleared(QuestId));

				Assert.Equal(40, Play(MatchOutcome.Win).lootOutput.Gold.Quantity);
				Assert.Equal(gold + 40, game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.GOLD));
				Assert.Equal(gold + 40, game.Server.Player.Items.Find(i => i.itemDef_id == ItemDefIds.GOLD).quantity);
				Assert.Equal(stamina - 10, game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.STAMINA));
				Assert.True(game.Client.QuestClient.IsCleared(QuestId));
				Assert.Equal(new[] { StarRewardState.NewlyUnlocked, StarRewardState.Locked, StarRewardState.Locked }, match.MatchEndInfo.StarRewards.ConvertAll(s => s.State));
				Assert.Equal(2, game.Client.QuestClient.GetQuestProgress(QuestId).NumberOfPlays);
			}
		}
	}
}
