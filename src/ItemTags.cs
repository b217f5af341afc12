using blackcomb.common.services.inventory;

/// <summary>
/// The item def tags whose overflow stops a sacrifice: characters, selectable reward characters, talismans and souls.
/// </summary>
public enum ItemTags : uint
{
	Character = (uint)TagId.CHARACTER,
	CharacterColor = (uint)TagId.CHARACTER_SELECTABLE_REWARD,
	Class = (uint)TagId.TALISMAN,
	ClassProp = (uint)TagId.SOUL,
}
