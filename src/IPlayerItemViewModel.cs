using Lornetro;

// An item instance the player owns, as the inventory lists show it.
public interface IPlayerItemViewModel
{
    online.common.services.itemtx.ItemInstanceDTO ItemDTO { get; }
    long ItemInstanceId { get; }
    bool IsLocked { get; }
    bool IsStackable { get; }
    SimDataTypes Type { get; }
}
