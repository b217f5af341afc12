using blackcomb.common.services.inventory;

// Item slots the home screen checks for gacha canisters.
public static class BlackcombItemSlots
{
	public const long CharacterSlot = SlotId.CHARACTERS;
	public const long BattleSlot = 2;
}
