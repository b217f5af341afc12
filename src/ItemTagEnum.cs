// Enum: ItemTagEnum
//
// Item def tags the team selection looks items up by.
//
public enum ItemTagEnum : long
{
	GachaMachine = BlackcombItemTag.Canister,
}
