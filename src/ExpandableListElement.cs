/*
 * Lets one inventory list element show an item, an empty slot or an expand button, depending on
 * its model's type. Configure turns on the one tagged group that matches the type. OnClick
 * forwards item clicks and, for an expand button, opens the slot expansion screen. The nested
 * model carries the type, sets whether the element can be selected, and orders the types for
 * sorting.
 */
using System.Collections.Generic;
using Lornetro;
using TalviNia.Tags;
using UnityEngine;

// Class: ExpandableListElement
//
// An element of an inventory list that is an item, an empty slot, or the
// button that buys more slots (it opens the slot expansion screen).
//
public class ExpandableListElement : SelectableItemsScrollableList.SelectableListElement
{
    // The slot type this list holds (1: characters, 1003: talismans).
    public long slotType = 1L;

    [RagTag("Empty")]
    protected GameObject emptyGroup;
    [RagTag("Expand")]
    protected GameObject expandGroup;
    [RagTag("Content")]
    protected GameObject contentGroup;

    /// <summary>
    /// This is null when data is missing or is not an ExpandableListElementModel.
    /// </summary>
    public ExpandableListElementModel ExpandableModel
    {
        get { return data as ExpandableListElementModel; }
    }

    public override void Configure()
    {
        base.Configure();
        ExpandableListElementModel model = ExpandableModel;
        // A missing model, or data of another model type, shows the content group as if it were a
        // normal item.
        ExpandableListElementModel.Type type = model != null ? model.type : ExpandableListElementModel.Type.Normal;
        SetActive(emptyGroup, type == ExpandableListElementModel.Type.Empty);
        SetActive(expandGroup, type == ExpandableListElementModel.Type.Expand);
        SetActive(contentGroup, type == ExpandableListElementModel.Type.Normal);
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    public override void OnClick()
    {
        ExpandableListElementModel model = ExpandableModel;
        if (model == null)
        {
            return;
        }
        // Empty slots fall through the switch and do nothing on click.
        switch (model.type)
        {
            case ExpandableListElementModel.Type.Normal:
                NotifyItemClick();
                break;
            case ExpandableListElementModel.Type.Expand:
                OpenSlotExpansion();
                break;
        }
    }

    // Opens the slot expansion screen on the next expansion of this slot type.
    private void OpenSlotExpansion()
    {
        List<SimSlotExpansionDefinition> expansions;
        // Without an index, or without an entry for this slot type, the click does nothing.
        if (GameLoader.DataManager.SlotExpansionIndex == null || !GameLoader.DataManager.SlotExpansionIndex.TryGetValue(slotType, out expansions))
        {
            return;
        }
        long added = BlackcombOnlineManager.Instance.Client.InventoryClient.GetAddedSlotExpansionLimit(slotType);
        foreach (SimSlotExpansionDefinition expansion in expansions)
        {
            // Opens the first expansion in list order whose limit exceeds the slots already added;
            // for example, with limits 10, 20 and 30 and 10 already added, the one with limit 20
            // opens.
            if (expansion.limitExpansion > added)
            {
                ScreenManager.Instance.PushScreen<ExpandSlotScreen>().Setup(expansion);
                return;
            }
        }
    }

    public class ExpandableListElementModel : SelectableItemsScrollableList.SelectableListElementModel
    {
        public enum Type
        {
            Normal,
            Empty,
            Expand,
        }

        public Type type = Type.Normal;

        public ExpandableListElementModel()
        {
        }

        public ExpandableListElementModel(Type type)
        {
            this.type = type;
            // Empty placeholders cannot be selected, while item and expand elements can.
            this.selectable = type != Type.Empty;
        }

        public bool IsNormal
        {
            get { return type == Type.Normal; }
        }

        // Items first, then the empty places, then the expand button.
        public int CompareTo(ExpandableListElementModel other)
        {
            // Types compare by enum value: Normal is 0, Empty is 1 and Expand is 2.
            return ((int)type).CompareTo((int)other.type);
        }
    }
}
