/*
 * Holds static lookup tables keyed by character class or by item affinity, string constants for
 * button states and cost text, and GetItemType. GetItemType maps a sim data type to the kind of
 * asset the UI shows. The dictionaries are built once by the static initializer. Their references
 * are readonly, but their contents can still be changed. Looking up a class or affinity that a
 * table doesn't list through the indexer throws KeyNotFoundException, so a new enum member needs
 * an entry in every table that is read that way.
 */
using System.Collections.Generic;
using Lornetro;
using UnityEngine;

// Class: UIConstants
//
// Sprites, colours and names the UI shares: per character class, per item
// affinity, and the states of buttons.
//
public static class UIConstants
{
    /// <summary>
    /// The kinds GetItemType returns. ITEM is the catch-all for every data type other than
    /// characters, talismans, runes and echoes.
    /// </summary>
    public enum AssetItemType
    {
        CHARACTER,
        TALISMAN,
        RUNE,
        ECHO,
        ITEM,
    }

    // Names of the states of a StateCollection on a button.
    public const string ENABLED_STATE = "active";
    public const string DISABLED_STATE = "inactive";

    /// <summary>
    /// Cost formats are {0}/{1}. In the unsatisfied form, an NGUI colour tag wraps the first number
    /// and [-] closes the tag, so 3 and 5 give "[ff0000]3[-]/5".
    /// </summary>
    public const string COST_TEXT_SATISFIED = "{0}/{1}";
    public const string COST_TEXT_UNSATISFIED = "[ff0000]{0}[-]/{1}";

    // The loc key of an upgrade stat: the stat's own key.
    public sealed class StatKeyTable
    {
        /// <summary>
        /// Returns the key unchanged, e.g. StatsKeys["atk"] is "atk". Unlike the dictionaries
        /// below, it never throws for an unknown key.
        /// </summary>
        public string this[string statKey]
        {
            get { return statKey; }
        }
    }

    public static readonly StatKeyTable StatsKeys = new StatKeyTable();

    /// <summary>
    /// Sprite names for the class icons, one for each class listed.
    /// </summary>
    public static readonly Dictionary<SimCharacterClassTypes, string> classIcons = new Dictionary<SimCharacterClassTypes, string>
    {
        { SimCharacterClassTypes.Fighter, "icon_class_fighter" },
        { SimCharacterClassTypes.Tank, "icon_class_tank" },
        { SimCharacterClassTypes.Mage, "icon_class_mage" },
        { SimCharacterClassTypes.Assassin, "icon_class_assassin" },
        { SimCharacterClassTypes.Gunner, "icon_class_gunner" },
        { SimCharacterClassTypes.Special, "icon_class_special" },
    };

    public static readonly Dictionary<SimCharacterClassTypes, string> classLevelIndicatorSprite = new Dictionary<SimCharacterClassTypes, string>
    {
        { SimCharacterClassTypes.Fighter, "level_indicator_fighter" },
        { SimCharacterClassTypes.Tank, "level_indicator_tank" },
        { SimCharacterClassTypes.Mage, "level_indicator_mage" },
        { SimCharacterClassTypes.Assassin, "level_indicator_assassin" },
        { SimCharacterClassTypes.Gunner, "level_indicator_gunner" },
        { SimCharacterClassTypes.Special, "level_indicator_special" },
    };

    /// <summary>
    /// Components are floats from 0 to 1. The three-argument Color constructor leaves alpha at 1.
    /// </summary>
    public static readonly Dictionary<SimCharacterClassTypes, Color> classColorPalette = new Dictionary<SimCharacterClassTypes, Color>
    {
        { SimCharacterClassTypes.Fighter, new Color(0.85f, 0.25f, 0.2f) },
        { SimCharacterClassTypes.Tank, new Color(0.25f, 0.5f, 0.85f) },
        { SimCharacterClassTypes.Mage, new Color(0.6f, 0.3f, 0.85f) },
        { SimCharacterClassTypes.Assassin, new Color(0.3f, 0.75f, 0.35f) },
        { SimCharacterClassTypes.Gunner, new Color(0.95f, 0.65f, 0.2f) },
        { SimCharacterClassTypes.Special, new Color(0.9f, 0.9f, 0.9f) },
    };

    /// <summary>
    /// None and FreeSlot map to the same grey.
    /// </summary>
    public static readonly Dictionary<SimItemAffinityTypes, Color> colorPerAffinity = new Dictionary<SimItemAffinityTypes, Color>
    {
        { SimItemAffinityTypes.None, new Color(0.5f, 0.5f, 0.5f) },
        { SimItemAffinityTypes.FreeSlot, new Color(0.5f, 0.5f, 0.5f) },
        { SimItemAffinityTypes.Past, new Color(0.85f, 0.6f, 0.25f) },
        { SimItemAffinityTypes.Present, new Color(0.3f, 0.75f, 0.35f) },
        { SimItemAffinityTypes.Future, new Color(0.25f, 0.6f, 0.9f) },
        { SimItemAffinityTypes.Space, new Color(0.6f, 0.3f, 0.85f) },
        { SimItemAffinityTypes.Void, new Color(0.8f, 0.2f, 0.3f) },
    };

    /// <summary>
    /// Paler versions of colorPerAffinity with the same keys. None and FreeSlot give pure white.
    /// </summary>
    public static readonly Dictionary<SimItemAffinityTypes, Color> colorPerAffinityWhite = new Dictionary<SimItemAffinityTypes, Color>
    {
        { SimItemAffinityTypes.None, Color.white },
        { SimItemAffinityTypes.FreeSlot, Color.white },
        { SimItemAffinityTypes.Past, new Color(1f, 0.85f, 0.65f) },
        { SimItemAffinityTypes.Present, new Color(0.7f, 1f, 0.75f) },
        { SimItemAffinityTypes.Future, new Color(0.7f, 0.85f, 1f) },
        { SimItemAffinityTypes.Space, new Color(0.85f, 0.7f, 1f) },
        { SimItemAffinityTypes.Void, new Color(1f, 0.7f, 0.75f) },
    };

    // NGUI colour tags, for affinity names inside localised text.
    public static readonly Dictionary<SimItemAffinityTypes, string> textColorPerAffinity = new Dictionary<SimItemAffinityTypes, string>
    {
        { SimItemAffinityTypes.None, "[808080]" },
        { SimItemAffinityTypes.FreeSlot, "[808080]" },
        { SimItemAffinityTypes.Past, "[d99940]" },
        { SimItemAffinityTypes.Present, "[4dbf59]" },
        { SimItemAffinityTypes.Future, "[4099e6]" },
        { SimItemAffinityTypes.Space, "[994dd9]" },
        { SimItemAffinityTypes.Void, "[cc334d]" },
    };

    /// <summary>
    /// Only these four data types map to their own kind. Every other value, including one added to
    /// the enum later, falls through to ITEM.
    /// </summary>
    public static AssetItemType GetItemType(SimDataTypes dataType)
    {
        switch (dataType)
        {
            case SimDataTypes.Characters:
                return AssetItemType.CHARACTER;
            case SimDataTypes.Talisman:
                return AssetItemType.TALISMAN;
            case SimDataTypes.Runes:
                return AssetItemType.RUNE;
            case SimDataTypes.Echoes:
                return AssetItemType.ECHO;
            default:
                return AssetItemType.ITEM;
        }
    }
}
