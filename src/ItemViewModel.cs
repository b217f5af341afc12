/*
 * Wraps one simulation item definition for display, turning its data type and loot type into
 * localized names, descriptions, icon sprite names, texture paths and star or quantity flags. The
 * constructors set the definition and, where they can, the loot type, and every display property
 * reads those two values on each access. Resource-type definitions take almost all of their text
 * and icon from the loot type, while the other data types read fields of the definition itself.
 * Static comparison methods order items by star level, name or affinity, and the name and star
 * pairs are bundled into sorting parameters for list sorting.
 */
using System;
using Lornetro;
using TalviNia;

public partial class ItemViewModel
{
    /// <summary>
    /// Definition that every property and sorter reads; it is protected so derived view models can
    /// cast it to their own definition type.
    /// </summary>
    protected SimItemDefinition simDefinition;
    /// <summary>
    /// Quantity to display, with -1 as the default when the caller passes none.
    /// </summary>
    public int displayNumItems = -1;

    public ItemViewModel()
    {
    }

    /// <summary>
    /// Runs the two-argument constructor first and only then assigns the given loot type, so it
    /// replaces any loot type derived there. For resource definitions this is the only constructor
    /// here that sets a loot type.
    /// </summary>
    public ItemViewModel(SimItemDefinition sid, SimLootType lootType, int displayNumItems = -1)
        : this(sid, displayNumItems)
    {
        LootType = lootType;
    }

    public ItemViewModel(SimItemDefinition sid, int displayNumItems = -1)
    {
        simDefinition = sid;
        this.displayNumItems = displayNumItems;

        // Resource definitions skip the id-to-loot-type lookup, so their loot type has to come
        // from the three-argument constructor.
        if (sid.dataType != SimDataTypes.ResourceType)
        {
            LootType = InventoryTools.ItemDefIdToSimLootType(sid.id);
        }
    }


    public long ItemDefId
    {
        get { return simDefinition.id; }
    }

    public SimItemAffinityTypes Affinity
    {
        get { return simDefinition.Affinity; }
    }

    public string Name
    {
        get
        {
            // Characters use the character definition's name key, resources choose a fixed key by
            // loot type, and the other data types use the definition's own key, or an empty string
            // when it has none.
            switch (simDefinition.dataType)
            {
                case SimDataTypes.Characters:
                    var charDef = simDefinition as SimCharacterDefinition;
                    return LocManager.Instance.GetLocString(charDef.locName);
                case SimDataTypes.ResourceType:
                    switch (LootType)
                    {
                    case SimLootType.XP:
                        return LocManager.Instance.GetLocString("UIText_EssenceXpName");
                    case SimLootType.Gold:
                        return LocManager.Instance.GetLocString("UIText_EssenceGoldName");
                    case SimLootType.Social:
                        return LocManager.Instance.GetLocString("UIText_EssenceSocialName");
                    case SimLootType.Premium:
                        return LocManager.Instance.GetLocString("UIText_EssencePremiumName");
                    case SimLootType.Stamina:
                        return LocManager.Instance.GetLocString("UIText_EssenceStaminaName");
                    case SimLootType.PlayerXP:
                        return LocManager.Instance.GetLocString("UIText_PlayerXpName");
                    case SimLootType.AsyncPVPTicket:
                        return LocManager.Instance.GetLocString("UIText_AsyncPvpEntryTicketName");
                    case SimLootType.StoryItemBookOfSouls:
                        return LocManager.Instance.GetLocString("UIText_PageOfSoulsStoryItemName");
                    case SimLootType.StoryItemTemporalShardPast:
                        return LocManager.Instance.GetLocString("UIText_TemporalShardPastStoryItemName");
                    case SimLootType.StoryItemTemporalShardFuture:
                        return LocManager.Instance.GetLocString("UIText_TemporalShardFuturedStoryItemName");
                    case SimLootType.ProgressionItemSecretLocation:
                        return LocManager.Instance.GetLocString("UIText_SecretLocationItemName");
                    case SimLootType.Modifier:
                        return LocManager.Instance.GetLocString("UIText_ModifierItemName");
                    // A resource whose loot type has no key here gets an empty name rather than a
                    // lookup.
                    default:
                        return string.Empty;
                    }
                default:
                    return !string.IsNullOrEmpty(simDefinition.locName)
                        ? LocManager.Instance.GetLocString(simDefinition.locName)
                        : string.Empty;
            }
        }
    }

    public bool ShowStars
    {
        get
        {
            // Non-resource data types always show stars; resource types show them only for the
            // three story items listed below.
            switch (simDefinition.dataType)
            {
            case SimDataTypes.ResourceType:
                switch (LootType)
                {
                case SimLootType.StoryItemTemporalShardPast:
                case SimLootType.StoryItemTemporalShardFuture:
                case SimLootType.StoryItemBookOfSouls:
                    return true;
                default:
                    return false;
                }
            }

            return true;
        }
    }

    public bool DisplayQuantityOnLoot
    {
        get
        {
            // Only a resource whose loot type is StoryItemBookOfSouls hides its quantity; the
            // break falls through to true for every other resource loot type.
            switch (simDefinition.dataType)
            {
                case SimDataTypes.ResourceType:
                    switch (LootType)
                    {
                        case SimLootType.StoryItemBookOfSouls:
                            return false;
                    }
                    break;

            }

            return true;
        }
    }

    public long StarLevel
    {
        get { return simDefinition.starLevel; }
    }

    public string Description
    {
        get
        {
            // A non-resource definition with a description key returns that key's localized text;
            // resource definitions ignore their own key and use the loot-type table below.
            if (!string.IsNullOrEmpty(simDefinition.locDescription) && simDefinition.dataType != SimDataTypes.ResourceType)
            {
                return LocManager.Instance.GetLocString(simDefinition.locDescription);
            }

            if (simDefinition.dataType == SimDataTypes.ResourceType)
            {
                switch (LootType)
                {
                    case SimLootType.XP:
                        return LocManager.Instance.GetLocString("UIText_EssenceXpDescription");
                    case SimLootType.Gold:
                        return LocManager.Instance.GetLocString("UIText_EssenceGoldDescription");
                    case SimLootType.Social:
                        return LocManager.Instance.GetLocString("UIText_EssenceSocialDescription");
                    case SimLootType.Premium:
                        return LocManager.Instance.GetLocString("UIText_EssencePremiumDescription");
                    case SimLootType.Stamina:
                        return LocManager.Instance.GetLocString("UIText_EssenceStaminaDescription");
                    case SimLootType.PlayerXP:
                        return LocManager.Instance.GetLocString("UIText_PlayerXpDescription");
                    case SimLootType.AsyncPVPTicket:
                        return LocManager.Instance.GetLocString("UIText_AsyncPvpEntryTicketDescription");
                    case SimLootType.StoryItemBookOfSouls:
                        return LocManager.Instance.GetLocString("UIText_PageOfSoulsNarrativeItemDescription");
                    case SimLootType.StoryItemTemporalShardPast:
                        return LocManager.Instance.GetLocString("UIText_TemporalShardPastStoryItemDescription");
                    case SimLootType.StoryItemTemporalShardFuture:
                        return LocManager.Instance.GetLocString("UIText_TemporalShardFutureStoryItemDescription");
                    case SimLootType.ProgressionItemSecretLocation:
                        return LocManager.Instance.GetLocString("UIText_SecretLocationItemDescription");
                    case SimLootType.Modifier:
                        return LocManager.Instance.GetLocString("UIText_ModifierItemDescription");
                    default:
                        // Resource loot types not in the table return this marker text with the
                        // definition name instead of localized text.
                        return "No ITEM TYPE Loc Text:" + simDefinition.name;
                }
            }

            // Reached by non-resource definitions with a null or empty description key, for
            // example a rune with no key gives the marker text followed by its name.
            return "No DEF loc text:" + simDefinition.name;
        }
    }

    /// <summary>
    /// Fixed at 1 here; because it is virtual, a derived view model can override it.
    /// </summary>
    public virtual int Level
    {
        get { return 1; }
    }

    public SimDataTypes Type
    {
        get { return simDefinition.dataType; }
    }

    public string Icon
    {
        get
        {
            // Characters use the character definition's sprite name, resources map the loot type
            // to a fixed sprite name, and every other data type uses the definition's icon field.
            switch (simDefinition.dataType)
            {
                case SimDataTypes.Characters:
                    var charDef = simDefinition as SimCharacterDefinition;
                    return charDef.spriteName;
                case SimDataTypes.ResourceType:
                    switch (LootType)
                    {
                    case SimLootType.XP:
                        return "icon_item_xp";
                    case SimLootType.Gold:
                        return "icon_item_gold";
                    // Social and PlayerXP resources have no sprite and return an empty name, as do
                    // loot types missing from this table.
                    case SimLootType.Social:
                        return string.Empty;
                    case SimLootType.Premium:
                        return "icon_item_premium";
                    case SimLootType.Stamina:
                        return "icon_item_stamina";
                    case SimLootType.AsyncPVPTicket:
                        return "icon_asyncPvP_key";
                    case SimLootType.PlayerXP:
                        return string.Empty;
                    case SimLootType.StoryItemBookOfSouls:
                        return "icon_theme_materialsandring";
                    case SimLootType.StoryItemTemporalShardPast:
                        return "storyItem_TemporalShard";
                    case SimLootType.StoryItemTemporalShardFuture:
                        return "storyItem_TemporalShard";
                    case SimLootType.ProgressionItemSecretLocation:
                        return "istock_paper-map";
                    case SimLootType.Modifier:
                        return "icon_emoji_weirdwoo";
                    default:
                        return string.Empty;
                    }
                default:
                    return simDefinition.icon;
            }
        }
    }


    public string TexturePath
    {
        get
        {
            // Characters build a material path from the spritePath of the definition fetched by id
            // from the data manager; Echoes, Runes, Souls, Talisman, TalismanSetEffects and
            // Fragments each return one fixed path, and any other data type falls through to an
            // empty string.
            switch (simDefinition.dataType)
            {
                case SimDataTypes.Characters:
                    var charDefMat = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, simDefinition.id) as SimCharacterDefinition;
                    return "Text/Characters/PortraitPlane_" + charDefMat.spritePath + "_Material";
                case SimDataTypes.Echoes:
                    return "Text/UI/sm_3D_EQ_StormTrooper-FrontEnd_Blk";
                case SimDataTypes.Runes:
                    return "Text/Runes/sm_3D_EQ_SecondCopyRelic_Blk";
                case SimDataTypes.Souls:
                    return "Text/Souls/sm_3D_EQ_SoulRelic_Blk";
                case SimDataTypes.Talisman:
                    return "Text/UI/character/treesample03";
                case SimDataTypes.TalismanSetEffects:
                    return "Text/Talismans/sm_Grotto_NautralTree_Lod0_01_mat";
                case SimDataTypes.Fragments:
                    return "Text/Fragments/sm_3D_EQ_Fragment_Image_Blk";

            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Comparison for ascending star level; for example star levels 3 and 5 give a negative result,
    /// so the 3-star item sorts first.
    /// </summary>
    public static int StarsSorterAsc<T>(T x, T y) where T : ItemViewModel
    {
        return x.simDefinition.starLevel.CompareTo(y.simDefinition.starLevel);
    }

    /// <summary>
    /// Swaps the operands of the ascending comparison, so higher star levels sort first.
    /// </summary>
    public static int StarsSorterDesc<T>(T x, T y) where T : ItemViewModel
    {
        return y.simDefinition.starLevel.CompareTo(x.simDefinition.starLevel);
    }

    /// <summary>
    /// Orders by the localized Name, so the order depends on the current language and on the
    /// culture-sensitive string.CompareTo.
    /// </summary>
    public static int NameSorterAsc<T>(T x, T y) where T : ItemViewModel
    {
        return x.Name.CompareTo(y.Name);
    }

    public static int NameSorterDesc<T>(T x, T y) where T : ItemViewModel
    {
        return y.Name.CompareTo(x.Name);
    }

    /// <summary>
    /// Maps each data type to an item type, looks up the sort index of the definition's affinity
    /// for that item type, and compares those indices, so items are grouped by the sorting
    /// manager's affinity order.
    /// </summary>
    public static int ClassSorterAsc(ItemViewModel x, ItemViewModel y)
    {
        var sis1 = UIConstants.GetItemType(x.simDefinition.dataType);
        var sis2 = UIConstants.GetItemType(y.simDefinition.dataType);

        int temp1 = Singleton<SortingManager>.Instance.GetAffinitySortIndex(sis1, x.simDefinition.Affinity);
        int temp2 = Singleton<SortingManager>.Instance.GetAffinitySortIndex(sis2, y.simDefinition.Affinity);
        return temp1.CompareTo(temp2);
    }

    /// <summary>
    /// Same index lookup as the ascending version with the operands swapped, giving the reverse
    /// order.
    /// </summary>
    public static int ClassSorterDesc(ItemViewModel x, ItemViewModel y)
    {
        var sis1 = UIConstants.GetItemType(x.simDefinition.dataType);
        var sis2 = UIConstants.GetItemType(y.simDefinition.dataType);

        int temp1 = Singleton<SortingManager>.Instance.GetAffinitySortIndex(sis1, x.simDefinition.Affinity);
        int temp2 = Singleton<SortingManager>.Instance.GetAffinitySortIndex(sis2, y.simDefinition.Affinity);
        return temp2.CompareTo(temp1);
    }

    /// <summary>
    /// Offers two sort choices, name and star level, each with a label key and its ascending and
    /// descending comparisons bound to T; the affinity comparisons are not included.
    /// </summary>
    public static SortingParameter<T>[] GetSortingParameters<T>() where T : ItemViewModel
    {
        return new[]
            {
                new SortingParameter<T>(SortType.Name, "UIText_EssenceNameCategory", NameSorterAsc, NameSorterDesc),
                new SortingParameter<T>(SortType.Star, "UIText_EssenceStarCategory", StarsSorterAsc, StarsSorterDesc)
            };
    }
}
