/*
 * Specializes the selectable scrolling list for inventory. LoadList picks default prefab names
 * from the element type, loads through the base list, then centers on the first cell whose
 * gridPosition value has the center bit set. A click runs the base handling first. It then raises
 * OnCharacterSelected or OnTalismanSelected with the clicked element's model, depending on
 * elementType.
 */
using System;
using System.Collections;
using UnityEngine;

public class InventoryItemsScrollableList : SelectableItemsScrollableList
{
    InventoryScreen inventoryScreen;
    InventoryScreen InventoryScreen
    {
        get
        {
            // The screen is looked up lazily and cached, and a null result is looked up again on
            // the next access.
            if (inventoryScreen == null)
                inventoryScreen = ServiceLocator.Get<InventoryScreen>();
            return inventoryScreen; 
        }
    }

    /// <summary>
    /// These are bit values tested against what the gridPosition function returns.
    /// </summary>
    public const int gridPosNormal = 0;
    public const int gridPosMoveToCtrFlag = 1;

    [SerializeField] private string listPoolName = "InventoryPool";
    [SerializeField] private string characterPrefabName = "CharacterListElement";
    [SerializeField] private string talismanPrefabName = "TalismanListElement";
    [SerializeField] private string listFillerPrefabName = "FillerListElement";

    // Flags of each cell by its index (gridPosMoveToCtrFlag: the list centers on that cell).
    private Func<int, int> gridPosition;

    public System.Action<PlayerCharacterViewModel> OnCharacterSelected;
    public System.Action<PlayerTalismanViewModel> OnTalismanSelected;
    
	public InventoryItemsScrollableList() : base()
    {

    }

    public override void OnItemClick(SelectableListElement selectedElement)
    {
        base.OnItemClick(selectedElement);

        // SOULS, COSTUMES and any other type get only the base click handling and raise no
        // callback.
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

    public void LoadList(IList data, Func<int, int> gridPosition, string prefabName, string fillerPrefab, bool centerOn)
    {
        // The function is stored before loading so that CenterOnFlaggedCell, which runs right
        // after the base load, reads the flags for this data.
        this.gridPosition = gridPosition;
        string defaultPrefab = elementType == ListElementType.TALISMAN ? talismanPrefabName : characterPrefabName;
        // A null prefabName falls back to the talisman prefab for TALISMAN lists and to the
        // character prefab for every other type. A null filler falls back to listFillerPrefabName.
        LoadList(data, listPoolName, prefabName ?? defaultPrefab, fillerPrefab ?? listFillerPrefabName, centerOn);
        CenterOnFlaggedCell();
    }

    private void CenterOnFlaggedCell()
    {
        if (gridPosition == null || listData == null)
            return;

        for (int i = 0; i < listData.Count; i++)
        {
            // This is a bitwise test, so a flag value of 1 or 3 centers on the cell while 0 or 2
            // skips it.
            if ((gridPosition(i) & gridPosMoveToCtrFlag) == 0)
                continue;

            foreach (ScrollableListElement element in sclElements)
            {
                if (element != null && element.Data == listData[i])
                {
                    centeredChild = element.transform;
                    CenterOnChild();
                    return;
                }
            }
            // Only the first flagged index is considered. If no element in sclElements holds its
            // data, nothing is centered.
            return;
        }
    }

    public void ForceElementRefresh()
    {
        this.UpdateListElements();
    }
}
