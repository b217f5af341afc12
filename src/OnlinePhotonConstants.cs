/// <summary>
/// The character presentation's tutorial event and localisation keys (each key is its own value).
/// </summary>
public static class OnlinePhotonConstants
{
    public const string TE_CHARACTER_EVOLUTION = "CharacterEvolution";

    public const string CHAR_NEW_TITLE = "CHAR_NEW_TITLE";
    public const string CHAR_NEW_SUB = "CHAR_NEW_SUB";
    public const string CHAR_EVO_TITLE = "CHAR_EVO_TITLE";
    public const string CHAR_EVO_SUB = "CHAR_EVO_SUB";
}
