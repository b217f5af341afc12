/*
 * Keeps the client-side state of asynchronous player-versus-player battles and drives their flow
 * through requests on MatchClient. A battle moves through MatchState. StartMatchup or StartRevenge
 * records the target, fetches its defense team and opens team selection. StartMatch sends the
 * chosen party and loads gameplay. EndMatch reports the command log, hash and outcome and stores
 * the end response, and the End* methods set the state back to None and reload a pvp screen.
 * usedSkills is cleared when a replay, matchup, revenge or match starts, is filled by AddSkill and
 * is sent with the end report, while two RefreshTimer instances ticked from Update show the
 * opponent-list cooldowns that GetOpponents sets from server values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

using blackcomb.common.services;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.challenges;
using blackcomb.common.services.loot;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using Lornetro.Events;
using blackcomb.client.services.asyncpvp;
using blackcomb.client.services;
using Lornetro;
using TalviNia;
using TalviNia.Analytics;
using online.client.bootstrap;
using online.common;
using online.common.services.matches;
using Utility;

using Stat = online.common.services.Stat;

public partial class APVPMatchManager : Singleton<APVPMatchManager>
{
    /// <summary>
    /// Counts toward a target time, or away from one already past, and writes the span into every
    /// registered label each tick. It picks one of three format strings by the size of the span and
    /// raises OnTimeUp once when a countdown passes zero.
    /// </summary>
    public class RefreshTimer
    {
        /// <summary>
        /// Labels whose text UpdateLabels overwrites. List.Add does not check for duplicates, so a
        /// label added twice is written twice and needs two removals.
        /// </summary>
        List<UILabel> labels;

        /// <summary>
        /// Latched by UpdateLabels when a countdown passes its target. While it is true,
        /// UpdateLabels returns at once and the labels keep their last text, until a new TargetTime
        /// clears it.
        /// </summary>
        private bool _isTimeUp = false;
        /// <summary>
        /// When false, UpdateLabels shows the time elapsed since the target instead of the time
        /// remaining.
        /// </summary>
        public bool _isCountDown;         /* true if the count down is still active */
        private DateTime? _targetTime = null;

        /// <summary>
        /// Each string is given to string.Format with days, hours, minutes and seconds as arguments
        /// {0} to {3}, so each format chooses which of these parts it shows.
        /// </summary>
        public string longFormatString = GARLETORDebug.Concatenate("day", "_refresh");
        public string shortFormatString = GARLETORDebug.Concatenate("hour", "_refresh");
        public string shortestFormatString = GARLETORDebug.Concatenate("minute", "_refresh");

        public DateTime LocalUtcNow
        {
            get
            {
                // Projected server time is used so that countdowns line up with deadlines the
                // server sends in seconds. Device UTC is used only when no projection is
                // available.
                DateTime? time = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime;
                return time.HasValue ? (DateTime)time : DateTime.UtcNow;
            }
        }

        public DateTime? TargetTime
        {
            get
            {
                return _targetTime;
            }
            set
            {
                // The nullable value is boxed for CompareTo, and a null target compares as earlier
                // than any time, so it gives elapsed mode. Example: a target 30 s ahead gives a
                // negative result and countdown mode. A target equal to now also counts as a
                // countdown.
                _isCountDown = LocalUtcNow.CompareTo(value) <= 0;
                _targetTime = value;
                // Clearing the latch re-arms OnTimeUp for the new target.
                _isTimeUp = false;
            }
        }

        // Event raised when Timer reaches the specified time.
        public event Action OnTimeUp = null;

        public RefreshTimer()
        {
            labels = new List<UILabel>();
        }

        public void AddLabelListener(UILabel label)
        {
            labels.Add(label);
        }

        public void RemoveLabelListener(UILabel label)
        {
            labels.Remove(label);
        }

        public void ResetTimer(int resetTime)
        {
            // resetTime is in seconds from the current server-projected time. For example, 300
            // sets a target five minutes ahead, which always starts countdown mode.
            TargetTime = LocalUtcNow.AddSeconds(resetTime);
        }

        public void UpdateLabels()
        {
            // An unset target or a finished countdown leaves the labels untouched.
            if (_isTimeUp || !TargetTime.HasValue)
            {
                return;
            }

            TimeSpan t;

            if (_isCountDown)
            {
                t = TargetTime.Value - LocalUtcNow;
                // Exactly zero seconds left does not count as finished, so the event fires on the
                // first tick after the target. The latch set below keeps OnTimeUp from firing
                // again on later ticks.
                if (t.TotalSeconds < 0)
                {
                    _isTimeUp = true;
                    _isCountDown = false;
                    if (OnTimeUp != null)
                    {
                        OnTimeUp();
                    }
                }
            }
            else
            {
                // Elapsed mode: the span grows from zero as time passes the target.
                t = LocalUtcNow - TargetTime.Value;
            }

            string formatting = String.Empty;

            // Components are tested, not totals. Example: 1 d 2 h uses the long format, 3 h 5 m
            // uses the short format, and 45 m 10 s uses the shortest.
            if (t.Days > 0)
            {
                formatting = longFormatString;
            }
            else if (t.Hours >= 1)
            {
                formatting = shortFormatString;
            }
            else
            {
                formatting = shortestFormatString;
            }

            foreach (UILabel label in labels)
            {
                // All four components are passed on every tick, whichever format was chosen.
                label.text = string.Format(formatting, t.Days, t.Hours, t.Minutes, t.Seconds);
            }
        }
    }

    /* this indicates if the user is currently doing a matchup or a revenge */
    public bool IsMatchUpOrRevenge { get { return MatchState == APVPMatchState.NormalMatch || MatchState == APVPMatchState.Revenge; } }
    /* if we are in a revenge, this is the matchz report id, null otherwise */
    public long? MatchzReportRevengeId { get; private set; }
    /// <summary>
    /// True in every state except None, which includes Replay and DefenseTest as well as the two
    /// attack states.
    /// </summary>
    public bool IsAPVPEnabled { get { return !(MatchState == APVPMatchState.None); } }
    /// <summary>
    /// Set when StartMatch succeeds, from device UTC rather than the timers' projected server time.
    /// </summary>
    public int periodatStartMach { get; private set; }
    /// <summary>
    /// Command log returned by GetReplayData. It is stored before the state becomes Replay and the
    /// gameplay scene is loaded.
    /// </summary>
    public string replayCommandlog { get; private set; }

    public bool IsDefenseTeamOnServer { get; private set; }

    public BlackcombPartyDTO OffenseTeam { get; private set; }

    public BlackcombPartyDTO DefenseTeam { get; private set; }

    /// <summary>
    /// Party under test, set by StartDefenseTest and cleared only by ResetTestTeam.
    /// </summary>
    public BlackcombPartyDTO DefenseTest { get; private set; }

    public UserDefinition TargetOpponent { get; private set; }           /* User Definition data of the target player to be attacked during a matchup */

    public UserDefinition CurrentUserDef { get; private set; }

    public bool IsCurrentUserBattleRewardSet { get; private set; }

    /// <summary>
    /// Key is the skill def id, a fixed separator and the item def id, and the value is a decimal
    /// count kept as a string. Example: AddSkill(12, 7) called twice leaves a count of "2" under
    /// that key. The whole dictionary is sent with EndMatch.
    /// </summary>
    private readonly Dictionary<string, string> usedSkills = new Dictionary<string, string>();

    /* Pvp coin reward amount per battle, -1 while not determined. */
    public int CurrentUserBattleReward { get; private set; }

    public int CurrentUserStreak { get; set; } = 0;      /* Keeps track of the player's win or loss streak. */

    public RefreshTimer _RefreshTimer { get; private set; }       /* RefreshTimer for the notification "Opponent List Refreshes In" on the pvp matchup screen. */
    public RefreshTimer _AutoRefreshTimer { get; private set; }   /* RefreshTimer for the notification "New opponents are available" on the pvp matchup screen. */

    /// <summary>
    /// Stored by a successful StartMatch. EndMatch reads its matchDto for the match id, so EndMatch
    /// relies on StartMatch having succeeded first.
    /// </summary>
    private AsyncPVPMatchStartResponse MatchStartData { get; set; }

    public AsyncPVPMatchEndResponse MatchEndData { get; set; }

    public PvpStatsDefinition APVPStatsDef { get; private set; }

    public DateTime WeeklyRewardsEndDate { get; private set; }

    public bool IsWaitingForPeriodRewardResponse { get; private set; }

    /// <summary>
    /// Resolved on every access from the online manager rather than cached.
    /// </summary>
    private BlackcombAPVPClient MatchClient { get { return BlackcombOnlineManager.Instance.Client.APVPClient; } }

    /// <summary>
    /// Maps DEC codes to the strings shown in error popups by HandleError and HandleReplayError.
    /// </summary>
    static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors(typeof(DisplayedErrorCodes.DEC));

    public new static void ResetStaticVariables()
    {
        // Delegates to the Singleton base so the instance's static state can be reset.
        Singleton<APVPMatchManager>.SingletonResetStaticVariables();
    }

    /// <summary>
    /// Must run before the request methods are used: GetOpponents uses the timers, and
    /// GetCurrentUserData uses APVPStatsDef, without null checks. The game object is also added to
    /// DordaLia.NFDontDestroyOnLoadObjects.
    /// </summary>
    public void Initialize()
    {
        DordaLia.NFDontDestroyOnLoadObjects.AddObject(gameObject);
        APVPStatsDef = new PvpStatsDefinition();
        _RefreshTimer = new RefreshTimer();
        _AutoRefreshTimer = new RefreshTimer();
        IsWaitingForPeriodRewardResponse = false;
        IsCurrentUserBattleRewardSet = false;
    }

    /// <summary>
    /// Runs every frame and ticks both timers. The null checks cover frames before Initialize has
    /// created them.
    /// </summary>
    private void Update()
    {
        if (_RefreshTimer != null) _RefreshTimer.UpdateLabels();
        if (_AutoRefreshTimer != null) _AutoRefreshTimer.UpdateLabels();
    }

    /// <summary>
    /// Increments the string count by parsing it and formatting it again. A new key starts at "1".
    /// </summary>
    public void AddSkill(int skillDefId, int itemDefId)
    {
        var key = skillDefId + "bd42177b" + itemDefId;
        string result;
        if (usedSkills.TryGetValue(key, out result))
        {
            usedSkills[key] = (int.Parse(result) + 1).ToString();
        }
        else
        {
            usedSkills[key] = "1";
        }
    }

    /// <summary>
    /// All three conditions must hold. The tutorial must be unregistered, disabled or have its
    /// mandatory parts completed; the player level must be at least MinimumLevelForPVP; and the
    /// legitimacy value must equal one fixed string. A player below the minimum level gets false
    /// whatever the tutorial state is.
    /// </summary>
    public static bool IsPVPUnlocked()
    {
        BlackcombTutorialManager tutorial = null;
        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            tutorial = ServiceLocator.Get<BlackcombTutorialManager>();
        }
        return (
            (tutorial == null || !tutorial.IsEnabled || tutorial.AreMandatoryTutorialsCompleted())
            && BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level >= APVPVars.MinimumLevelForPVP
            && BlackcombOnlineManager.Instance.Client.APVPClient.PlayerLegitimacy == GARLETORDebug.Concatenate("common", "_legitimate"));
    }

    /// <summary>
    /// Returns false when the manager is missing or not initialized, or when the variable is
    /// absent. bool.TryParse leaves the result false on unparsable text, so "True" gives true but
    /// "yes" gives false.
    /// </summary>
    public static bool IsPVPLeanplumEnabled()
    {
        if (!LeanplumManager.Exists || !LeanplumManager.Instance.initialized)
        {
            return false;
        }

        ILeanplumVariable variable;
        if (LeanplumManager.variables.TryGetValue(GARLETORDebug.Concatenate("is_", "aPVP", "PEnable", "d"), out variable))
        {
            bool forceEnabled = false;
            bool.TryParse(variable.valueString, out forceEnabled);
            return forceEnabled;
        }

        return false;
    }

    /// <summary>
    /// True when either of two variables exists with any non-empty value. The value's content is
    /// not inspected.
    /// </summary>
    public static bool IsPVPEventEnabled()
    {
        if (!LeanplumManager.Exists || !LeanplumManager.Instance.initialized)
        {
            return false;
        }

        ILeanplumVariable variable;
        if (LeanplumManager.variables.TryGetValue(GARLETORDebug.Concatenate("apvpea", "rly"), out variable) && variable.valueString.Length > 0)
        {
            return true;
        }
        else if (LeanplumManager.variables.TryGetValue(GARLETORDebug.Concatenate("apvpevq", "ni"), out variable) && variable.valueString.Length > 0)
        {
            return true;
        }

        return false;
    }

    #region Service Requests

    /// <summary>
    /// Execute is not called here, so the caller runs the returned request. The waiting flag is
    /// raised before the call and lowered in both handlers, so it stays true only while a response
    /// is outstanding.
    /// </summary>
    public IServiceRequest<AsyncPVPPeriodRewardResponse> ClaimPeriodReward()
    {
        IsWaitingForPeriodRewardResponse = true;

        return MatchClient.ClaimPeriodReward()
            .WithSuccessHandler((AsyncPVPPeriodRewardResponse resp) =>
            {
                // The server sends the period end as ticks, which become a DateTime with
                // unspecified Kind.
                WeeklyRewardsEndDate = new DateTime(resp.periodEndDateInTicks);

                IsWaitingForPeriodRewardResponse = false;

                BlackcombOnlineManager.Instance.Client.ChallengesClient.UpdateChallengeData(resp.challengeResponse);
            })
            .WithFailureHandler((IRequestInfo requestInfo, int reason, string description) =>
            {
                IsWaitingForPeriodRewardResponse = false;

                // Shows no popup, and returns false where the other failure handlers in this class
                // return true.
                return false;
            });
    }

    /// <summary>
    /// Runs the request at once. It updates the notification badge with the count of new defense
    /// history entries, and one specific result code also changes the player's legitimacy value.
    /// </summary>
    public void GetDefenseHistoryDeltaCount()
    {
        MatchClient.GetNewHistoryCount()
            .WithSuccessHandler((AsyncPVPNewHistoryCountResponse resp) =>
            {
                Singleton<NotificationService>.Instance.UpdatePvpDefenseHistoryDelta(resp.newHistoryCount);

                if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("po", "_ver_ill", "ply"), 26))
                {
                    BlackcombOnlineManager.Instance.Client.APVPClient.SetPlayerLegitimacy(GARLETORDebug.Concatenate("notc", "liable"));
                }
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                // With restart false and showError true, this shows an error popup with a single
                // button and no restart.
                HandleError(DisplayedErrorCodes.DEC.APMA7, reason, false, true);
                return true;
            })
            .Execute();
    }

    /// <summary>
    /// Executed by the caller. A successful fetch marks the defense history delta as seen in the
    /// notification service.
    /// </summary>
    public IServiceRequest<AsyncPVPDefHistoryResponse> GetDefenseHistory()
    {
        return MatchClient.GetDefenseHistory(GameAccountManager.Instance.ThisClientVersion)
            .WithSuccessHandler((AsyncPVPDefHistoryResponse resp) =>
            {
                Singleton<NotificationService>.Instance.UpdatePvpDefenseHistoryDeltaSeen(true);
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA8, reason, false, true);
                return true;
            });
    }

    /// <summary>
    /// Has no success handler, so the caller reads the ranking from the response it executes.
    /// </summary>
    public IServiceRequest<AsyncPVPRankingResponse> GetRanking()
    {
        return MatchClient.GetRanking()
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA9, reason, false, true);
                return true;
            });
    }

    /**
    * @param refresh : true if requested by pressing the refresh button
    * @param bypassCache : true if refresh actually fetches new opponent data from the server for fair matching
    */
    public IServiceRequest<AsyncPVPOpponentsResponse> GetOpponents(int totalDefeats, bool refresh = false, bool bypassCache = false)
    {
        // Only the first result branch updates the timers and posts OnPVPGetOpponents. A second
        // result restarts the auto-refresh timer with the full period, and a third is ignored.
        return MatchClient.GetOpponents(totalDefeats, refresh, bypassCache)
            .WithSuccessHandler((AsyncPVPOpponentsResponse resp) =>
            {
                if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("op", "n_he", "ad"), 22))
                {
                    // Clears the attack history cache when the server's remaining auto-refresh
                    // time is within 5 s of the full period. Example: a period of 3600 with 3598
                    // remaining differs by 2, so the cache is cleared.
                    if (Mathf.Abs(APVPVars.OpponentListAutoRefreshTime - (float)resp.remainingTimeForAutoRefresh) < 5)
                    {
                        BlackcombOnlineManager.Instance.Client.APVPClient.ClearAttackHistoryCache();
                    }

                    // A manual refresh restarts the cooldown locally with the full
                    // OpponentListRefreshTime. Otherwise the server's remaining seconds are used,
                    // and a negative value leaves the timer as it was.
                    if (refresh)
                    {
                        _RefreshTimer.ResetTimer(APVPVars.OpponentListRefreshTime);
                    }
                    else if (resp.remainingSeconds >= 0)
                    {
                        _RefreshTimer.TargetTime = _RefreshTimer.LocalUtcNow.AddSeconds(resp.remainingSeconds);
                    }

                    if (resp.remainingTimeForAutoRefresh >= 0)
                    {
                        _AutoRefreshTimer.TargetTime = _AutoRefreshTimer.LocalUtcNow.AddSeconds(resp.remainingTimeForAutoRefresh);
                    }

                    Singleton<EventBus>.Instance.Send<OnPVPGetOpponents>(new OnPVPGetOpponents(resp, refresh));
                }
                else if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("er_", "pvp", "refres", "h", "_", "not_ava", "il"), 17))
                {
                    // This result only restarts the auto-refresh countdown with the full
                    // configured period.
                    _AutoRefreshTimer.TargetTime = _AutoRefreshTimer.LocalUtcNow.AddSeconds(APVPVars.OpponentListAutoRefreshTime);
                }
                else if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("oor", "poo"), 21))
                {
                    // do nothing
                }
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA10, reason, false, true);
                return true;
            });
    }

    /// <summary>
    /// On both handled results, a new CurrentUserDef is built and handed to setUserData. In the
    /// first branch, a null userInfo skips Initialize and stats, so the callback gets an
    /// uninitialized definition. The reward, the weekly end date and the event are set only in the
    /// first branch.
    /// </summary>
    public IServiceRequest<AsyncPVPGetPlayerDataResponse> GetCurrentUserData(Action<UserDefinition> setUserData)
    {
        return MatchClient.GetPlayerData()
            .WithSuccessHandler((AsyncPVPGetPlayerDataResponse resp) =>
            {
                if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("o", "K"), 23))
                {
                    CurrentUserDef = new UserDefinition();
                    if (resp.player.userInfo != null)
                    {
                        CurrentUserDef.Initialize(GetCurrentUserId(), resp.player.playerLevel, resp.player.division, resp.player.vp, resp.player.userInfo, resp.player.rank);
                        APVPStatsDef.ConfigurePvpStatsDefModel(PvpStatsDefinition.PvpStatsViewModel.Type.Current, resp.player.playerDTOToStatsValues());
                    }
                    setUserData(CurrentUserDef);

                    // Reads CurrentUserDef.cup and rank, so it must follow the assignment above.
                    SetCurrentUserBattleReward();
                    // The weekly end date is updated only when a reward response is present and
                    // carries the expected result.
                    if (resp.rewardResp != null && resp.rewardResp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("p", "vp", "mat", "chs", "tar", "ing"), 22))
                    {
                        WeeklyRewardsEndDate = new DateTime(resp.rewardResp.periodEndDateInTicks);
                    }

                    Singleton<EventBus>.Instance.Send<OnPVPGetPlayerData>(new OnPVPGetPlayerData(resp));
                }
                else if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("s_new_", "user", "_cup", "leaderboard", "_rece", "ntl"), 17))
                {
                    CurrentUserDef = new UserDefinition();
                    // This result sets only the user definition, with no stats, battle reward or
                    // event.
                    CurrentUserDef.Initialize(GetCurrentUserId(), resp.player.playerLevel, resp.player.division, resp.player.vp, resp.player.userInfo, resp.player.rank);
                    setUserData(CurrentUserDef);
                }
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA1, reason, false, true);
                return true;
            });
    }

    /// <summary>
    /// A null response is ignored. Otherwise only the stats are applied.
    /// </summary>
    public void UpdateAPVPPlayerStates(AsyncPVPPeriodRewardResponse resp)
    {
        if (resp != null)
        {
            UpdateStats(resp.playerStats);
        }
    }

    /// <summary>
    /// Only the parts that are present overwrite the last-week and best-week models. The
    /// current-stats model set by GetCurrentUserData is left alone.
    /// </summary>
    public void UpdateStats(AsyncPVPStats playerStats)
    {
        if (playerStats != null)
        {
            if (playerStats.lastWeekStats != null)
            {
                APVPStatsDef.ConfigurePvpStatsDefModel(PvpStatsDefinition.PvpStatsViewModel.Type.LastWeek, playerStats.lastWeekStats);
            }

            if (playerStats.bestStats != null)
            {
                APVPStatsDef.ConfigurePvpStatsDefModel(PvpStatsDefinition.PvpStatsViewModel.Type.BestWeek, playerStats.bestStats);
            }
        }
    }

    #endregion

    public void ResetTargetOpponentData()
    {
        TargetOpponent = null;
    }

    /// <summary>
    /// Resets only the state, while TargetOpponent and MatchzReportRevengeId keep their values.
    /// </summary>
    public void ClearState()
    {
        MatchState = APVPMatchState.None;
    }

    /// <summary>
    /// A second call while already in Revenge does nothing. A call from any other state, including
    /// NormalMatch, switches to Revenge. Target and state are set before the request so that its
    /// handler and the team selection model see them.
    /// </summary>
    public void StartRevenge(UserDefinition targetOpponent, long matchzReportID)
    {
        // Check if the match is already in progress
        if (MatchState == APVPMatchState.Revenge)
        {
            return;
        }

        TargetOpponent = targetOpponent;

        MatchState = APVPMatchState.Revenge;

        StartMatchupOrRevenge(matchzReportID);
    }

    /// <summary>
    /// The state becomes Replay only when the expected result arrives, so a failed load leaves
    /// MatchState unchanged.
    /// </summary>
    public void StartReplay(long matchzReportID)
    {
        // Replays start from an empty skill tally.
        usedSkills.Clear();
        MatchClient.GetReplayData(matchzReportID)
            .WithSuccessHandler((AsyncPVPGetReplayInfoResponse getReplayResp) =>
            {
                if (getReplayResp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("ok", "en"), 18))
                {
                    replayCommandlog = getReplayResp.commandLogData;
                    MatchState = APVPMatchState.Replay;
                    Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, GameplayScreen>(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("ok", "en"), 18), GARLETORDebug.Concatenate("SIMULATION", "_LO", "AN", "G"), true);
                }
                else
                {
                    // Any other result is logged and then shown through HandleReplayError.
                    GARLETORDebug.LogError(string.Format(GARLETORDebug.Concatenate("Replay load fai", "led with status=") + getReplayResp.result));
                    HandleReplayError(getReplayResp.result);
                }
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA5, reason, false, true);
                return true;
            })
            .Execute();
    }

    /// <summary>
    /// The Defense tab payload is set first so that it is in place when the pvp scene loads.
    /// </summary>
    public void EndReplay()
    {
        MatchState = APVPMatchState.None;

        Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new PvpScreenModelPayload { tab = PvpScreen.Tabs.Defense });
        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, PvpScreen>(GARLETORDebug.Concatenate("po", "_in", "tr", "oduc"), GARLETORDebug.Concatenate("S", "et", "EN E"));
    }

    /// <summary>
    /// Returns to the pvp screen on the Defense tab, like EndReplay, but with different scene
    /// loader arguments.
    /// </summary>
    public void EndRevenge()
    {
        MatchState = APVPMatchState.None;

        Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new PvpScreenModelPayload { tab = PvpScreen.Tabs.Defense });
        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, PvpScreen>(GARLETORDebug.Concatenate("i", "nitial", "_scr", "eens"), GARLETORDebug.Concatenate("in", "_m", "el", "ee"));
    }

    /// <summary>
    /// Same guard as StartRevenge, but no revenge id is passed, so MatchzReportRevengeId becomes
    /// null on success.
    /// </summary>
    public void StartMatchup(UserDefinition targetOpponent)
    {
        // Check if the match is alreadn in progress
        if (MatchState == APVPMatchState.NormalMatch)
        {
            return;
        }

        TargetOpponent = targetOpponent;

        MatchState = APVPMatchState.NormalMatch;

        StartMatchupOrRevenge();
    }

    /// <summary>
    /// Returns to the pvp screen on the Matchup tab and leaves the state at None.
    /// </summary>
    public void EndMatchup()
    {
        MatchState = APVPMatchState.None;

        Singleton<ScreenTransitioner>.Instance.SetScreenModelPayload(new PvpScreenModelPayload { tab = PvpScreen.Tabs.Matchup });
        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, PvpScreen>("pvp_matchup", "pvp_matchup_loading");
    }

    /* matchzReportRevengeID is NOT set for a matchup, only for a revenge. a revenge is when you attack a player that has already attacked you once before */
    private void StartMatchupOrRevenge(long? matchzReportRevengeId = null)
    {
        // The skill tally is reset before a new attack is prepared.
        usedSkills.Clear();
        // TargetOpponent.userId is read here, so a target must be set before the call. The handler
        // checks the target again because ResetTargetOpponentData can clear it while the request
        // is pending, and in that case it drops the state and the target.
        MatchClient.GetDefenseTeam(TargetOpponent.userId, matchzReportRevengeId)
            .WithSuccessHandler((AsyncPVPGetDefenseTeamResponse getDefResponse) =>
            {
                if (TargetOpponent == null)
                {
                    ClearState();
                    ResetTargetOpponentData();
                }
                else if (getDefResponse.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("okie_come", "back"), 13))
                {
                    TargetOpponent.party = getDefResponse.defenseTeam;
                    // Set only on success. Because a matchup passes null, StartMatch sends no
                    // revenge id for normal matches.
                    MatchzReportRevengeId = matchzReportRevengeId;
                    // The view model is built from the fetched defense party and attached to the
                    // target before team selection opens, with the current state passed to the
                    // selection model.
                    PvpTeamViewModel viewModel = new PvpTeamViewModel();
                    viewModel.Initialize(TargetOpponent.party);
                    TargetOpponent.pvpTeamViewModel = viewModel;
                    Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<TeamSelectionScreen>(new TeamSelectionScreenModelPayload
                    {
                        screenSimDefinition = null,
                        model = new APVPTeamSelectionModel(MatchState)
                    }, false);
                }
                else if (getDefResponse.result == GARLETORDebug.Concatenate("illeg", "alre", "co", "rd", "_re", "done"))
                {
                    // Changes the player's legitimacy value and shows a popup whose action returns
                    // to the home screen.
                    MatchClient.SetPlayerLegitimacy(GARLETORDebug.Concatenate("ille_recor", "d"));

                    ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("illegal_record_title", GARLETORDebug.Concatenate("ille", "gal_rec", "ord"), delegate
                    {
                        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
                    });
                }
                else
                {
                    GARLETORDebug.LogError(string.Format(GARLETORDebug.Concatenate("eror ", "value =", " ") + getDefResponse.result));
                    // Three result codes map to their own display codes, with fixed values 0, 2
                    // and 3 passed on as the server error code. Any other result is only logged.
                    if (getDefResponse.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("u", "ni_", "dt", "eam"), 16))
                    {
                        HandleError(DisplayedErrorCodes.DEC.APMA11, 0, false, true);
                    }
                    else if (getDefResponse.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("s", "lot", "_notu", "nl"), 20))
                    {
                        HandleError(DisplayedErrorCodes.DEC.APMA12, 2, false, true);
                    }
                    else if (getDefResponse.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("msg", "_sen", "tcor", "rupt"), 29))
                    {
                        HandleError(DisplayedErrorCodes.DEC.APMA13, 3, false, true);
                    }
                }
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA6, reason, false, true);
                return true;
            })
            .Execute();
    }

    /// <summary>
    /// Sends the offense default tab and the offense decks with the target's id and the revenge id.
    /// TargetOpponent must be set. The caller executes the request. On success the response and
    /// period are stored and gameplay loads; one result code is silently ignored, and any other
    /// shows APMA0.
    /// </summary>
    public IServiceRequest<AsyncPVPMatchStartResponse> StartMatch(BlackcombPartyDTO party)
    {
        usedSkills.Clear();
        int selectedDefenseTeamDeck = Singleton<TeamDecksManager>.Instance.GetDefaultTeamDeckTab(TeamDeckBehaviorTypes.Offense);
        BlackcombTeamDeckDto[] teamdecksList = Singleton<TeamDecksManager>.Instance.GetTeamDecks(TeamDeckBehaviorTypes.Offense);
        return MatchClient.StartMatch(TargetOpponent.userId, party, MatchzReportRevengeId, selectedDefenseTeamDeck, teamdecksList)
            .WithSuccessHandler((AsyncPVPMatchStartResponse resp) =>
            {
                if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("c", "ommunityfac", "ts"), 16))
                {
                    Singleton<EventBus>.Instance.Send<OnPVPMatchStart>(new OnPVPMatchStart(resp));
                    MatchStartData = resp;
                    // Uses device UTC, not the server-projected time the timers use.
                    periodatStartMach = AsyncPVPUtil.CalculatePeriodFromTime(DateTime.UtcNow);
                    Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, GameplayScreen>(GARLETORDebug.Concatenate("po", "pupm", "ain"), GARLETORDebug.Concatenate("re", "leaseec", "hos"), false, false);
                }
                else if (resp.result != online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("plo_", "not_en", "oug", "h"), 16))
                {
                    HandleError(DisplayedErrorCodes.DEC.APMA0, 0, false, true);
                }
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA2, reason, false, true);
                return true;
            });
    }

    /// <summary>
    /// Needs MatchStartData from a successful StartMatch and a set TargetOpponent. The match id
    /// stays 0 when the start response had no matchDto. Each of the two LeanplumManager event
    /// values defaults to an empty string when its variable is absent.
    /// </summary>
    public void EndMatch(BlackSimManager simManager, MatchOutcome outcomeToReport)
    {
        byte[] commandLog = simManager.GetCommandLogData();
        long matchId = 0;
        if (MatchStartData.matchDto != null)
        {
            matchId = MatchStartData.matchDto.matchId;
        }
        SimBattleReport battleReport = simManager.battleReport;
        var playedEvent = string.Empty;
        ILeanplumVariable variable;
        if (LeanplumManager.variables.TryGetValue(GARLETORDebug.Concatenate("playedeven", "t"), out variable))
        {
            playedEvent = variable.valueString;
        }
        var wonEvent = string.Empty;
        if (LeanplumManager.variables.TryGetValue(GARLETORDebug.Concatenate("won", "even", "t"), out variable))
        {
            wonEvent = variable.valueString;
        }
        // updateAttackCache is true only for NormalMatch, so ending a revenge does not ask for the
        // attack cache update. stats is always sent as an empty array.
        APVPMatchEndParameters parameters = new APVPMatchEndParameters
        {
            attackerUserID = GetCurrentUserId(),
            defenderUserID = TargetOpponent.userId,
            matchId = matchId,
            commandLogData = commandLog,
            matchOutcome = outcomeToReport,
            hash = simManager.ActiveState.Hash,
            frameCount = simManager.ActiveState.CurrentFrame,
            killedCharacterDefIds = battleReport.killedEnemyIdToReportMap.Select(x => x.Value).ToList().Select(y => y.characterDefId).ToList(),
            stats = new Stat[0],
            clientVersion = GameAccountManager.Instance.ThisClientVersion,
            usedSkills = usedSkills,
            updateAttackCache = Singleton<APVPMatchManager>.Instance.MatchState == APVPMatchState.NormalMatch,
            PlayedEvent = playedEvent,
            WonEvent = wonEvent
        };
        MatchClient.EndMatch(parameters)
            .WithSuccessHandler((AsyncPVPMatchEndResponse resp) =>
            {
                Singleton<EventBus>.Instance.Send<OnPVPMatchEnd>(new OnPVPMatchEnd(resp));
                // On success the shared match client is marked Success and given the loot output,
                // the week and best stats are refreshed, and the response is kept in MatchEndData.
                BlackcombOnlineManager.Instance.Client.MatchClient.ServerResponse = ServerResponseState.Success;
                BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput = resp.lootOutput;
                UpdateStats(resp.playerStats);
                MatchEndData = resp;
            })
            .WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                // On failure the state goes back to Pending, and the popup's callback runs
                // EndMatch again with the same sim manager and outcome, which rebuilds all
                // parameters from the sim's current data.
                BlackcombOnlineManager.Instance.Client.APVPClient.ServerResponseState = ServerResponseState.Pending;
                LogErrorOnFailure(reason, description);
                HandleError(DisplayedErrorCodes.DEC.APMA3, reason, false, true, () => EndMatch(simManager, outcomeToReport));
                return true;
            })
            .Execute(10f);
    }

    #region defense team

    // falls back to a party with only the first slot set
    private BlackcombPartyDTO GetDefaultTeam()
    {
        var party = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.partyDTO;
        if (party.eddie1SlotSequence == null)
        {
            party = new BlackcombPartyDTO { eddie1SlotSequence = 0 };
        }
        return party;
    }

    public void UpdateOffenseTeam(BlackcombPartyDTO party)
    {
        OffenseTeam = party;
    }

    public static void ClearPlayerPrefs()
    {
        // Nothing needs to be cleared currently in PlayerPrefs
    }

    // OnSuccess : invoked after the request to update team comes back
    public void UpdateDefenseTeam(BlackcombPartyDTO party, Action OnSuccess = null, Action OnFailure = null)
    {
        // Uses the Defense tab and decks, while StartMatch uses the Offense ones.
        int selectedDefenseTeamDeck = Singleton<TeamDecksManager>.Instance.GetDefaultTeamDeckTab(TeamDeckBehaviorTypes.Defense);

        BlackcombTeamDeckDto[] teamdecksList = Singleton<TeamDecksManager>.Instance.GetTeamDecks(TeamDeckBehaviorTypes.Defense);

        // DefenseTeam is replaced only on the first result. On the second result, OnSuccess still
        // runs before the legitimacy change and popup, and the decks are updated without storing
        // the party. Any other result calls neither callback. A request failure calls OnFailure
        // and shows no popup.
        MatchClient.UpdateTeam(party, selectedDefenseTeamDeck, teamdecksList)
            .WithSuccessHandler((AsyncPVPTeamUpdateResponse resp) =>
            {
                if (resp.result == online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections(GARLETORDebug.Concatenate("up", "df", "l", "t"), 17))
                {
                    DefenseTeam = party;
                    Singleton<TeamDecksManager>.Instance.UpdateTeamDecks(resp.teamDeckResp);
                    if (OnSuccess != null) OnSuccess();
                }
                else if (resp.result == GARLETORDebug.Concatenate("illeg", "al_", "reg", "istark", "alrea", "dy", "alr", "eadydef", "ers", "ubn", "milla"))
                {
                    if (OnSuccess != null) OnSuccess();
                    MatchClient.SetPlayerLegitimacy(GARLETORDebug.Concatenate("i", "ll", "eg", "al_", "record", "er"));
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("illegal_registration_title", GARLETORDebug.Concatenate("i", "lleg", "al", "_regis", "tr", "ati", "on_cf"), delegate
                    {
                        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
                    });
                    Singleton<TeamDecksManager>.Instance.UpdateTeamDecks(resp.teamDeckResp);
                }
            }).WithFailureHandler((IRequestInfo failedRequest, int reason, string description) =>
            {
                LogErrorOnFailure(reason, description);
                if (OnFailure != null) OnFailure();
                return true;
            }).Execute();
    }

    /// <summary>
    /// Edits the passed party in place so that only the first slot remains, with sequence 0, and
    /// every other slot is null. A null team is ignored.
    /// </summary>
    private void OnlyOneEddieInTeam(BlackcombPartyDTO team)
    {
        if (team != null)
        {
            team.eddie1SlotSequence = 0;
            team.eddie2SlotSequence = null;
            team.eddie3SlotSequence = null;
            team.ally1SlotSequence = null;
            team.ally2SlotSequence = null;
            team.ally3SlotSequence = null;
        }
    }

    /// <summary>
    /// The team is trimmed only while the APVP tutorial is incomplete, and only if a defense team
    /// exists.
    /// </summary>
    private void CheckAndCorrectDefenseTeam()
    {
        bool isAPVPTutorialDone = BlackcombServiceLocator.Get<BlackcombTutorialManager>().IsTutorialCompleted(APVPVars.APVPTutorialNumber);
        if (!isAPVPTutorialDone && DefenseTeam != null)
        {
            OnlyOneEddieInTeam(DefenseTeam);
        }
    }

    #endregion

    public void ResetTestTeam()
    {
        DefenseTest = null;
    }

    /// <summary>
    /// Marks the pvp button as seen. Teams are filled from the team decks only when still null, so
    /// earlier updates are kept, and the loaded defense team is trimmed during the tutorial before
    /// the pvp screen opens on the given tab.
    /// </summary>
    public void LaunchAPVP(PvpScreen.Tabs selectedTab = PvpScreen.Tabs.Matchup)
    {
        Singleton<NotificationService>.Instance._inGameNotifClient.PvpBtnSeen = true;

        if (DefenseTeam == null)
        {
            DefenseTeam = Singleton<TeamDecksManager>.Instance.GetTeamDeckParty(TeamDeckBehaviorTypes.Defense);
            CheckAndCorrectDefenseTeam();
        }

        if (OffenseTeam == null)
        {
            OffenseTeam = Singleton<TeamDecksManager>.Instance.GetTeamDeckParty(TeamDeckBehaviorTypes.Offense);
        }

        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<PvpScreen>(new PvpScreenModelPayload() { tab = selectedTab }, true);
    }

    #region Utility Functions

    /// <summary>
    /// The description is included in the log only when it is present.
    /// </summary>
    private void LogErrorOnFailure(int reason, string description)
    {
        if (description != null)
        {
            GARLETORDebug.LogError(string.Format("Request failed code={0} - Failed to send request. Description={1}", reason, description));
        }
        else
        {
            GARLETORDebug.LogError(string.Format("Request failed code={0} - Failed to send request.", reason));
        }
    }

    private long GetCurrentUserId()
    {
        // The login response's userId is converted to the long id used in every request here.
        return Convert.ToInt64(GameAccountManager.Instance.AccountsClient.loginResponse.userId);
    }

    // Sets the reward amount that each player receives for a match win/loss.
    public void SetCurrentUserBattleReward()
    {
        // Starts at -1 as the "not set" marker. Tiers are walked in the order the data manager's
        // values enumerate, up to the second to last tier. Each tier whose cup requirement is met,
        // and whose rank requirement is met or unset (zero or less), sets the reward. The loop
        // stops at a met tier whose next tier needs more cups than the user has. Example: tiers at
        // 0, 100 and 200 cups paying 5, 10 and 15, with 150 cups: tier 0 sets 5, tier 1 sets 10
        // and stops because 200 > 150, so the result is 10.
        CurrentUserBattleReward = -1;
        List<SimTunableObject> rewardData = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData).Values);
        int index;
        for (index = 0; index < rewardData.Count - 1; index++)
        {
            AsyncPVPPeriodRewardData prd = rewardData[index] as AsyncPVPPeriodRewardData; // the rewards we current user meets criteria for
            AsyncPVPPeriodRewardData nextPrd = rewardData[index + 1] as AsyncPVPPeriodRewardData; // next tier of rewards.
            // this user is only eligible for rewards if they have acheived certain goals (i.e. cup amount, crest ranking). Those acheived serve as a means of unlocking the next reward
            if (CurrentUserDef.cup >= prd.victoryPointReq) // ACHEIVED CUP
            {
                // A lower rank number is better: a rank requirement of 50 accepts rank 30 but not
                // rank 80.
                if (prd.rankReq <= 0 || CurrentUserDef.rank <= prd.rankReq) // ACHEIVED CREST
                {
                    CurrentUserBattleReward = prd.perBattlePVPCoin; // Set WIN / LOSS Reward amount
                    if (CurrentUserDef.cup < nextPrd.victoryPointReq) // if next tier is not reachable; break to use current index
                    {
                        break;
                    }
                }
            }
        }
        // if no reward was set in the loop, use the tier at the index where the loop stopped
        if (CurrentUserBattleReward == -1)
        {
            // If no tier qualified, the loop ran to the end, so index is the last position and the
            // last tier's amount is used.
            CurrentUserBattleReward = ((AsyncPVPPeriodRewardData)rewardData[index]).perBattlePVPCoin;
        }
        IsCurrentUserBattleRewardSet = true;
    }

    /// <summary>
    /// No request is sent. The state is set first because the team selection model is created from
    /// MatchState.
    /// </summary>
    public void StartDefenseTest(BlackcombPartyDTO testParty)
    {
        MatchState = APVPMatchState.DefenseTest;

        DefenseTest = testParty;

        Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<TeamSelectionScreen>(new TeamSelectionScreenModelPayload
        {
            screenSimDefinition = null,
            model = new APVPTeamSelectionModel(MatchState)
        }, false);
    }

    /// <summary>
    /// Returns to defense team selection. DefenseTest itself is cleared only by ResetTestTeam.
    /// </summary>
    public void EndDefenseTest()
    {
        MatchState = APVPMatchState.None;
        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, PvpDefenseTeamSelectionScreen>(GARLETORDebug.Concatenate("sectio", "n_re", "select"), GARLETORDebug.Concatenate("orgies_", "arrive"));
    }

    public void HandlePeriodRewardsDisplayed()
    {
        // Forwards the reward tier id held by the APVP client to listeners through the event bus.
        var rewardTierId = BlackcombOnlineManager.Instance.Client.APVPClient.RewardTierId;
        Singleton<EventBus>.Instance.Send<OnPVPPeriodRewardsDisplayed>(new OnPVPPeriodRewardsDisplayed(rewardTierId));
    }

    /// <summary>
    /// The server error handler is always called with the code cast to ApplicationCode. restart
    /// takes priority over showError: it clears state, pops all screens and offers an app reset.
    /// Otherwise a single popup runs the optional callback. Every call in this class passes restart
    /// false and showError true.
    /// </summary>
    private void HandleError(DisplayedErrorCodes.DEC displayErrorCode, int httpError, bool restart, bool showError, Action callBack = null)
    {
        BlackcombOnlineManager.Instance.HandleServerError((ApplicationCode)httpError);
        if (restart)
        {
            ClearState();
            BlackcombScreenManager.PopAllScreensAndOverlays();
            ScreenManager.Instance.PushScreen<GenericPopupOne>()
                .FillWithErrorCode(_dErr.GetString(displayErrorCode), GARLETORDebug.Concatenate("error", "_re", "start"), GARLETORDebug.Concatenate("", "e", "rro", "r", "_re", "sta", "rt"), () => { Utility.GameFlowHelpers.ResetApp(); });
        }
        else if (showError)
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>()
                .FillWithErrorCode(_dErr.GetString(displayErrorCode), GARLETORDebug.Concatenate("", "ok"), GARLETORDebug.Concatenate("gener", "ic", "_po", "pup", "", "o", "n", "e"), callBack);
        }
    }

    private void HandleReplayError(string errorStr)
    {
        // One result string gets a plain message popup, and every other result gets the APMA4
        // error-code popup.
        if (errorStr == GARLETORDebug.Concatenate("No_replay_", "System"))
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(GARLETORDebug.Concatenate("No_repl", "ay_dat", "a"), GARLETORDebug.Concatenate("we_", "do", "_no", "t", "_String"), null);
        }
        else
        {
            ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.APMA4), GARLETORDebug.Concatenate("gener", "ic", "_poo", "do", "ne", "_m", "", "s", "g"), GARLETORDebug.Concatenate("sim_", "repl", "ayfail", "ed"));
        }
    }

    public void ShowNotEnoughPremiumPrompt()
    {
        // Shows a two-button popup with localized texts. The supplied action opens the store
        // screen with the store catalogs and the argument 1.
        ScreenManager.Instance.PushScreen<GenericPopupTwo>().FillTemp(LocManager.Instance.GetLocString(GARLETORDebug.Concatenate("p", "re", "miu", "m_pre_buy_", "not_en", "ougha1")), LocManager.Instance.GetLocString(GARLETORDebug.Concatenate("temp_pvp", "_pu", "rc", "has", "e_p", "rompt", "_b", "od")), LocManager.Instance.GetLocString(GARLETORDebug.Concatenate("claim_tempora", "r", "y", "_pur", "", "ch", "a", "se", "_t", "itle1")), null, LocManager.Instance.GetLocString(GARLETORDebug.Concatenate("temp_pv", "p_p", "urc", "ha", "se", "_prom", "p", "t", "ca", "nc", "el")),
            () =>
            {
                ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs(), 1);
            });
    }

    #endregion
}
