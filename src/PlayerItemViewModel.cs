/*
 * Shows any owned item instance by giving the base class the database definition for its item
 * definition id and keeping the DTO for level, id, lock and stack state. The static sorters
 * compare two such items either through ItemViewModel's sorters or straight from their DTOs.
 */
using Lornetro;
using online.common.services.itemtx;

// Class: PlayerItemViewModel
//
// Any item instance the player owns (a character, talisman, rune, echo ...),
// shown from its DTO and its item definition at the instance's level.
//
public class PlayerItemViewModel : ItemViewModel, IPlayerItemViewModel
{
	private bool? isStackable;

	public ItemInstanceDTO ItemDTO { get; private set; }

	public PlayerItemViewModel(ItemInstanceDTO itemDTO) : base(GameLoader.DataManager.GetDatabaseSimItemDefinition((int)itemDTO.itemDef_id))
	{
		this.ItemDTO = itemDTO;
	}

	public SimItemDefinition SimDefinition {
		get {
			return this.simDefinition;
		}
	}

	public long ItemInstanceId {
		get {
			return this.ItemDTO.id;
		}
	}

	/// <summary>
	/// Taken from the DTO, so it is the instance's level rather than anything the definition holds.
	/// </summary>
	public override int Level {
		get {
			return this.ItemDTO.level;
		}
	}

	public bool IsLocked {
		get {
			return InventoryTools.IsLocked(this.ItemDTO.id);
		}
	}

	public bool IsStackable {
		get {
			// Looked up once, then kept.
			if (!this.isStackable.HasValue) {
				this.isStackable = InventoryTools.ItemIsStackable(this.ItemDTO.itemDef_id);
			}
			return this.isStackable.Value;
		}
	}

	/// <summary>
	/// Both arguments must be ItemViewModel instances; the casts throw InvalidCastException
	/// otherwise.
	/// </summary>
	public static int StarsSorterAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		return ItemViewModel.StarsSorterAsc((ItemViewModel)x, (ItemViewModel)y);
	}

	public static int LevelSorterAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		return x.ItemDTO.level.CompareTo(y.ItemDTO.level);
	}

	public static int NameSorterAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		return ItemViewModel.NameSorterAsc((ItemViewModel)x, (ItemViewModel)y);
	}

	public static int IdSorterAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		return x.ItemDTO.id.CompareTo(y.ItemDTO.id);
	}

	public static int ClassSorterAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		return ItemViewModel.ClassSorterAsc((ItemViewModel)x, (ItemViewModel)y);
	}
}
