/*
 * Extends the selectable list base. LoadList picks the pool, prefab and filler names by index.
 * OnItemClick toggles the clicked model's selection and keeps selected models in currentElements
 * in the order they were picked. SelectCharacter and DeselectCharacter change the same selection
 * from code. They find models by item instance id and refresh the elements afterwards.
 */
using System;
using System.Collections;
using UnityEngine;

// Class: CharacterItemsScrollableList
//
// A list of the player's characters where several can be picked, up to
// SacrificeVars.maxSacrifices: a click past that raises onBlockClick instead.
//
public class CharacterItemsScrollableList : SelectableItemsScrollableList
{
    [SerializeField] private string[] poolNames = { "InventoryPool" };
    [SerializeField] private string[] prefabNames = { "SacrificeCharacterListElement" };
    [SerializeField] private string[] fillerPrefabNames = { "FillerListElement" };

    public event Action<PlayerCharacterViewModel> OnCharacterSelected;
    public event Action<PlayerCharacterViewModel> OnCharacterDeselected;
    public event Action onBlockClick;

    public void LoadList(IList data, int poolIndex, int prefabIndex, int fillerPrefabIndex)
    {
        // A filler index past the array gives an empty filler name; the pool and prefab indexes
        // must lie within their arrays.
        string filler = fillerPrefabIndex < fillerPrefabNames.Length ? fillerPrefabNames[fillerPrefabIndex] : "";
        LoadList(data, poolNames[poolIndex], prefabNames[prefabIndex], filler);
    }

    public override void OnItemClick(SelectableListElement selectedElement)
    {
        CharacterListElement.CharacterListElementModel model = selectedElement.Data as CharacterListElement.CharacterListElementModel;
        // Clicks on elements without a character model, or on unselectable models, do nothing.
        if (model == null || !model.selectable)
        {
            return;
        }

        // Deselecting is always allowed, even at the limit; only a new selection is checked
        // against maxSacrifices.
        if (model.selected)
        {
            RemoveSelectedElement(model);
            if (OnCharacterDeselected != null)
            {
                OnCharacterDeselected(model.pCharModel);
            }
        }
        else if (currentElements.Count >= Lornetro.SacrificeVars.maxSacrifices)
        {
            if (onBlockClick != null)
            {
                onBlockClick();
            }
            // A blocked click returns before UpdateListElements, so the list is not redrawn.
            return;
        }
        else
        {
            model.selected = true;
            // currentElements.Count is the number the limit above checks.
            currentElements.AddLast(model);
            if (OnCharacterSelected != null)
            {
                OnCharacterSelected(model.pCharModel);
            }
        }

        UpdateListElements();
    }

    // Marks the character's element selected without telling the listeners.
    public void SelectCharacter(PlayerCharacterViewModel character)
    {
        CharacterListElement.CharacterListElementModel model = FindModel(character);
        // Skips characters that are already selected, so currentElements holds each model once.
        // Unlike a click, this applies no maxSacrifices limit.
        if (model != null && !model.selected)
        {
            model.selected = true;
            currentElements.AddLast(model);
            UpdateListElements();
        }
    }

    // Marks the character's element deselected without telling the listeners.
    public void DeselectCharacter(PlayerCharacterViewModel character)
    {
        CharacterListElement.CharacterListElementModel model = FindModel(character);
        if (model != null && model.selected)
        {
            RemoveSelectedElement(model);
            UpdateListElements();
        }
    }

    public void ClearPressedElement()
    {
        pressedElement = null;
    }

    private CharacterListElement.CharacterListElementModel FindModel(PlayerCharacterViewModel character)
    {
        if (listData == null || character == null)
        {
            return null;
        }
        // Linear search by ItemInstanceId. The first match wins, and a character that is not in
        // listData gives null.
        foreach (object item in listData)
        {
            CharacterListElement.CharacterListElementModel model = item as CharacterListElement.CharacterListElementModel;
            if (model != null && model.pCharModel.ItemInstanceId == character.ItemInstanceId)
            {
                return model;
            }
        }
        return null;
    }
}
