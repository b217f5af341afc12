/// <summary>
/// The localisation keys (and substitution tokens) that the game's code names.
/// </summary>
public class StringTable : StringTableBase<StringTable>
{
    /// <summary>
    /// Unlike in StringKeys, these values differ from their names. Text is read through
    /// StringTable.Instance.GetString, since GetString is an instance method of the base and
    /// Instance creates the single table lazily.
    /// </summary>
    public const string OK = "button_ok";
    public const string CLOSE = "button_close";
    public const string GOT_IT = "button_got_it";
    public const string ERROR = "popup_title_error";

    public const string TALISMAN_SLOT_LOCKED = "popup_title_talisman_slot_locked";
    public const string TALISMAN_SLOT_LOCKED_UNLOCK_TIER = "popup_text_talisman_slot_unlock_tier";
    public const string INCREASE_TALISMAN_LEVEL = "popup_title_increase_talisman_level";
    public const string APPRAISE_TO_BE_EQUIPPED = "popup_text_appraise_to_be_equipped";
    public const string NO_TALISMANS_FOUND = "popup_title_no_talismans_found";
    public const string ARTIFACT_COLLECTION_NONE = "popup_text_artifact_collection_none";
    /// <summary>
    /// Unlike the keys around it, this value ends in an underscore, so on its own it is only the
    /// start of a key.
    /// </summary>
    public const string TALISMAN_AFFINITY = "talisman_affinity_";
    public const string TALISMAN_AFFINITY_ERROR = "popup_text_talisman_affinity_error";

    /// <summary>
    /// The brace-wrapped tokens are text to find inside localised strings, not keys to pass to
    /// GetString.
    /// </summary>
    public const string TALISMAN_TIER = "{tier}";
    public const string PLAYER_NAME = "{player_name}";
    public const string START_COLOR_TAG = "{start_color}";
    public const string END_COLOR_TAG = "{end_color}";
}
