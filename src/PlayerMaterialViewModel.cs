/*
 * Wraps an owned material stack. The caller's data type picks the table the definition is looked
 * up in, and lock and stack states are asked of InventoryTools by id on every read.
 */
using Lornetro;
using online.common.services.itemtx;

// Class: PlayerMaterialViewModel
//
// A stack of a material (rune or echo) the player owns.
//
public class PlayerMaterialViewModel : MaterialViewModel, IPlayerItemViewModel
{
	public ItemInstanceDTO ItemDTO { get; private set; }

	public PlayerMaterialViewModel(ItemInstanceDTO itemDTO, SimDataTypes dataType)
	{
		this.ItemDTO = itemDTO;
		// A definition that is not a SimItemDefinition leaves simDefinition null.
		this.simDefinition = GameLoader.DataManager.GetTunableObjectOfType(dataType, (int)itemDTO.itemDef_id) as SimItemDefinition;
	}

	public long ItemInstanceId {
		get {
			return this.ItemDTO.id;
		}
	}

	public bool IsLocked {
		get {
			return InventoryTools.IsLocked(this.ItemDTO.id);
		}
	}

	public bool IsStackable {
		get {
			return InventoryTools.ItemIsStackable(this.ItemDTO.itemDef_id);
		}
	}

	// Ability echoes first.
	public static int AbilityEchoSorter(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		return PlayerEchoViewModel.AbilityEchoSorter(x, y);
	}

	public static int EvolutionMaterialSortAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		SimMaterialDefinition matDef1 = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)x.ItemDTO.itemDef_id) as SimMaterialDefinition;
		SimMaterialDefinition matDef2 = GameLoader.DataManager.GetDatabaseSimItemDefinition((int)y.ItemDTO.itemDef_id) as SimMaterialDefinition;
		bool evo1 = matDef1 != null && matDef1.isEvolutionMaterial;
		bool evo2 = matDef2 != null && matDef2.isEvolutionMaterial;
		// false sorts before true, so non-evolution materials come first; an item without a
		// material definition counts as non-evolution.
		return evo1.CompareTo(evo2);
	}
}
