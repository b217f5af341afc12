// Stand-in for the game's server: async PvP against the other players the stand-in holds (rivals, named and teamed from
// the game data). Opponents are the rivals nearest the player's victory points, lowered by the defeats the client
// counts, kept until a refresh (which costs the data's refresh price) or until they refresh themselves; a match start
// spends the arena ticket; a match end moves victory points by the outcome (APVPVars) and pays a win the division's
// coins (the period reward data). The defense and offense teams are kept as the PvP modes' team decks; the rivals'
// attacks on the player's defense team (Attack, as from their devices) make the defense history, each open to one
// revenge. Results the
// game's PvP manager reads under hidden names are those names, as StopAllConnections hands them back.
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using Lornetro;
using online.common.services;
using online.common.services.itemtx;
using online.common.services.matches;
using online.common.services.photon;

namespace StandInServer
{
	public partial class GameServer
	{
		// A player the stand-in holds besides the one who plays, with the defense team it fights with.
		public class Rival
		{
			public long UserId;
			public string Name;
			public long Level;
			public int VictoryPoints;
			public PlayerPartyRecord Team;
		}

		// A rival's attack on the player's defense team: the defense's outcome (the player's side), when it was, its report
		// and the outcome of the player's revenge (Undefined until then).
		public class Defense
		{
			public Rival Attacker;
			public MatchOutcome Outcome;
			public DateTime On;
			public long ReportId;
			public MatchOutcome Revenge;
		}

		public const int RivalCount = 10, OpponentCount = 3, VictoryPointsPerDefeat = 50;
		public readonly List<Defense> Defenses = new List<Defense>();
		private int defensesSeen;
		private readonly Dictionary<long, Defense> pvpRevenges = new Dictionary<long, Defense>();
		private List<Rival> rivals;
		public readonly List<Rival> Offered = new List<Rival>();
		private readonly Dictionary<long, Rival> pvpMatches = new Dictionary<long, Rival>();
		private DateTime offeredOn, refreshedOn;
		// The PvP period (a week from the game's PvP epoch) of the player's standing; -1 before the player's first claim.
		public int PvpPeriod = -1;

		// The results the game's PvP manager and battle screen read under hidden names, as the game names them.
		private static readonly string OpponentsOffered = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("op", "n_he", "ad"), 22);
		private static readonly string PlayerDataFound = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("o", "K"), 23);
		private static readonly string DefenseTeamFound = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("okie_come", "back"), 13);
		private static readonly string DefenseTeamSaved = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("up", "df", "l", "t"), 17);
		private static readonly string MatchStarted = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("c", "ommunityfac", "ts"), 16);
		private static readonly string PeriodKnown = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("p", "vp", "mat", "chs", "tar", "ing"), 22);
		private static readonly string MatchEnded = AuthenticatePhotonClientResponse.StopAllConnections("", 8812);
		private static readonly string NotEnoughTickets = AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("plo_", "not_en", "oug", "h"), 16);

		// The rivals, made on first need: names from the data's fake names, teams of the data's characters.
		public List<Rival> Rivals
		{
			get
			{
				if (rivals == null)
				{
					List<string> names = Data == null ? new List<string>() : Data.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPFakeName, true).Values.OfType<AsyncPVPFakeName>().Select(n => n.fakename).ToList();
					List<SimCharacterDefinition> characters = Data == null ? new List<SimCharacterDefinition>() : Data.GetAllTunableObjectsOfType(SimDataTypes.Characters, true).Values.OfType<SimCharacterDefinition>().OrderBy(c => c.id).ToList();
					rivals = Enumerable.Range(0, RivalCount).Select(i => new Rival
					{
						UserId = 2001 + i,
						Name = i < names.Count ? names[i] : "rival" + (i + 1),
						Level = 1 + i,
						VictoryPoints = Math.Max(0, APVPVars.DefaultVP + (i - RivalCount / 2) * VictoryPointsPerDefeat),
						Team = new PlayerPartyRecord
						{
							playerLevel = 1 + i,
							assignedEddies = characters.Count == 0 ? new EddieBattleCharacter[0] : new[] { new EddieBattleCharacter { characterDefId = characters[i % characters.Count].id, level = 1 + i, isPrimary = true } },
							assignedAllies = characters.Skip(1).Take(2).Select(c => new BattleCharacter { characterDefId = c.id, level = 1 + i }).ToArray(),
							troopers = new BattleCharacter[0]
						}
					}).ToList();
				}
				return rivals;
			}
		}

		private int PlayerVictoryPoints
		{
			get { return Player.VictoryPoints < 0 ? APVPVars.DefaultVP : Player.VictoryPoints; }
		}

		// The division of a number of victory points: the highest period reward tier they reach.
		private AsyncPVPPeriodRewardData Division(int victoryPoints)
		{
			return Data == null ? null : Data.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData, true).Values.OfType<AsyncPVPPeriodRewardData>()
				.Where(t => victoryPoints >= t.victoryPointReq).OrderBy(t => t.victoryPointReq).LastOrDefault();
		}

		// The place (from 0) of a number of victory points among the rivals' and the player's.
		private int Rank(int victoryPoints)
		{
			return Rivals.Count(r => r.VictoryPoints > victoryPoints) + (PlayerVictoryPoints > victoryPoints ? 1 : 0);
		}

		// A rival as the other players see it: its name and, in its meta, the summary of the character it shows (its eddie).
		private static UserInfo RivalInfo(Rival rival)
		{
			InventoryItemSummaryDto[] shown = rival.Team.assignedEddies.Select(e => new InventoryItemSummaryDto
			{
				itemInstance_id = rival.UserId.ToString(), itemDef_id = e.characterDefId.ToString(), quantity = "1", level = e.level.ToString(),
				itemSlot_id = SlotId.CHARACTERS.ToString(), itemSlotSequence = "1", meta = Catalog.NewMeta(e.characterDefId)
			}).ToArray();
			return new UserInfo { id = rival.UserId.ToString(), username = rival.Name, displayName = rival.Name, meta = new Dictionary<string, string> { { "010001", JsonFx.Json.JsonWriter.Serialize(shown) } } };
		}

		private AsyncPVPDefenderDTO Defender(Rival rival)
		{
			AsyncPVPPeriodRewardData division = Division(rival.VictoryPoints);
			return new AsyncPVPDefenderDTO
			{
				userId = rival.UserId, playerLevel = rival.Level, vp = rival.VictoryPoints, division = division != null ? division.id : 0, rank = Rank(rival.VictoryPoints),
				userInfo = RivalInfo(rival),
				assignedEddie = rival.Team.assignedEddies.FirstOrDefault()
			};
		}

		// A rival attacks the player's defense team, as done from its own device: a lost defense costs the player the
		// victory points the rival wins, less the data's defense loss reduction.
		public Defense Attack(long rivalId, MatchOutcome defenseOutcome)
		{
			Rival rival = Rivals.First(r => r.UserId == rivalId);
			if (defenseOutcome == MatchOutcome.Lose)
			{
				int won = VictoryPointsWon(rival.VictoryPoints, PlayerVictoryPoints);
				Player.VictoryPoints = Math.Max(0, PlayerVictoryPoints - won * (100 - APVPVars.VPDefenseLossReduction) / 100);
				rival.VictoryPoints += won;
			}
			Defense defense = new Defense { Attacker = rival, Outcome = defenseOutcome, On = DateTime.UtcNow, ReportId = ++lastMatchId };
			Defenses.Add(defense);
			SaveState();
			return defense;
		}

		private object PvpOpponents(Route route, object request, object response)
		{
			AsyncPVPOpponentsRequest req = (AsyncPVPOpponentsRequest)request;
			AsyncPVPOpponentsResponse resp = (AsyncPVPOpponentsResponse)response;
			bool expired = Offered.Count > 0 && (DateTime.UtcNow - offeredOn).TotalSeconds >= APVPVars.OpponentListAutoRefreshTime;
			if (Offered.Count == 0 || req.forceRefresh || expired)
			{
				if (req.forceRefresh && !expired && Offered.Count > 0 && APVPVars.OpponentListRefreshCost > 0)
				{
					if (Player.Items.Where(i => i.itemDef_id == ItemDefIds.PREMIUM).Sum(i => i.quantity) < APVPVars.OpponentListRefreshCost)
					{
						resp.result = AsyncPVPOpponentsResponse.Result.NotEnoughPremium;
						return resp;
					}
					resp.refreshItemTxOutput = Player.Grant(ItemDefIds.PREMIUM, -APVPVars.OpponentListRefreshCost);
				}
				int target = PlayerVictoryPoints - req.totalDefeats * VictoryPointsPerDefeat;
				List<Rival> fresh = Rivals.Where(r => !Offered.Contains(r)).OrderBy(r => Math.Abs(r.VictoryPoints - target)).ThenBy(r => r.UserId).Take(OpponentCount).ToList();
				Offered.Clear();
				Offered.AddRange(fresh);
				offeredOn = DateTime.UtcNow;
				if (req.forceRefresh)
				{
					refreshedOn = offeredOn;
				}
			}
			resp.result = OpponentsOffered;
			resp.remainingSeconds = Math.Max(0, APVPVars.OpponentListRefreshTime - (DateTime.UtcNow - refreshedOn).TotalSeconds);
			resp.remainingTimeForAutoRefresh = Math.Max(0, APVPVars.OpponentListAutoRefreshTime - (DateTime.UtcNow - offeredOn).TotalSeconds);
			resp.opponents = Offered.Select(Defender).ToList();
			resp.streakCount = Player.Streak;
			resp.activeModifiers = new int[0];
			return resp;
		}

		private object PvpMatchStart(Route route, object request, object response)
		{
			AsyncPVPMatchStartRequest req = (AsyncPVPMatchStartRequest)request;
			AsyncPVPMatchStartResponse resp = (AsyncPVPMatchStartResponse)response;
			Rival opponent = Rivals.FirstOrDefault(r => r.UserId == req.opponentUserId);
			resp.activeModifiers = new int[0];
			if (opponent == null)
			{
				resp.result = AsyncPVPMatchStartResponse.Result.FailureOpponentNotFound;
				return resp;
			}
			if (Player.Items.Where(i => i.itemDef_id == ItemDefIds.ASYNCPVPTICKET).Sum(i => i.quantity) < APVPVars.ArenaTicketCost)
			{
				resp.result = NotEnoughTickets;
				return resp;
			}
			if (req.teamDeckReq != null && req.teamDeckReq.updatedTeamDecks != null)
			{
				// The client names one PvP mode for both; the route tells which decks these are.
				req.teamDeckReq.gameplayMode = BlackcombGameplayMode.PVP_OFFENSE;
				resp.teamDeckResp = SaveTeamDecks(req.teamDeckReq);
			}
			resp.itemTxOutput = APVPVars.ArenaTicketCost > 0 ? Player.Grant(ItemDefIds.ASYNCPVPTICKET, -APVPVars.ArenaTicketCost) : null;
			long matchId = ++lastMatchId;
			pvpMatches[matchId] = opponent;
			Defense revenged = Defenses.FirstOrDefault(d => d.ReportId == req.revengeMatchzReportId && d.Revenge == MatchOutcome.Undefined);
			if (revenged != null)
			{
				pvpRevenges[matchId] = revenged;
			}
			resp.matchDto = new BlackcombMatchStartDto { matchId = matchId };
			resp.challengeResponse = Player.Challenges;
			resp.result = MatchStarted;
			return resp;
		}

		// Victory points a win over an opponent earns: the base, more against a stronger one, within the data's bounds.
		private static int VictoryPointsWon(int winner, int loser)
		{
			int won = APVPVars.VPbasePerMatch + (loser - winner) * APVPVars.VPdeltaBonusPercMultiplier / 100;
			return Math.Max(APVPVars.VPminEarnPerMatch, Math.Min(Math.Max(APVPVars.VPminEarnPerMatch, APVPVars.VPmaxEarnPerMatch), won));
		}

		private object PvpMatchEnd(Route route, object request, object response)
		{
			AsyncPVPMatchEndRequest req = (AsyncPVPMatchEndRequest)request;
			AsyncPVPMatchEndResponse resp = (AsyncPVPMatchEndResponse)response;
			Rival opponent;
			if (!pvpMatches.TryGetValue(req.matchId, out opponent))
			{
				resp.result = AsyncPVPMatchEndResponse.Result.FailureMatchNotFound;
				return resp;
			}
			pvpMatches.Remove(req.matchId);
			Defense revenge;
			if (pvpRevenges.TryGetValue(req.matchId, out revenge))
			{
				revenge.Revenge = req.matchOutcome;
				pvpRevenges.Remove(req.matchId);
			}
			Player.Attacks.Add(new KeyValuePair<long, MatchOutcome>(opponent.UserId, req.matchOutcome));
			resp.oldVP = PlayerVictoryPoints;
			resp.oldVPOpponent = opponent.VictoryPoints;
			AsyncPVPPeriodRewardData division = Division(resp.oldVP);
			if (req.matchOutcome == MatchOutcome.Win)
			{
				int won = VictoryPointsWon(resp.oldVP, resp.oldVPOpponent);
				Player.VictoryPoints = resp.oldVP + won;
				opponent.VictoryPoints = Math.Max(0, opponent.VictoryPoints - (APVPVars.VPReductionDenominator > 0 ? won * APVPVars.VPReduction / APVPVars.VPReductionDenominator : won));
				Player.Streak++;
				int coins = division != null ? division.perBattlePVPCoin : 0;
				resp.lootOutput.APVPCoin.DefaultQuantity = coins;
				resp.lootOutput.Result = LootTableEvaluationResult.Success;
				resp.rewards = new ItemTxResponse { txOutput = coins > 0 ? Player.Grant(ItemDefIds.ASYNCPVPCOIN, coins) : PlayerState.TxOutput(new ItemDelta[0]) };
			}
			else
			{
				int lost = VictoryPointsWon(resp.oldVPOpponent, resp.oldVP) * (100 - (division != null ? division.VPLossReduction : 0)) / 100;
				Player.VictoryPoints = Math.Max(0, resp.oldVP - lost);
				opponent.VictoryPoints += lost;
				Player.Streak = 0;
				// No rewards: the client reads rewards, where present, as a transaction.
				resp.rewards = null;
			}
			resp.newVP = Player.VictoryPoints;
			resp.newVPOpponent = opponent.VictoryPoints;
			resp.division = Division(resp.newVP) != null ? Division(resp.newVP).id : 0;
			resp.divisionOpponent = Division(opponent.VictoryPoints) != null ? Division(opponent.VictoryPoints).id : 0;
			resp.streakCount = Player.Streak;
			AdvanceChallenges(blackcomb.common.services.challenges.ChallengeTypes.APVP_MATCH);
			resp.player = Player.PlayerDto();
			resp.challengeResponse = Player.Challenges;
			resp.result = MatchEnded;
			return resp;
		}

		// The defense team the player sets, kept for the ranking's defenders.
		private object PvpTeamUpdate(Route route, object request, object response)
		{
			AsyncPVPTeamUpdateRequest req = (AsyncPVPTeamUpdateRequest)request;
			AsyncPVPTeamUpdateResponse resp = (AsyncPVPTeamUpdateResponse)response;
			Player.DefenseParty = req.party;
			if (req.teamDeckReq != null && req.teamDeckReq.updatedTeamDecks != null)
			{
				req.teamDeckReq.gameplayMode = BlackcombGameplayMode.PVP_DEFENSE;
				resp.teamDeckResp = SaveTeamDecks(req.teamDeckReq);
			}
			resp.result = req.party == null || (resp.teamDeckResp != null && resp.teamDeckResp.result != BlackcombUpdateTeamDecksReponse.Result.SUCCESS)
				? AsyncPVPTeamUpdateResponse.Result.FailureTeamInvalid : DefenseTeamSaved;
			return resp;
		}

		// An opponent's defense team, to fight against.
		private object PvpDefenseTeam(Route route, object request, object response)
		{
			AsyncPVPGetDefenseTeamResponse resp = (AsyncPVPGetDefenseTeamResponse)response;
			Rival rival = Rivals.FirstOrDefault(r => r.UserId == ((AsyncPVPGetDefenseTeamRequest)request).userId);
			resp.result = rival != null ? DefenseTeamFound : AsyncPVPGetDefenseTeamResponse.Result.NoAPVPStateFound;
			resp.defenseTeam = rival != null ? rival.Team : null;
			return resp;
		}

		// The player's PvP standing: victory points, division, rank and attacks.
		private object PvpPlayerData(Route route, object request, object response)
		{
			AsyncPVPGetPlayerDataResponse resp = (AsyncPVPGetPlayerDataResponse)response;
			AsyncPVPPeriodRewardData division = Division(PlayerVictoryPoints);
			resp.player = new AsyncPVPPlayerDTO
			{
				playerLevel = Player.Level, vp = PlayerVictoryPoints, division = division != null ? division.id : 0, rank = Rank(PlayerVictoryPoints),
				userInfo = new UserInfo { id = Player.UserId, username = "player" + Player.UserId, displayName = "Player " + Player.UserId },
				attackWin = Player.Attacks.Count(a => a.Value == MatchOutcome.Win), attackTotal = Player.Attacks.Count
			};
			resp.rewardResp = new AsyncPVPPeriodRewardResponse { result = PeriodKnown, periodEndDateInTicks = PeriodEnd(AsyncPVPUtil.CalculatePeriodFromTime(DateTime.UtcNow)).Ticks };
			resp.result = PlayerDataFound;
			return resp;
		}

		// The player's own defense team, by the slot sequences of its characters.
		private object PvpOwnDefenseTeam(Route route, object request, object response)
		{
			AsyncPVPGetUIDefenseTeamResponse resp = (AsyncPVPGetUIDefenseTeamResponse)response;
			BlackcombPartyDTO party = Player.DefenseParty ?? new BlackcombPartyDTO();
			resp.uiDisplayDefenseTeam = new[] { party.eddie1SlotSequence, party.eddie2SlotSequence, party.eddie3SlotSequence, party.ally1SlotSequence, party.ally2SlotSequence, party.ally3SlotSequence }
				.Where(s => s.HasValue).Select(s => new ItemAssignedToDefenseTeam { itemSlot_id = SlotId.CHARACTERS, itemSlotSequence = s.Value }).ToArray();
			resp.result = AsyncPVPGetUIDefenseTeamResponse.Result.Success;
			return resp;
		}

		// The ranking: the rivals and the player by victory points.
		private object PvpRanking(Route route, object request, object response)
		{
			AsyncPVPRankingResponse resp = (AsyncPVPRankingResponse)response;
			resp.opponents = Rivals.Select(r => new AsyncPVPRankingPlayerDTO { userId = r.UserId, playerLevel = r.Level, vp = r.VictoryPoints, userInfo = RivalInfo(r) })
				.Concat(new[] { new AsyncPVPRankingPlayerDTO { userId = long.Parse(Player.UserId), playerLevel = Player.Level, vp = PlayerVictoryPoints, userInfo = new UserInfo { id = Player.UserId, username = "player" + Player.UserId, displayName = "Player " + Player.UserId } } })
				.OrderByDescending(p => p.vp).ToList();
			foreach (AsyncPVPRankingPlayerDTO ranked in resp.opponents)
			{
				ranked.rank = Rank(ranked.vp);
				ranked.division = Division(ranked.vp) != null ? Division(ranked.vp).id : 0;
			}
			resp.result = AsyncPVPRankingResponse.Result.Success;
			return resp;
		}

		// The rivals' attacks on the player's defense team, the latest first, each with the attacker's team; the history
		// counts as seen once shown.
		private object PvpDefenseHistory(Route route, object request, object response)
		{
			AsyncPVPDefHistoryResponse resp = (AsyncPVPDefHistoryResponse)response;
			defensesSeen = Defenses.Count;
			resp.Opponents = Defenses.AsEnumerable().Reverse().Select(d => new AsyncPVPAttackerDTO
			{
				userId = d.Attacker.UserId, playerLevel = d.Attacker.Level, vp = d.Attacker.VictoryPoints, division = Division(d.Attacker.VictoryPoints) != null ? Division(d.Attacker.VictoryPoints).id : 0,
				userInfo = RivalInfo(d.Attacker), lastAttackedTimeInSeconds = (int)(DateTime.UtcNow - d.On).TotalSeconds, matchzReportInstanceID = d.ReportId, replayOutdated = true,
				revengeAvailability = d.Revenge == MatchOutcome.Undefined, attackParty = d.Attacker.Team, defenseMatchOutcome = d.Outcome, revengeMatchOutcome = d.Revenge
			}).ToList();
			resp.result = AsyncPVPDefHistoryResponse.Result.Success;
			return resp;
		}

		// The attacks on the player's defense team since the history was last shown.
		private object PvpNewHistoryCount(Route route, object request, object response)
		{
			AsyncPVPNewHistoryCountResponse resp = (AsyncPVPNewHistoryCountResponse)response;
			resp.newHistoryCount = Defenses.Count - defensesSeen;
			resp.result = AsyncPVPNewHistoryCountResponse.Result.Success;
			return resp;
		}

		private static DateTime PeriodEnd(int period)
		{
			return AsyncPVPUtil.AsyncPVPEpoch.AddDays(7 * (period + 1));
		}

		// Once a period has ended, the reward of the division the player's victory points reached in it (its reward
		// transaction), once; the answer names the end of the current period.
		private object PvpPeriodReward(Route route, object request, object response)
		{
			AsyncPVPPeriodRewardResponse resp = (AsyncPVPPeriodRewardResponse)response;
			int now = AsyncPVPUtil.CalculatePeriodFromTime(DateTime.UtcNow);
			AsyncPVPPeriodRewardData division = Division(PlayerVictoryPoints);
			int coins;
			resp.itemTxOutput = null;
			if (PvpPeriod >= 0 && PvpPeriod < now && Player.VictoryPoints >= 0 && division != null && Catalog.PeriodRewardCoins.TryGetValue(division.reward_itemTx_id, out coins))
			{
				resp.rewardTierId = division.id;
				resp.itemTxOutput = Player.Grant(ItemDefIds.ASYNCPVPCOIN, coins);
			}
			PvpPeriod = now;
			resp.periodEndDateInTicks = PeriodEnd(now).Ticks;
			resp.result = AsyncPVPPeriodRewardResponse.Result.Success;
			return resp;
		}

		private object PvpMatchError(Route route, object request, object response)
		{
			AsyncPVPMatchErrorResponse resp = (AsyncPVPMatchErrorResponse)response;
			resp.result = pvpMatches.Remove(((AsyncPVPMatchErrorRequest)request).matchId) ? AsyncPVPMatchErrorResponse.Result.Success : AsyncPVPMatchErrorResponse.Result.FailureMatchNotFound;
			return resp;
		}
	}
}
