using UnityEngine;

public class InventoryItemsScrollableList : SelectableItemsScrollableList
{
    InventoryScreen inventoryScreen;
    InventoryScreen InventoryScreen
    {
        get
        {
            if (inventoryScreen == null)
                inventoryScreen = ServiceLocator.Get<InventoryScreen>();
            return inventoryScreen; 
        }
    }

    public System.Action<PlayerCharacterViewModel> OnCharacterSelected;
    public System.Action<PlayerTalismanViewModel> OnTalismanSelected;
    
	public InventoryItemsScrollableList() : base()
    {

    }

    public override void OnItemClick(SelectableListElement selectedElement)
    {
        base.OnItemClick(selectedElement);

        switch (this.elementType)
        {
            case ListElementType.CHARACTER:
                var charListElement = selectedElement.Data as CharacterListElement.CharacterListElementModel;
                if(OnCharacterSelected != null)
                    OnCharacterSelected(charListElement.pCharModel);
                break;

            case ListElementType.SOULS:
                break;

            case ListElementType.TALISMAN:
                var talismanListElement = selectedElement.Data as TalismanListElement.TalismanListElementModel;
                if(OnTalismanSelected != null)
                    OnTalismanSelected(talismanListElement.pTalismanModel);
                break;

            case ListElementType.COSTUMES:
                break;

            default:
                break;
        }
    }

    public void ForceElementRefresh()
    {
        this.UpdateListElements();
    }
}
