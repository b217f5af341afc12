/// <summary>
/// Names of the analytics events and parameters kept from the earlier analytics; each name is its own value.
/// </summary>
public static class LEGACY
{
    /// <summary>
    /// This is the only name that starts with a capital letter; as a string it differs from a
    /// lowercase "pmType", and pmTypeCollect below is a separate name.
    /// </summary>
    public const string PmType                     = "PmType";
    /// <summary>
    /// These are const strings, so their values are copied into every assembly that uses them at
    /// compile time; a changed value reaches callers only when they are rebuilt.
    /// </summary>
    public const string affinity                   = "affinity";
    public const string asFragmentCollectionSource = "asFragmentCollectionSource";
    public const string asFragmentQuantity         = "asFragmentQuantity";
    public const string asItemQuantityRedeemed     = "asItemQuantityRedeemed";
    public const string asSacrificeSequence        = "asSacrificeSequence";
    public const string bnwUnlock                  = "bnwUnlock";
    public const string characterCount             = "characterCount";
    public const string characterEvolved           = "characterEvolved";
    public const string characterLeveled           = "characterLeveled";
    public const string characterPowered           = "characterPowered";
    /// <summary>
    /// The value is the exact string passed on, so changing its spelling makes it a different event
    /// or parameter name.
    /// </summary>
    public const string characterScrificed         = "characterScrificed";
    public const string characterType              = "characterType";
    public const string claimCost                  = "claimCost";
    public const string claimItemFragment          = "claimItemFragment";
    public const string collectItemFragment        = "collectItemFragment";
    public const string convertItemFragment        = "convertItemFragment";
    public const string fiveStarChar               = "fiveStarChar";
    public const string fourStarChar               = "fourStarChar";
    /// <summary>
    /// Ends in a capital ID, as itemDefID does; the exact casing is part of the name.
    /// </summary>
    public const string fragmentDefID              = "fragmentDefID";
    public const string fromQuantity               = "fromQuantity";
    public const string future                     = "future";
    public const string highestCharacterLevel      = "highestCharacterLevel";
    /// <summary>
    /// Pairs with highestCharacterLevel above; both are plain names, not the levels themselves.
    /// </summary>
    public const string highestTalismanLevel       = "highestTalismanLevel";
    public const string incomePerHour              = "incomePerHour";
    public const string itemChanged                = "itemChanged";
    public const string itemDefID                  = "itemDefID";
    public const string itemEquipped               = "itemEquipped";
    public const string itemName                   = "itemName";
    public const string itemUnequipped             = "itemUnequipped";
    public const string itemViewed                 = "itemViewed";
    /// <summary>
    /// Begins with a lowercase l followed by a capital S, unlike starterPurchased; the two are
    /// distinct names.
    /// </summary>
    public const string lStarterPurchased          = "lStarterPurchased";
    public const string level                      = "level";
    public const string lifetimeSpend              = "lifetimeSpend";
    public const string numSouls                   = "numSouls";
    /// <summary>
    /// One of five star-count names, oneStarChar to fiveStarChar, each a separate constant.
    /// </summary>
    public const string oneStarChar                = "oneStarChar";
    public const string past                       = "past";
    public const string pmOnboardEvent             = "pmOnboardEvent";
    public const string pmTypeCollect              = "pmTypeCollect";
    public const string present                    = "present";
    public const string questsCompletedCount       = "questsCompletedCount";
    public const string sacrificeChar              = "sacrificeChar";
    public const string sacrificeGroup             = "sacrificeGroup";
    public const string seqNum                     = "seqNum";
    public const string skullCount                 = "skullCount";
    public const string space                      = "space";
    public const string starLevel                  = "starLevel";
    public const string starterPurchased           = "starterPurchased";
    public const string swapChar                   = "swapChar";
    public const string talismanCount              = "talismanCount";
    public const string talismanEvolved            = "talismanEvolved";
    /// <summary>
    /// The talisman names mirror the character ones (Count, Evolved, Powered, Type), and each is
    /// its own constant.
    /// </summary>
    public const string talismanPowered            = "talismanPowered";
    public const string talismanType               = "talismanType";
    public const string threeStarChar              = "threeStarChar";
    public const string toQuantity                 = "toQuantity";
    public const string totalLevel                 = "totalLevel";
    public const string totalValue                 = "totalValue";
    public const string tutorial                   = "tutorial";
    public const string twoStarChar                = "twoStarChar";
    public const string vortexBonus                = "vortexBonus";
    /// <summary>
    /// The same rule as characterScrificed applies: the spelling of the value is the name itself.
    /// </summary>
    public const string vortexCatagrory            = "vortexCatagrory";
    /// <summary>
    /// The @ lets the keyword void serve as an identifier; in code the member is written
    /// LEGACY.@void, and its value is "void" without the @.
    /// </summary>
    public const string @void                      = "void";
}
