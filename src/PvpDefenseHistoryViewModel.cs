/*
 * Holds one row of PvP defense history: the attacker, the defense and revenge outcomes, the replay
 * flags, the attacker's party and the report id used for replay and revenge. The constructor turns
 * the seconds since the attack into an absolute local time, and the reward is the current user's
 * battle reward taken from APVPMatchManager, not from this match.
 */
using System;
using blackcomb.common.services.players;
using online.common.services.matches;

/// <summary>
/// View model class for attack element in pvp history defense list.
/// </summary>
public partial class PvpDefenseHistoryViewModel
{
    public UserDefinition userDef;
    public DateTime defenseTime;
    public int reward;
    public long matchzReportID;
    public bool isReplayOutdated;
    public bool replaysAllowed;
    public bool revengeAvailability;
    /// <summary>
    /// May be null, in which case PvpDefenseListElement hides every attacker portrait.
    /// </summary>
    public PlayerPartyRecord AttackerParty { get; private set; }

    public PvpDefenseHistoryViewModel(UserDefinition userDef, MatchOutcome defenseMatchOutcome,
                                        MatchOutcome revengeMatchOutcome, int lastAttackedTimeInSeconds, long matchzReportID, bool isReplayOutdated, bool replaysAllowed, bool revengeAvailability, PlayerPartyRecord attackerParty)
    {
        this.userDef = userDef;
        this.defenseMatchOutcome = defenseMatchOutcome;
        this.revengeMatchOutcome = revengeMatchOutcome;
        this.matchzReportID = matchzReportID;
        this.isReplayOutdated = isReplayOutdated;
        this.replaysAllowed = replaysAllowed;
        this.revengeAvailability = revengeAvailability;
        AttackerParty = attackerParty;
        // Seconds go into the seconds slot of TimeSpan, which normalizes larger values. For
        // example, 90 becomes one minute thirty, and defenseTime is DateTime.Now minus that.
        this.defenseTime = DateTime.Now.Subtract(new TimeSpan(0, 0, lastAttackedTimeInSeconds));
        this.reward = Singleton<APVPMatchManager>.Instance.CurrentUserBattleReward;
    }
}
