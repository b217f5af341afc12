// Class: CostumePanel
//
// The costume tab of a character's inventory panel.
//
public class CostumePanel : InventoryBasePanel
{
}
