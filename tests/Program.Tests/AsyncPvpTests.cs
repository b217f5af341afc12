/*
 * Drives the PvP client against an OnlineSession whose Server holds the player, the rivals, the
 * items and the attacks. Each test checks the client's answers and what the server recorded.
 * Requests finish only as frames run, so every asynchronous call is followed by RunFramesUntil or
 * OnlineSession.Run before its result is read. Tests that use the APVPMatchManager and
 * TeamDecksManager singletons first reset the frame loop and those managers' statics. The last two
 * tests build PvP screens from prefabs over the game's data and read the labels and lists that
 * come out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services;
using blackcomb.client.services.asyncpvp;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.inventory;
using blackcomb.common.services;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using GARLETOR;
using Lornetro;
using StandInServer;
using online.client.cache;
using online.common.services.itemtx;
using online.common.services.matches;
using online.common.services.photon;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// Each test builds its own session and disposes it at the end, so no server state passes from
	/// one test to the next.
	/// </summary>
	public class AsyncPvpTests
	{
		/// <summary>
		/// Counts the requests whose path ends with the given route. The count runs inside the
		/// request list's lock, so it cannot interleave with other code that holds the same lock
		/// while adding to the list.
		/// </summary>
		static int Calls(OnlineSession session, string route)
		{
			lock (session.Server.Requests)
			{
				return session.Server.Requests.Count(r => r.EndsWith(route));
			}
		}

		// The arena as the PvP screen opens it (APVPMatchManager on the game's client): the player's standing, the rivals
		// nearest the player's victory points (fewer after defeats, others after a paid refresh), the defense team saved
		// as the team's deck and an opponent's team to fight.
		[Fact]
		public void ArenaOffersTheNearestRivalsSavesTheDefenseTeamAndHandsOverAnOpponentsTeam()
		{
			// These resets come before the session exists, so the manager singletons start without
			// caches left by an earlier test.
			FrameLoop.Reset();
			APVPMatchManager.ResetStaticVariables();
			TeamDecksManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				session.Manager.Login(null, null);
				// Login is asynchronous: frames run until the accounts client holds an answer, and
				// the assertion fails if the loop gives up first.
				Assert.True(OnlineSession.RunFramesUntil(() => session.Manager.AccountsClient.loginResponse != null));
				// The start response carries the item transactions and team decks that the next
				// two lines cache; the arena and the defense-team steps read those caches.
				BlackcombStartResponse start = OnlineSession.Run(session.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
				session.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				Singleton<TeamDecksManager>.Instance.UpdateTeamDecks(start.teamDecksResponse);
				APVPMatchManager arena = Singleton<APVPMatchManager>.Instance;
				arena.Initialize();
				UserDefinition me = null;
				// The request only goes out on Execute; the handler fills me once the answer
				// arrives on a later frame.
				arena.GetCurrentUserData(user => me = user).Execute();
				Assert.True(OnlineSession.RunFramesUntil(() => me != null));
				Assert.Equal(APVPVars.DefaultVP, me.cup);
				// Rank counts only rivals strictly above the default points, so a rival tied with
				// the player does not push the player down; two rivals above gives rank 2.
				Assert.Equal(session.Server.Rivals.Count(r => r.VictoryPoints > APVPVars.DefaultVP), me.rank);

				// Requests the opponent list for the given defeat count and refresh flag, then
				// runs frames until the success handler has stored the answer.
				AsyncPVPOpponentsResponse Offer(int defeats, bool refresh)
				{
					AsyncPVPOpponentsResponse offer = null;
					arena.GetOpponents(defeats, refresh, true).WithSuccessHandler(resp => offer = resp).Execute();
					Assert.True(OnlineSession.RunFramesUntil(() => offer != null));
					return offer;
				}
				// Expected order: nearest victory points first, ties broken by the lower UserId;
				// rivals at DefaultVP+10 and DefaultVP-10 tie at a distance of 10.
				List<GameServer.Rival> byStrength = session.Server.Rivals.OrderBy(r => Math.Abs(r.VictoryPoints - APVPVars.DefaultVP)).ThenBy(r => r.UserId).ToList();
				AsyncPVPOpponentsResponse first = Offer(0, false);
				// The first offer is exactly the three nearest rivals, in that order.
				Assert.Equal(byStrength.Take(3).Select(r => r.UserId), first.opponents.Select(o => o.userId));
				Assert.Equal(byStrength[0].Name, first.opponents[0].userInfo.displayName);
				// The representative character shown for the opponent is the first Eddie of that
				// rival's team.
				Assert.Equal(byStrength[0].Team.assignedEddies[0].characterDefId, RemoteInventoryTools.GetRepCharItemDataProvider(first.opponents[0].userInfo).ItemDef_Id);
				// Without a refresh, four defeats bring back the same three rivals; the defeat
				// count only shows once the list is refreshed.
				Assert.Equal(first.opponents.Select(o => o.userId), Offer(4, false).opponents.Select(o => o.userId));
				// The premium balance is read from the client's cache before the refresh, so the
				// check on the server's items can subtract the refresh cost from it.
				long premium = session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.PREMIUM);
				AsyncPVPOpponentsResponse refreshed = Offer(4, true);
				// A refreshed list shares no rival with the first one, and its average victory
				// points are lower after the four defeats.
				Assert.Empty(refreshed.opponents.Select(o => o.userId).Intersect(first.opponents.Select(o => o.userId)));
				Assert.True(refreshed.opponents.Average(o => o.vp) < first.opponents.Average(o => o.vp));
				Assert.Equal(premium - APVPVars.OpponentListRefreshCost, session.Server.Player.Items.Where(i => i.itemDef_id == ItemDefIds.PREMIUM).Sum(i => i.quantity));

				// The player's characters in slot order; the defense party below uses the first as
				// its Eddie and the third as ally 1.
				ItemInstanceDTO[] characters = session.Server.Player.Items.Where(i => i.itemSlot_id == SlotId.CHARACTERS).OrderBy(i => i.itemSlotSequence).ToArray();
				BlackcombPartyDTO defense = new BlackcombPartyDTO { eddie1SlotSequence = characters[0].itemSlotSequence, ally1SlotSequence = characters[2].itemSlotSequence };
				// The six ids follow the deck's layout: the Eddie id at index 0 and the ally-1 id
				// at index 3, which the check on a1 reads back.
				Singleton<TeamDecksManager>.Instance.UpdateLocalCachedTeamDeck(TeamDeckBehaviorTypes.Defense, 0, new[] { characters[0].id, 0, 0, characters[2].id, 0, 0 });
				bool saved = false;
				// The callback runs only after the server has answered, so the saved flag marks
				// the request as done.
				arena.UpdateDefenseTeam(defense, () => saved = true);
				Assert.True(OnlineSession.RunFramesUntil(() => saved));
				// The arena keeps the very party object it was given, not a copy.
				Assert.Same(defense, arena.DefenseTeam);
				Assert.Equal(characters[2].itemSlotSequence, session.Server.Player.DefenseParty.ally1SlotSequence);
				Assert.Equal(characters[2].id, Singleton<TeamDecksManager>.Instance.GetTeamDeck(TeamDeckBehaviorTypes.Defense).a1);

				// Fetches the first offered opponent's defense team straight from the PvP client;
				// the fight test further down fetches it through the arena's matchup instead.
				AsyncPVPGetDefenseTeamResponse opponent = OnlineSession.Run(session.Client.APVPClient.GetDefenseTeam(first.opponents[0].userId, null));
				Assert.Equal(byStrength[0].Team.assignedEddies[0].characterDefId, opponent.defenseTeam.assignedEddies[0].characterDefId);
			}
		}

		// Fights as the PvP client reports them: victory points move by the outcome, a win pays the division's coins; a
		// rival's attack on the defense team shows in the history, open to one revenge.
		[Fact]
		public void MatchEndMovesVictoryPointsByTheOutcomeAndPaysAWinTheDivisionsCoins()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				// The per-battle coin payout comes from the first period-reward tunable in the
				// server's data.
				int coins = ((AsyncPVPPeriodRewardData)session.Server.Data.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData)[0]).perBattlePVPCoin;
				BlackcombAPVPClient pvp = session.Client.APVPClient;
				// The client reads the server's own tunables, so both sides pay from the same
				// data.
				pvp.SimDataManager = session.Server.Data;
				// The attack-history cache is cleared so that no attacks from earlier runs count
				// toward GetAttackCountForOpponent.
				pvp.ClearAttackHistoryCache();
				// Caches the server player's item transactions, so coin balances below start from
				// the server's state.
				session.Client.ItemTxClient.CacheItemTxData(session.Server.Player.ItemTxStart());
				long rival = session.Server.Rivals[0].UserId;
				// Starts a match against the first rival (as revenge when an id is given) and ends
				// it with the given outcome, using the match id the start returned;
				// updateAttackCache makes the end also update the client's attack cache.
				AsyncPVPMatchEndResponse Fight(MatchOutcome outcome, long? revenge = null)
				{
					long matchId = OnlineSession.Run(pvp.StartMatch(rival, new BlackcombPartyDTO(), revenge)).matchDto.matchId;
					return OnlineSession.Run(pvp.EndMatch(new APVPMatchEndParameters
					{
						attackerUserID = long.Parse(session.Server.Player.UserId), defenderUserID = rival, matchId = matchId, matchOutcome = outcome,
						commandLogData = new byte[0], killedCharacterDefIds = new List<long>(), usedSkills = new Dictionary<string, string>(), updateAttackCache = true
					}));
				}

				// A win never lowers the player's points or raises the rival's; the coin balance
				// equals one payout, and the streak counts one.
				AsyncPVPMatchEndResponse won = Fight(MatchOutcome.Win);
				Assert.True(won.newVP >= won.oldVP && won.newVPOpponent <= won.oldVPOpponent);
				Assert.Equal(coins, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
				Assert.Equal(1, won.streakCount);
				AsyncPVPMatchEndResponse lost = Fight(MatchOutcome.Lose);
				// The loss starts from the points the win left, and it pays nothing, so the
				// balance still equals one payout.
				Assert.True(lost.newVP <= lost.oldVP && lost.oldVP == won.newVP);
				Assert.Equal(coins, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
				Assert.Equal(1, pvp.GetAttackCountForOpponent(rival));
				// The server records each attack's outcome in the order the fights ended.
				Assert.Equal(new[] { MatchOutcome.Win, MatchOutcome.Lose }, session.Server.Player.Attacks.Select(a => a.Value));

				// The rival attacks the player's defense and the player loses; the returned record
				// is later marked with the revenge result.
				GameServer.Defense defense = session.Server.Attack(rival, MatchOutcome.Lose);
				Assert.True(session.Server.Player.VictoryPoints < lost.newVP);
				Assert.Equal(1, OnlineSession.Run(pvp.GetNewHistoryCount()).newHistoryCount);
				AsyncPVPAttackerDTO attacker = Assert.Single(OnlineSession.Run(pvp.GetDefenseHistory(null)).Opponents);
				// The single history entry names the rival and the lost defense, and offers
				// revenge.
				Assert.Equal((rival, MatchOutcome.Lose, true), (attacker.userId, attacker.defenseMatchOutcome, attacker.revengeAvailability));
				// Passing the report's id as the revenge argument makes this fight the revenge for
				// that defense.
				Fight(MatchOutcome.Win, attacker.matchzReportInstanceID);
				Assert.Equal(MatchOutcome.Win, defense.Revenge);
				// Match 999 was never started, so ending it reports FailureMatchNotFound.
				Assert.Equal(AsyncPVPMatchEndResponse.Result.FailureMatchNotFound, OnlineSession.Run(pvp.EndMatch(new APVPMatchEndParameters
				{
					matchId = 999, commandLogData = new byte[0], killedCharacterDefIds = new List<long>(), usedSkills = new Dictionary<string, string>()
				})).result);
			}
		}
	
		// PvP fights through the arena's manager, begun behind the home's gate (a level 5 player, whose legitimacy the
		// test sets as the gate asks): a rival's team fetched for the matchup, the fight started with the offense team
		// against it, reported won, then another lost; each ends with the results the battle screen shows (a win's coins,
		// a loss with no rewards), and the server's victory points and attacks agree with them.
		[Fact]
		public void ArenaFightsEndWithTheirResultsWonAndLost()
		{
			FrameLoop.Reset();
			APVPMatchManager.ResetStaticVariables();
			TeamDecksManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				// The player is set to the lowest level that PvP accepts, so the level alone meets
				// the gate.
				session.Server.Player.Level = APVPVars.MinimumLevelForPVP;
				// The device keeps the server's player's account, as after its first login.
				UnityEngine.PlayerPrefs.SetString("GameAccountManager.userId", session.Server.Player.UserId);
				UnityEngine.PlayerPrefs.SetString("GameAccountManager.accountSecret", session.Server.Player.AccountSecret);
				session.Manager.Login(null, null);
				Assert.True(OnlineSession.RunFramesUntil(() => session.Manager.AccountsClient.loginResponse != null));
				BlackcombStartResponse start = OnlineSession.Run(session.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
				// The player client needs the started player's data before IsPVPUnlocked can check
				// the level.
				session.Client.PlayerClient.Update(start.player);
				session.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				Singleton<TeamDecksManager>.Instance.UpdateTeamDecks(start.teamDecksResponse);
				// At the right level PvP is still locked until the client's legitimacy is set; the
				// next two lines show the change.
				Assert.False(APVPMatchManager.IsPVPUnlocked());
				session.Client.APVPClient.SetPlayerLegitimacy(APVPPlayerLegitimacy.Legitimate);
				Assert.True(APVPMatchManager.IsPVPUnlocked());
				APVPMatchManager arena = Singleton<APVPMatchManager>.Instance;
				arena.Initialize();
				AsyncPVPOpponentsResponse offer = null;
				arena.GetOpponents(0, false, true).WithSuccessHandler(resp => offer = resp).Execute();
				Assert.True(OnlineSession.RunFramesUntil(() => offer != null));

				// One win's coin payout, read from the first period-reward tunable; the loop
				// expects the balance to equal it after both fights.
				int coins = ((AsyncPVPPeriodRewardData)session.Server.Data.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData)[0]).perBattlePVPCoin;
				foreach (MatchOutcome outcome in new[] { MatchOutcome.Win, MatchOutcome.Lose })
				{
					// The won fight is against the first offered rival and the lost one against
					// the second; the final check on the server's attacks depends on that order.
					AsyncPVPDefenderDTO opponent = offer.opponents[outcome == MatchOutcome.Win ? 0 : 1];
					UserDefinition rival = new UserDefinition();
					rival.Initialize(opponent.userId, opponent.playerLevel, opponent.division, opponent.vp, opponent.userInfo, opponent.rank);
					// The matchup fetches the rival's party asynchronously; frames run until it is
					// set.
					arena.StartMatchup(rival);
					Assert.True(OnlineSession.RunFramesUntil(() => rival.party != null));
					AsyncPVPMatchStartResponse started = null;
					// The offense team is the started player's party; StartMatch sends it and the
					// handler takes the start answer.
					arena.UpdateOffenseTeam(session.Client.PlayerClient.Player.partyDTO);
					arena.StartMatch(arena.OffenseTeam).WithSuccessHandler(resp => started = resp).Execute();
					Assert.True(OnlineSession.RunFramesUntil(() => started != null));

					// A local sim on the server's data (seed 1234) holds the scenario that
					// EndMatch reads the fight off.
					BlackSimManager sim = new BlackSimManager(session.Server.Data, 1234, false, true, null) { SimSynchro = new SimSynchroBase() };
					sim.SetupScenario(new SimScenarioManager(session.Server.Data).GenerateAsyncMultiplayerScenarioData(InventoryTools.BuildSimPlayer(true), rival.party, true, null));
					// Cleared so that the wait below sees this fight's answer and not the one from
					// the previous turn of the loop.
					arena.MatchEndData = null;
					arena.EndMatch(sim, outcome);
					Assert.True(OnlineSession.RunFramesUntil(() => arena.MatchEndData != null));
					// The match end the battle screen shows its results for; a lost fight brings no rewards.
					Assert.Equal(AuthenticatePhotonClientResponse.StopAllConnections("", 8812), arena.MatchEndData.result);
					// Only the won fight brings the PvP client an item-transaction response; a
					// loss leaves it null.
					Assert.Equal(outcome == MatchOutcome.Lose, session.Client.APVPClient.ItemTxResponse == null);
					Assert.Equal(session.Server.Player.VictoryPoints, arena.MatchEndData.newVP);
					Assert.Equal(outcome == MatchOutcome.Win, arena.MatchEndData.newVP > arena.MatchEndData.oldVP);
					Assert.Equal(coins, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
					// The matchup is ended before the next one starts.
					arena.EndMatchup();
				}
				// The server's attacks are keyed by the rivals' ids, in the order they were
				// fought.
				Assert.Equal(new[] { offer.opponents[0].userId, offer.opponents[1].userId }, session.Server.Player.Attacks.Select(a => a.Key));
			}
		}

		// A PvP period's end, claimed as the home screen claims it: the reward of the division reached is held for its
		// popup and lands once claimed, once a period; the answer names the period's end.
		[Fact]
		public void PeriodRewardIsHeldForItsPopupAndLandsOnceClaimed()
		{
			FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				BlackcombAPVPClient pvp = session.Client.APVPClient;
				// Index of the PvP period that holds the current UTC time.
				int period = AsyncPVPUtil.CalculatePeriodFromTime(DateTime.UtcNow);
				// The answer names the end of the current period, seven days per period from the
				// epoch: period 3 ends 28 days after it. Nothing is owed yet, so no popup follows.
				Assert.Equal(AsyncPVPUtil.AsyncPVPEpoch.AddDays(7 * (period + 1)).Ticks, OnlineSession.Run(pvp.ClaimPeriodReward()).periodEndDateInTicks);
				Assert.False(pvp.ShowPeriodRewardPopup);

				// With 200 points and the server's period set one back, the next claim finds a
				// finished period to pay for.
				session.Server.Player.VictoryPoints = 200;
				session.Server.PvpPeriod = period - 1;
				OnlineSession.Run(pvp.ClaimPeriodReward());
				Assert.True(pvp.ShowPeriodRewardPopup);
				// The reward is held for the popup at tier 1, and no coins are granted yet.
				Assert.Equal(1, pvp.RewardTierId);
				Assert.Equal(0, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));

				// Claiming from the popup grants that tier's coins and hides the popup.
				pvp.ClaimAPVPPeriodRewards();
				Assert.False(pvp.ShowPeriodRewardPopup);
				Assert.Equal(Catalog.PeriodRewardCoins[5002], session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.ASYNCPVPCOIN));
				// A second claim in the same period does not bring the popup back.
				OnlineSession.Run(pvp.ClaimPeriodReward());
				Assert.False(pvp.ShowPeriodRewardPopup);
			}
		}

		// The stats screen as the PvP screen's button opens it: a player with fights and no wins reads a ratio of 0%.
		[Fact]
		public void StatsScreenShowsNoWinsAsZeroPercent()
		{
			using (StandInGame game = new StandInGame())
			{
				// The screen reads its data from the loader's data manager, so it is pointed at
				// the server's data.
				GameLoader.DataManager = game.Server.Data;
				game.UsePrefabsOfTheStart();
				PvpStatsDefinition stats = new PvpStatsDefinition();
				// Three attacks and two defenses with no win recorded on either side.
				stats.ConfigurePvpStatsDefModel(PvpStatsDefinition.PvpStatsViewModel.Type.Current, new AsyncPVPPlayerStatValues { attackTotal = 3, defenceTotal = 2 });
				PvpStatsScreen screen = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("PvpStatsScreen")).GetComponent<PvpStatsScreen>();

				screen.Configure(stats);

				// Each ratio label's text starts with its localized prefix, followed by 0%.
				Assert.StartsWith(Localization.WIN_CUP_PROGRESS + "0%", screen.transform.Find("PvpStatsDef_AtkWLRatio").GetComponent<UILabel>().text);
				Assert.StartsWith(Localization.DEFEND_CUP_PROGRESS + "0%", screen.transform.Find("PvpStatsDef_DefWLRatio").GetComponent<UILabel>().text);
			}
		}

		// The PvP screen's rewards tab opened before the player's standing arrives lists the divisions' rewards all the same.
		[Fact]
		public void RewardsTabListsTheDivisionsBeforeThePlayersStandingArrives()
		{
			using (StandInGame game = new StandInGame())
			{
				GameLoader.DataManager = game.Server.Data;
				game.UsePrefabsOfTheStart();
				UnityEngine.GameObject screen = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("PvpScreen"));
				RewardsPanel rewards = screen.GetComponentInChildren<RewardsPanel>(true);

				// Switches the prefab's state to the rewards tab before any player standing has
				// been loaded.
				screen.GetComponent<StateCollection>().SetState(PvpScreen.Tabs.Rewards.ToString(), false);
				// Two frames give the tab's setup time to run; any exception it throws is
				// collected in FrameLoop.Exceptions.
				FrameLoop.RunFrames(2);

				Assert.Empty(FrameLoop.Exceptions);
				Assert.True(rewards.GetComponentInChildren<ScrollableList>(true).IsInitialized);
			}
		}
	}
}
