/*
 * Keeps the selection in two places, each model's selected flag and currentElements, and changes
 * both together. A click on an element goes through NotifyItemClick to the owning list's
 * OnItemClick. That method toggles the model and then calls UpdateListElements, so each element's
 * Configure can show its selectedEffect from the model. The held element is tracked in
 * pressedElement, which a release, a drag or DisposeList clears.
 */
using System;
using System.Collections.Generic;
using TalviNia.Tags;
using UnityEngine;

// Class: SelectableItemsScrollableList
//
// A scrollable list whose elements can be selected: a click on an element
// selects it (only it, or one more of them in multiselect), a second click
// deselects it, and OnItemSelected tells who listens.
//
public class SelectableItemsScrollableList : ScrollableList
{
    public enum ListElementType
    {
        CHARACTER,
        FRIEND_CHARACTER,
        TALISMAN,
        SOULS,
        COSTUMES,
    }

    public enum SelectionType
    {
        Select,
        Multiselect,
    }

    public ListElementType elementType;
    public SelectionType selectionType = SelectionType.Select;

    /// <summary>
    /// Raised only when a model becomes selected, after it is added to currentElements; deselecting
    /// raises nothing.
    /// </summary>
    public event Action<SelectableListElementModel, EventArgs> OnItemSelected;

    // The models of the selected elements, in the order they were selected.
    protected LinkedList<SelectableListElementModel> currentElements = new LinkedList<SelectableListElementModel>();

    // In multiselect, how many elements can be selected at once (0: no limit).
    protected int maxSelectableElements;

    // The element being held down, if any.
    protected SelectableListElement pressedElement;

    /// <summary>
    /// In Multiselect with maxSelectableElements 2: clicks on A and B select both, a click on C
    /// changes nothing, a click on A deselects it, and C can then be selected, leaving B then C in
    /// currentElements.
    /// </summary>
    public virtual void OnItemClick(SelectableListElement selectedElement)
    {
        SelectableListElementModel model = selectedElement.SelectableData;
        // Null or unselectable models return without refreshing the list.
        if (model == null || !model.selectable)
        {
            return;
        }

        if (model.selected)
        {
            RemoveSelectedElement(model);
        }
        else
        {
            // In Select mode every earlier selection is cleared first, so at most one model stays
            // selected.
            if (selectionType == SelectionType.Select)
            {
                foreach (SelectableListElementModel current in currentElements)
                {
                    current.selected = false;
                }
                currentElements.Clear();
            }
            else if (maxSelectableElements > 0 && currentElements.Count >= maxSelectableElements)
            {
                // At the limit the click is dropped before the refresh.
                return;
            }
            model.selected = true;
            currentElements.AddLast(model);
            if (OnItemSelected != null)
            {
                OnItemSelected(model, EventArgs.Empty);
            }
        }

        UpdateListElements();
    }

    public virtual void OnItemPressed(SelectableListElement selectedElement)
    {
        pressedElement = selectedElement;
    }

    public virtual void OnItemPressed(SelectableListElement selectedElement, bool press)
    {
        pressedElement = press ? selectedElement : null;
    }

    public virtual void OnDrag(SelectableListElement element, Vector2 delta)
    {
        pressedElement = null;
    }

    /// <summary>
    /// Does not refresh the list; OnItemClick calls UpdateListElements afterwards.
    /// </summary>
    protected void RemoveSelectedElement(SelectableListElementModel model)
    {
        model.selected = false;
        currentElements.Remove(model);
    }

    public void RemoveAllSelectedElements()
    {
        foreach (SelectableListElementModel model in currentElements)
        {
            model.selected = false;
        }
        currentElements.Clear();
        UpdateListElements();
    }

    public override void DisposeList(bool clearData = true)
    {
        // With clearData false the selection list is kept.
        if (clearData)
        {
            currentElements.Clear();
        }
        pressedElement = null;
        base.DisposeList(clearData);
    }

    public class SelectableListElementModel : ScrollableListElementModel
    {
        public bool selected;
        public bool selectable = true;
    }

    public class SelectableListElement : ScrollableListElement
    {
        [RagTag("Selected_Effect")]
        protected GameObject selectedEffect;

        protected SelectableItemsScrollableList scl
        {
            // Null when the element's list is not a SelectableItemsScrollableList; NotifyItemClick
            // then does nothing.
            get { return scrollableList as SelectableItemsScrollableList; }
        }

        public SelectableListElementModel SelectableData
        {
            get { return data as SelectableListElementModel; }
        }

        public override void Configure()
        {
            SelectableListElementModel model = SelectableData;
            if (selectedEffect != null && model != null)
            {
                selectedEffect.SetActive(model.selected);
            }
        }

        // NGUI sends OnClick to the element's collider.
        public virtual void OnClick()
        {
            NotifyItemClick();
        }

        protected void NotifyItemClick()
        {
            if (scl != null)
            {
                scl.OnItemClick(this);
            }
        }
    }
}
