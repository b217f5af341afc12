using Lornetro;
using online.common.services.itemtx;

// Class: PlayerSoulViewModel
//
// A stack of souls the player owns (opened in the gacha screen).
//
public class PlayerSoulViewModel : SoulViewModel
{
	public ItemInstanceDTO ItemDto { get; private set; }

	public PlayerSoulViewModel(ItemInstanceDTO itemDto) : base(GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Souls, (int)itemDto.itemDef_id) as SimSoulDefinition)
	{
		this.ItemDto = itemDto;
	}

	public long ItemInstanceId {
		get {
			return this.ItemDto.id;
		}
	}

	// The souls left in the stack (the DTO follows the inventory).
	public long Quantity {
		get {
			return this.ItemDto.quantity;
		}
	}
}
