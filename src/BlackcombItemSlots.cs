using blackcomb.common.services.inventory;

// Item slots the home screen checks for gacha canisters.
public static class BlackcombItemSlots
{
	public const long CharacterSlot = SlotId.TEMP_SLOT;
	public const long BattleSlot = SlotId.OVERFLOW;
}
