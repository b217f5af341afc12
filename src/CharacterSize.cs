// Character sizes as the battle visuals compare them: a double-size character is Large or bigger.
public static class CharacterSize
{
    public const CharacterScriptableObject.Size Normal = CharacterScriptableObject.Size.Normal;
    public const CharacterScriptableObject.Size DoubleSize = CharacterScriptableObject.Size.Large;
}
