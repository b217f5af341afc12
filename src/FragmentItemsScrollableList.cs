/*
 * Finds the list element whose fragment model has the given item instance id, tells that model it
 * changed, and redraws the element.
 */
using System.Collections.Generic;

public class FragmentItemsScrollableList : SelectableItemsScrollableList
{
    // Reloads the fragment of that instance from the inventory and redraws its element.
    public FragmentViewModel UpdateElement(long itemInstanceId)
    {
        // Walks the elements in list order and stops at the first match; it returns null when no
        // element matches or none holds a fragment model.
        for (LinkedListNode<ScrollableListElement> node = sclElements.First; node != null; node = node.Next)
        {
            FragmentListElement.FragmentListElementModel model = node.Value.Data as FragmentListElement.FragmentListElementModel;
            if (model != null && model.FragmentViewModel.ItemInstanceId == itemInstanceId)
            {
                model.FragmentViewModel.ModelChanged();
                node.Value.OnDataChanged();
                return model.FragmentViewModel;
            }
        }
        return null;
    }
}
