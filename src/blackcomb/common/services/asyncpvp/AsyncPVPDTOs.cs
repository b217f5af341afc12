/*
 * Holds the player, defender and attacker records that the async PVP responses carry. These are
 * property bags with a single piece of logic. AsyncPVPPlayerDTO.playerDTOToStatsValues copies its
 * standing and win/total counters into an AsyncPVPPlayerStatValues, renaming division to tier and
 * vp to points.
 */
using online.common;
using online.common.services;
using online.common.services.itemtx;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using common.x.systemex;
using blackcomb.common.services.loot;
using blackcomb.common.services.challenges;
using blackcomb.common.services.teamdecks;
using blackcomb.common.services.asyncpvp;

namespace blackcomb.common.services.asyncpvp
{
    public class AsyncPVPPlayerDTO
    {
        public long playerLevel { get; set; }
        public UserInfo userInfo { get; set; }
        public int division { get; set; }
        public int vp { get; set; }
        public int rank { get; set; }
        public int attackWin { get; set; }
        public int attackTotal { get; set; }
        public int defenceWin { get; set; }
        public int defenceTotal { get; set; }

        /// <summary>
        /// Builds a new AsyncPVPPlayerStatValues on each call, so changing the result does not
        /// touch this DTO. playerLevel and userInfo have no counterpart there and are dropped. For
        /// example, division 3 and vp 1200 come out as tier 3 and points 1200.
        /// </summary>
        public AsyncPVPPlayerStatValues playerDTOToStatsValues ()
        {
            AsyncPVPPlayerStatValues values = new AsyncPVPPlayerStatValues ();
            values.tier = division;
            values.points = vp;
            values.rank = rank;
            values.attackWin = attackWin;
            values.attackTotal = attackTotal;
            values.defenceWin = defenceWin;
            values.defenceTotal = defenceTotal;
            return values;
        }
    }

    /// <summary>
    /// Describes one opponent offered for attack. Unlike AsyncPVPPlayerDTO, it carries the userId
    /// and no win or total counters.
    /// </summary>
    public class AsyncPVPDefenderDTO
    {
        public long userId { get; set; }
        public long playerLevel { get; set; }
        public UserInfo userInfo { get; set; }
        public int vp { get; set; }
        public int division { get; set; }
        public int defensePartyAI { get; set; }
        public int rank { get; set; }
        public EddieBattleCharacter assignedEddie { get; set; }
    }

    /// <summary>
    /// Describes one player who attacked this user, as listed in
    /// AsyncPVPDefHistoryResponse.Opponents. Both outcome properties name the
    /// online.common.services.matches MatchOutcome type in full.
    /// </summary>
    public class AsyncPVPAttackerDTO
    {
        public long userId { get; set; }
        public long playerLevel { get; set; }
        public int vp { get; set; }
        public int division { get; set; }
        public UserInfo userInfo { get; set; }
        public int lastAttackedTimeInSeconds { get; set; }
        public long matchzReportInstanceID { get; set; }
        public bool replayOutdated { get; set; }
        public bool revengeAvailability { get; set; }
        public PlayerPartyRecord attackParty { get; set; }
        public online.common.services.matches.MatchOutcome defenseMatchOutcome { get; set; }
        public online.common.services.matches.MatchOutcome revengeMatchOutcome { get; set; }
    }
}
