using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services;
using blackcomb.client.services.asyncpvp;
using blackcomb.common.services.asyncpvp;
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
		public void OpponentsComeFromTheServerAndAreReusedUntilARefresh()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				BlackcombAPVPClient pvp = session.Client.APVPClient;

				AsyncPVPOpponentsResponse first = OnlineSession.Run(pvp.GetOpponents(0));
				Assert.Equal(new long[] { 2001, 2002 }, first.opponents.Select(o => o.userId));
				Assert.Equal("rival1", first.opponents[0].userInfo.username);

				session.Server.Player.Opponents.RemoveAt(0);
				AsyncPVPOpponentsResponse cached = OnlineSession.Run(pvp.GetOpponents(0));
				Assert.Equal(2, cached.opponents.Count);
				Assert.Equal(1, Calls(session, "/asyncPVPOpponents"));

				AsyncPVPOpponentsResponse refreshed = OnlineSession.Run(pvp.GetOpponents(0, true));
				Assert.Equal(2, Calls(session, "/asyncPVPOpponents"));
				Assert.Equal(2002, Assert.Single(refreshed.opponents).userId);
			}
		}

		[Fact]
		public void LostAttacksAreCountedPerDefenderAndEveryEndIsReported()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				BlackcombAPVPClient pvp = session.Client.APVPClient;
				pvp.ClearAttackHistoryCache();
				long matchId = 1;
				foreach (KeyValuePair<long, MatchOutcome> attack in new[]
				{
					new KeyValuePair<long, MatchOutcome>(2001, MatchOutcome.Lose),
					new KeyValuePair<long, MatchOutcome>(2001, MatchOutcome.Drop),
					new KeyValuePair<long, MatchOutcome>(2002, MatchOutcome.Win),
					new KeyValuePair<long, MatchOutcome>(2002, MatchOutcome.Lose),
				})
				{
					AsyncPVPMatchEndResponse end = OnlineSession.Run(pvp.EndMatch(new APVPMatchEndParameters
					{
						attackerUserID = long.Parse(session.Server.Player.UserId),
						defenderUserID = attack.Key,
						matchId = matchId++,
						matchOutcome = attack.Value,
						commandLogData = new byte[] { 1, 2, 3 },
						killedCharacterDefIds = new List<long>(),
						usedSkills = new Dictionary<string, string>(),
						updateAttackCache = true
					}));
					Assert.Equal(AsyncPVPMatchEndResponse.Result.Success, end.result);
				}

				Assert.Equal(2, pvp.GetAttackCountForOpponent(2001));
				Assert.Equal(1, pvp.GetAttackCountForOpponent(2002));
				Assert.Equal(1, pvp.GetNumberOfDefeats(2));
				Assert.Equal(2, pvp.GetNumberOfDefeats(1));
				Assert.Equal(ServerResponseState.Success, pvp.ServerResponseState);
				Assert.Equal(new[] { MatchOutcome.Lose, MatchOutcome.Drop, MatchOutcome.Win, MatchOutcome.Lose },
					session.Server.Player.Attacks.Select(a => a.Value));
			}
		}
	}
}
