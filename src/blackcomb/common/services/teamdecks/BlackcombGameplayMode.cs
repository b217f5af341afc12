/*
 * Each mode is a short string code.
 */
namespace blackcomb.common.services.teamdecks
{
	/// <summary>
	///     Gameplay modes supported on Blackcomb
	/// </summary>
	public static class BlackcombGameplayMode
	{
	    /// <summary>
	    /// These codes differ from the ChallengeQuestType strings, for example "cmpgn" against
	    /// "campaign" and "BNW" against "bnw", so the two sets cannot be used in place of each
	    /// other.
	    /// </summary>
	    public const string CAMPAIGN = "cmpgn";
        public const string LORD_OF_LIGHT = "LoL";
        public const string BRAVE_NEW_WORLD = "BNW";
        public const string SKULL_QUESTS = "skull";
        public const string PVP_OFFENSE = "pvpOff";
        public const string PVP_DEFENSE = "pvpDef";
	}
}
