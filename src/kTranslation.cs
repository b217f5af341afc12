/// <summary>
/// Localisation keys of the battle popups and the character info popup; each key is its own value.
/// </summary>
public static class kTranslation
{
    public const string AutoDefeat_Title_Language_Key       = "AutoDefeat_Title_Language_Key";
    public const string AutoDefeat_Description_Language_Key = "AutoDefeat_Description_Language_Key";
    public const string AutoDefeat_Timer_Language_Key       = "AutoDefeat_Timer_Language_Key";
    public const string AutoDraw_Title_Language_Key         = "AutoDraw_Title_Language_Key";
    public const string AutoDraw_Description_Language_Key   = "AutoDraw_Description_Language_Key";
    public const string Current_Hero_Label                  = "Current_Hero_Label";
    public const string Your_Hero_Label                     = "Your_Hero_Label";
    public const string Friend_Info_Format                  = "Friend_Info_Format";

    // Placeholder in Friend_Info_Format's text (written "{name}") for the friend's name.
    public const string Friend_Info_Name_Token              = "name";
}
