public partial class MaterialsScrollableList
{
    /// <summary>
    /// Default pool and prefab names, which the inspector may override per list.
    /// </summary>
    [UnityEngine.SerializeField] private string materialPoolName = "InventoryPool";
    [UnityEngine.SerializeField] private string materialPrefabName = "MaterialListElement";
    [UnityEngine.SerializeField] private string materialFillerPrefabName = "FillerListElement";

    public enum ListType
    {
        ECHO,
        RUNE,
    }

    // Whether the list holds echoes or runes.
    public ListType MaterialType { get; private set; }

    /// <summary>
    /// Loads with this list's own pool, element prefab and filler prefab, so callers pass only the
    /// data.
    /// </summary>
    public void LoadList(System.Collections.IList data)
    {
        LoadList(data, materialPoolName, materialPrefabName, materialFillerPrefabName);
    }
}
