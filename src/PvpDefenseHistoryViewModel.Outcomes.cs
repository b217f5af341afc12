/*
 * Holds the match outcomes of a defense and of its revenge.
 */
using online.common.services.matches;

public partial class PvpDefenseHistoryViewModel
{
    public MatchOutcome defenseMatchOutcome;
    public MatchOutcome revengeMatchOutcome;
}
