public partial class MaterialsScrollableList
{
    public enum ListType
    {
        ECHO,
        RUNE,
    }

    // Whether the list holds echoes or runes.
    public ListType MaterialType { get; private set; }
}
