using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services;
using blackcomb.client.services.asyncpvp;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using Lornetro;
using StandInServer;
using online.common.services.matches;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class AsyncPvpTests
	{
		static int Calls(OnlineSession session, string route)
		{
			lock (session.Server.Requests)
			{
				return session.Server.Requests.Count(r => r.EndsWith(route));
			}
		}

		[Fact]
		public void OpponentsAreTheNearestRivalsKeptUntilARefreshAndLoweredByDefeats()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				BlackcombAPVPClient pvp = session.Client.APVPClient;
				session.Server.Player.VictoryPoints = session.Server.Rivals.Max(r => r.VictoryPoints);
				List<GameServer.Rival> byStrength = session.Server.Rivals.OrderBy(r => Math.Abs(r.VictoryPoints - session.Server.Player.VictoryPoints)).ThenBy(r => r.UserId).ToList();

				AsyncPVPOpponentsResponse first = OnlineSession.Run(pvp.GetOpponents(0));
				Assert.Equal(byStrength.Take(3).Select(r => r.UserId), first.opponents.Select(o => o.userId));
				Assert.Equal(byStrength[0].Name, first.opponents[0].userInfo.username);
				OnlineSession.Run(pvp.GetOpponents(0));
				Assert.Equal(1, Calls(session, "/asyncPVPOpponents"));

				AsyncPVPOpponentsResponse refreshed = OnlineSession.Run(pvp.GetOpponents(0, true));
				Assert.Empty(refreshed.opponents.Select(o => o.userId).Intersect(first.opponents.Select(o => o.userId)));
				AsyncPVPOpponentsResponse weaker = OnlineSession.Run(pvp.GetOpponents(4, true));
				Assert.True(weaker.opponents.Average(o => o.vp) < first.opponents.Average(o => o.vp));
			}
		}

		[Fact]
		public void MatchEndMovesVictoryPointsByTheOutcomeAndPaysAWinTheDivisionsCoins()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				SimDataManager data = new SimDataManager();
				data.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData)[1] = new AsyncPVPPeriodRewardData { id = 1, divisionName = "bronze", perBattlePVPCoin = 15 };
				session.Server.Data = data;
				BlackcombAPVPClient pvp = session.Client.APVPClient;
				pvp.SimDataManager = data;
				pvp.ClearAttackHistoryCache();
				session.Client.ItemTxClient.CacheItemTxData(session.Server.Player.ItemTxStart());
				long rival = session.Server.Rivals[0].UserId;
				AsyncPVPMatchEndResponse Fight(MatchOutcome outcome)
				{
					Assert.Equal(ResponseResult.Ok, OnlineSession.Run(pvp.StartMatch(rival, new BlackcombPartyDTO(), null)).result);
					return OnlineSession.Run(pvp.EndMatch(new APVPMatchEndParameters
					{
						attackerUserID = long.Parse(session.Server.Player.UserId), defenderUserID = rival, matchId = pvp.MatchStartDTO.matchId, matchOutcome = outcome,
						commandLogData = new byte[0], killedCharacterDefIds = new List<long>(), usedSkills = new Dictionary<string, string>(), updateAttackCache = true
					}));
				}

				AsyncPVPMatchEndResponse won = Fight(MatchOutcome.Win);
				Assert.True(won.newVP >= won.oldVP && won.newVPOpponent <= won.oldVPOpponent);
				Assert.Equal(15, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
				Assert.Equal(1, won.streakCount);
				AsyncPVPMatchEndResponse lost = Fight(MatchOutcome.Lose);
				Assert.True(lost.newVP <= lost.oldVP && lost.oldVP == won.newVP);
				Assert.Equal(15, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
				Assert.Equal(1, pvp.GetAttackCountForOpponent(rival));
				Assert.Equal(new[] { MatchOutcome.Win, MatchOutcome.Lose }, session.Server.Player.Attacks.Select(a => a.Value));
				Assert.Equal(AsyncPVPMatchEndResponse.Result.FailureMatchNotFound, OnlineSession.Run(pvp.EndMatch(new APVPMatchEndParameters
				{
					matchId = 999, commandLogData = new byte[0], killedCharacterDefIds = new List<long>(), usedSkills = new Dictionary<string, string>()
				})).result);
			}
		}
	
		[Fact]
		public void PeriodRewardIsHeldForItsPopupAndLandsOnceClaimed()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				BlackcombAPVPClient pvp = session.Client.APVPClient;
				OnlineSession.Run(pvp.ClaimPeriodReward());
				Assert.False(pvp.ShowPeriodRewardPopup);

				session.Server.Player.PeriodReward = new long[] { 3, ItemDefIds.ASYNCPVPCOIN, 250 };
				OnlineSession.Run(pvp.ClaimPeriodReward());
				Assert.True(pvp.ShowPeriodRewardPopup);
				Assert.Equal(3, pvp.RewardTierId);
				Assert.Equal(0, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));

				pvp.ClaimAPVPPeriodRewards();
				Assert.False(pvp.ShowPeriodRewardPopup);
				Assert.Equal(250, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
				pvp.ClaimAPVPPeriodRewards();
				Assert.Equal(250, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
			}
		}
	}
}
