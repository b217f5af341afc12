/// <summary>
/// Tokens of localised strings that stand for currency icons.
/// </summary>
public static class Glyphs
{
    public const string TC_TOWER_MEDAL = "TC_TOWER_MEDAL";
}
