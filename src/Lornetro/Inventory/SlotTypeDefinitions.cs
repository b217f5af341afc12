namespace Lornetro.Inventory
{
	public static class SlotTypeDefinitions
	{
		/// <summary>
		/// User meta key holding the summaries of the representative character's slots (character, talismans,
		/// costumes), as RemoteInventoryTools reads them.
		/// </summary>
		public const string CHARACTER_SLOT = "010001";
	}
}
