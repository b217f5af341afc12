/// <summary>
/// Gathers the fixed attribute keys as public const strings, grouped under the Generic, User and
/// PVP headings. Because they are const, their text is copied into every caller at compile time. A
/// changed value therefore reaches callers only after they are rebuilt, and renaming an identifier
/// leaves the emitted text unchanged. Most values repeat their identifier, but the five class keys
/// do not.
/// </summary>
public static class BlackcombAnalyticsAttributes
{
    // Generic
    public const string One_Star_Eddies                     = "One_Star_Eddies";
    /// <summary>
    /// Star tiers come in runs of five, One through Five, for seven kinds: Eddies, Allys, Talisman,
    /// Souls, Echos, Runes and Characters. Each value reads the tier word, then "_Star_", then the
    /// kind as spelled here, so Three with Runes gives "Three_Star_Runes".
    /// </summary>
    public const string Two_Star_Eddies                     = "Two_Star_Eddies";
    public const string Three_Star_Eddies                   = "Three_Star_Eddies";
    public const string Four_Star_Eddies                    = "Four_Star_Eddies";
    public const string Five_Star_Eddies                    = "Five_Star_Eddies";

    /// <summary>
    /// Allys and Talisman keep those exact spellings in their values, so any text matched against
    /// these keys must use them as written, e.g. "Five_Star_Talisman" with no plural.
    /// </summary>
    public const string One_Star_Allys                      = "One_Star_Allys";
    public const string Two_Star_Allys                      = "Two_Star_Allys";
    public const string Three_Star_Allys                    = "Three_Star_Allys";
    public const string Four_Star_Allys                     = "Four_Star_Allys";
    public const string Five_Star_Allys                     = "Five_Star_Allys";

    public const string One_Star_Talisman                   = "One_Star_Talisman";
    public const string Two_Star_Talisman                   = "Two_Star_Talisman";
    public const string Three_Star_Talisman                 = "Three_Star_Talisman";
    public const string Four_Star_Talisman                  = "Four_Star_Talisman";
    public const string Five_Star_Talisman                  = "Five_Star_Talisman";

    public const string One_Star_Souls                      = "One_Star_Souls";
    public const string Two_Star_Souls                      = "Two_Star_Souls";
    public const string Three_Star_Souls                    = "Three_Star_Souls";
    public const string Four_Star_Souls                     = "Four_Star_Souls";
    public const string Five_Star_Souls                     = "Five_Star_Souls";

    public const string One_Star_Echos                      = "One_Star_Echos";
    public const string Two_Star_Echos                      = "Two_Star_Echos";
    public const string Three_Star_Echos                    = "Three_Star_Echos";
    public const string Four_Star_Echos                     = "Four_Star_Echos";
    public const string Five_Star_Echos                     = "Five_Star_Echos";

    public const string One_Star_Runes                      = "One_Star_Runes";
    public const string Two_Star_Runes                      = "Two_Star_Runes";
    public const string Three_Star_Runes                    = "Three_Star_Runes";
    public const string Four_Star_Runes                     = "Four_Star_Runes";
    public const string Five_Star_Runes                     = "Five_Star_Runes";

    public const string One_Star_Characters                 = "One_Star_Characters";
    public const string Two_Star_Characters                 = "Two_Star_Characters";
    public const string Three_Star_Characters               = "Three_Star_Characters";
    public const string Four_Star_Characters                = "Four_Star_Characters";
    public const string Five_Star_Characters                = "Five_Star_Characters";

    /// <summary>
    /// The class keys drop the "_Characters" part of their identifiers: Warrior_Characters yields
    /// "Warriors", and Magus_Characters yields "Magus" with no added "s".
    /// </summary>
    public const string Warrior_Characters                  = "Warriors";
    public const string Magus_Characters                    = "Magus";
    public const string Sentinel_Characters                 = "Sentinels";
    public const string Gunner_Characters                   = "Gunners";
    public const string Assassin_Characters                 = "Assassins";

    // User
    public const string Lifetime_Spend                      = "Lifetime_Spend";
    public const string Facebook                            = "Facebook";
    public const string Email                               = "Email";
    public const string Total_Connected_Friends             = "Total_Connected_Friends";
    public const string Push_Opt_Out                        = "Push_Opt_Out";

    // PVP
    public const string Lucy_Id                             = "Lucy_Id";
    public const string Device_Id                           = "Device_Id";
    /// <summary>
    /// Player_Level has the same text as BlackcombAnalyticsParameters.Player_Level, so the two
    /// constants compare equal as strings even though they sit in different classes.
    /// </summary>
    public const string Player_Level                        = "Player_Level";
    public const string Highest_Rank                        = "Highest_Rank";
    public const string Highest_Division                    = "Highest_Division";
    public const string Highest_Victory_Points              = "Highest_Victory_Points";
    /// <summary>
    /// Attack and defend each have separate Wins, Losses and Total keys; they are three independent
    /// strings, and nothing here ties Total to the other two.
    /// </summary>
    public const string PVP_Attack_Wins                     = "PVP_Attack_Wins";
    public const string PVP_Attack_Losses                   = "PVP_Attack_Losses";
    public const string PVP_Attack_Total                    = "PVP_Attack_Total";
    public const string PVP_Defend_Wins                     = "PVP_Defend_Wins";
    public const string PVP_Defend_Losses                   = "PVP_Defend_Losses";
    public const string PVP_Defend_Total                    = "PVP_Defend_Total";
}
