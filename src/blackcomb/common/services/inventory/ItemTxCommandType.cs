/*
 * String names of item transaction commands. Each constant's value is the command string itself,
 * and it sometimes differs from the constant's name.
 */
namespace blackcomb.common.services.inventory
{
	public static class ItemTxCommandType
	{
		public const string PowerUp	= 			"PowerUp";
		public const string EquipCostume	 = 	"EquipCostume";
		public const string EquipTalisman	 = 	"EquipTalisman";
		public const string SellItem		 = 	"SellItem";
		public const string EvolveItem		 = 	"EvolveItem";
        public const string MoveItemToSlotAndSequence = "MoveItemToSlotAndSequence";
        public const string LockItem         =  "LockItem";
        public const string ExpandSlot       = "ExpandSlot";
        public const string RefillStaminaByLevel = "RefillStaminaByLevel";
        public const string MergeStack           = "MergeStack";
        public const string RepCharacter    = "RepCharacter";
        /// <summary>
        /// The value is plural, "SacrificeCharacters", unlike the constant's name.
        /// </summary>
        public const string SacrificeCharacter = "SacrificeCharacters";
        /// <summary>
        /// The value is "FragmentsClaimSoul", which is longer than the constant's name.
        /// </summary>
        public const string FragmentsClaim      = "FragmentsClaimSoul";
	}
}
