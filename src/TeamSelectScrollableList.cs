/*
 * currentElements holds the selected models: LoadList seeds it from models already marked
 * selected, and its count is checked against maxSelectedElements before anything is added. A click
 * on a selected element removes its character from the screen's player team panel. A click on an
 * unselected one adds the character as a trooper or as an own character, and the element is marked
 * only if the panel accepted it. SetSelected keeps model.selected and currentElements in step,
 * refreshes the elements and has the screen recheck whether it can enter battle. MarkAsSelected
 * and UnMarkSelected apply the same marking, matched by item instance id, when the panel changes
 * from elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Class: TeamSelectScrollableList
//
// The character (or trooper) list of the team selection screen: clicking an
// element puts the character in the player's team panel, clicking it again
// takes it out, up to the number of characters a team may hold.
//
public class TeamSelectScrollableList : SelectableItemsScrollableList
{
    /// <summary>
    /// Stays at 5 until UpdateMaxSelectedElements sets another value. The limit counts selected
    /// list elements, not filled panel slots.
    /// </summary>
    private int maxSelectedElements = 5;
    private TeamSelectionScreen teamSelectionScreen;

    /// <summary>
    /// Found lazily and cached. GetComponentInParent also checks this object, and the lookup is
    /// retried while no screen is found.
    /// </summary>
    private TeamSelectionScreen Screen
    {
        get
        {
            if (teamSelectionScreen == null)
            {
                teamSelectionScreen = GetComponentInParent<TeamSelectionScreen>();
            }
            return teamSelectionScreen;
        }
    }

    public void UpdateMaxSelectedElements(int maxSelected)
    {
        maxSelectedElements = maxSelected;
    }

    public void LoadList(IList data, string poolName, string prefabName, ListElementType elementType, string fillerPrefab = "")
    {
        this.elementType = elementType;
        this.selectionType = SelectionType.Multiselect;
        // Cleared before reseeding so that selections from the previous data don't count against
        // the limit.
        currentElements.Clear();
        foreach (object item in data)
        {
            SelectableListElementModel model = item as SelectableListElementModel;
            if (model != null && model.selected)
            {
                currentElements.AddLast(model);
            }
        }
        base.LoadList(data, poolName, prefabName, fillerPrefab);
    }

    public bool pressBlockedOverride { get; set; }

    public override void OnItemPressed(SelectableListElement selectedElement)
    {
        // While the flag is set, presses are dropped before the base class sees them.
        if (pressBlockedOverride)
        {
            return;
        }
        base.OnItemPressed(selectedElement);
    }

    public override void OnItemClick(SelectableListElement selectedElement)
    {
        SelectableListElementModel model = selectedElement.SelectableData;
        TeamPanel panel = Screen != null ? Screen.PlayerTeamPanel : null;
        if (model == null || panel == null)
        {
            return;
        }

        PlayerCharacterViewModel character = GetCharacter(model);
        // Deselecting ignores both the limit and the selectable flag, so a selected character can
        // always be taken out.
        if (model.selected)
        {
            panel.RemoveCharacter(character);
            SetSelected(model, false);
            return;
        }

        // Example: with a limit of 5 and five elements selected, a sixth click does nothing.
        if (!model.selectable || currentElements.Count >= maxSelectedElements)
        {
            return;
        }

        TrooperListElement.TrooperListElementModel trooper = model as TrooperListElement.TrooperListElementModel;
        // The panel returns false when no free slot of the right kind is active, and the element
        // then stays unselected.
        bool added = trooper != null ? panel.AddTrooper(character, trooper.UserInfo) : panel.AddPlayerCharacter(character);
        if (added)
        {
            SetSelected(model, true);
        }
    }

    private void SetSelected(SelectableListElementModel model, bool selected)
    {
        model.selected = selected;
        // The Contains check prevents a duplicate entry when an already selected model is marked
        // again.
        if (selected && !currentElements.Contains(model))
        {
            currentElements.AddLast(model);
        }
        else if (!selected)
        {
            currentElements.Remove(model);
        }
        UpdateListElements();
        // The team changed: its party cost and whether it can battle.
        if (Screen != null)
        {
            Screen.CheckAbilityToEnterBattle();
        }
    }

    private static PlayerCharacterViewModel GetCharacter(SelectableListElementModel model)
    {
        // Returns null for models that are neither character nor trooper elements.
        CharacterListElement.CharacterListElementModel characterModel = model as CharacterListElement.CharacterListElementModel;
        if (characterModel != null)
        {
            return characterModel.pCharModel;
        }
        TrooperListElement.TrooperListElementModel trooperModel = model as TrooperListElement.TrooperListElementModel;
        return trooperModel != null ? trooperModel.pCharModel : null;
    }

    // Marks the element of a character the team panel got (from a saved team) as selected.
    public void MarkAsSelected(CharacterViewModel model)
    {
        PlayerCharacterViewModel character = model as PlayerCharacterViewModel;
        if (character == null || listData == null)
        {
            return;
        }
        foreach (object item in listData)
        {
            SelectableListElementModel elementModel = item as SelectableListElementModel;
            PlayerCharacterViewModel listCharacter = elementModel != null ? GetCharacter(elementModel) : null;
            // Matched by ItemInstanceId rather than by reference, because the panel may hold a
            // view model built separately, as ReplaceTeamDeck does. Every matching element is
            // marked, and the selection limit is not checked here.
            if (listCharacter != null && listCharacter.ItemInstanceId == character.ItemInstanceId)
            {
                SetSelected(elementModel, true);
            }
        }
    }

    // Unmarks the element of a character taken out of the team panel.
    public void UnMarkSelected(CharacterViewModel model)
    {
        PlayerCharacterViewModel character = model as PlayerCharacterViewModel;
        if (character == null || listData == null)
        {
            return;
        }
        foreach (object item in listData)
        {
            SelectableListElementModel elementModel = item as SelectableListElementModel;
            PlayerCharacterViewModel listCharacter = elementModel != null ? GetCharacter(elementModel) : null;
            // Clears the mark on every element whose character has the same instance id.
            if (listCharacter != null && listCharacter.ItemInstanceId == character.ItemInstanceId)
            {
                SetSelected(elementModel, false);
            }
        }
    }
}
