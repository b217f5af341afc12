/*
 * Keeps the selection state of a character list in step with the defense team held by the
 * enclosing PvP team selection screen. A click first asks the screen's team view to add or remove
 * the character, and only then toggles the list element. Selected models are tracked both in
 * currentElements and in the selected flag of each listData entry, and the methods here update
 * both. Changes made to the team from outside the list come back in through DeselectElement,
 * MarkAsSelected and UnMarkSelected, which match the character and refresh the affected rows.
 */
using online.common.services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PvpTeamSelectScrollableList : SelectableItemsScrollableList
{
    private PvpDefenseTeamSelectionScreen _defenseTeamSelectionScreen;

    private void Awake()
    {
        // Looked up once from the parents; both click handlers rely on it being present.
        _defenseTeamSelectionScreen = GetComponentInParent<PvpDefenseTeamSelectionScreen>();
    }

    public override void OnItemPressed(SelectableListElement selectedElement)
    {
        CharacterListElement.CharacterListElementModel model = selectedElement.Data as CharacterListElement.CharacterListElementModel;

        // A press opens the character info popup for that row's character and leaves the selection
        // unchanged.
        ScreenManager.Instance.PushScreen<CharacterInfoPopup>().Configure(model.pCharModel);
    }

    public override void OnItemClick(SelectableListElement selectedElement)
    {
        CharacterListElement.CharacterListElementModel model = selectedElement.Data as CharacterListElement.CharacterListElementModel;

        OnItemClick(selectedElement, model);

        // Only this entry point refreshes the whole list; callers of the three-argument overload
        // must refresh on their own.
        UpdateListElements();
    }

    public void OnItemClick(SelectableListElement selectedElement, CharacterListElement.CharacterListElementModel data, UserInfo userInfo = null)
    {
        // The conditions are checked left to right, so AddPlayerCharacter runs only for an
        // unselected, selectable row, and the row is toggled only if the team view accepted the
        // character.
        if (!selectedElement.SelectableData.selected && selectedElement.SelectableData.selectable && _defenseTeamSelectionScreen.PlayerTeamView.AddPlayerCharacter(data.pCharModel, userInfo))
        {
            base.OnItemClick(selectedElement);
        }
        else if (selectedElement.SelectableData.selected)
        {
            // A selected row is removed from the team before the base handler toggles it. An
            // unselected row that the team refused falls through untouched.
            _defenseTeamSelectionScreen.PlayerTeamView.RemoveCharacter(data.pCharModel);
            base.OnItemClick(selectedElement);
        }

        // Cleared on every path, including when nothing changed.
        pressedElement = null;
    }

    public void DeselectElement(CharacterViewModel model)
    {
        // Matches by reference to the character model. It first drops the model from the current
        // selection, then clears the flag in the full data, so rows not on screen also come back
        // unselected.
        for (LinkedListNode<SelectableListElementModel> pElementModel = currentElements.First; pElementModel != null; pElementModel = pElementModel.Next)
        {
            CharacterListElement.CharacterListElementModel model1 = pElementModel.Value as CharacterListElement.CharacterListElementModel;

            if (model1.pCharModel == model)
            {
                RemoveSelectedElement(model1);
            }
        }

        for (int i = 0; i < listData.Count; i++)
        {
            CharacterListElement.CharacterListElementModel model1 = listData[i] as CharacterListElement.CharacterListElementModel;

            if (model1.pCharModel == model)
            {
                model1.selected = false;
            }
        }

        UpdateListElements();
    }

    public void MarkAsSelected(CharacterViewModel model)
    {
        // Only visible elements are searched, and they are matched by item instance id rather than
        // by reference. The first match is flagged, added to currentElements once and redrawn; if
        // nothing matches, nothing changes.
        foreach (ScrollableListElement sclElement in sclElements)
        {
            CharacterListElement.CharacterListElementModel listElement = sclElement.Data as CharacterListElement.CharacterListElementModel;

            PlayerCharacterViewModel pCharAux = model as PlayerCharacterViewModel;

            if (listElement.pCharModel.ItemInstanceId == pCharAux.ItemInstanceId)
            {
                listElement.selected = true;

                if (!currentElements.Contains(listElement))
                {
                    currentElements.AddLast(listElement);
                }

                sclElement.OnDataChanged();

                break;
            }
        }
    }

    public void UnMarkSelected(CharacterViewModel model)
    {
        // The loop breaks right after removing from currentElements, so enumeration never
        // continues over the changed list.
        foreach (SelectableListElementModel pListElement in currentElements)
        {
            CharacterListElement.CharacterListElementModel listElement = pListElement as CharacterListElement.CharacterListElementModel;

            PlayerCharacterViewModel pCharAux = model as PlayerCharacterViewModel;

            if (listElement.pCharModel.ItemInstanceId == pCharAux.ItemInstanceId)
            {
                listElement.selected = false;

                if (currentElements.Contains(listElement))
                {
                    currentElements.Remove(listElement);
                }

                UpdateElement(pCharAux.ItemInstanceId);

                break;
            }
        }
    }

    private void UpdateElement(long instanceId)
    {
        // The do-while reads First before any test, so the empty case has to be excluded here.
        // Only the first visible row with the id is redrawn.
        if (sclElements.Count > 0)
        {
            LinkedListNode<ScrollableListElement> pElement = sclElements.First;

            do
            {
                CharacterListElement.CharacterListElementModel listElement = pElement.Value.Data as CharacterListElement.CharacterListElementModel;

                if (listElement.pCharModel.ItemInstanceId == instanceId)
                {
                    pElement.Value.OnDataChanged();

                    break;
                }

                pElement = pElement.Next;

            } while (pElement != null);
        }
    }
}
