// Class: UserInventory
//
// The names of the item def tags of the player's inventory that the client looks items up by.
//
public static class UserInventory
{
    public const string FragmentTagName = "Fragments";
}
