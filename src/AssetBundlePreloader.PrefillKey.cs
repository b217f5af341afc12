public partial class AssetBundlePreloader {
    // Player pref set once the first battle characters' textures are in the cache.
    private const string PrefillKey = "AssetBundlePreloader.CharacterPrefill";
}
