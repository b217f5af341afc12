using blackcomb.common.versioning;

// Class: AccountDataIndexer
//
// Data version keys of the player's account data.
//
public static class AccountDataIndexer
{
	public const string INVENTORY = DataVersionKeys.QuestLootVersion;
}
