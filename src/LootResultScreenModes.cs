// Class: LootResultScreenModes
//
// Owners of the loot result popup that change how it shows the loot.
//
public static class LootResultScreenModes
{
	public const string SPINNER = "Spinner";
	public const string GALLERY = "Gallery";
}
