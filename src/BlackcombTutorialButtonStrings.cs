/// <summary>
/// Tutorial events the inventory's buttons send.
/// </summary>
public static class BlackcombTutorialButtonStrings
{
	public const string TALISMAN_SLOT_SELECTED = "TalismanSlotSelected";
}
