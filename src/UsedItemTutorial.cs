public static class UsedItemTutorial {
    // Player pref set once the player has used an item in the tutorial: the main bundles then download first.
    public const string UsedItemPref = "UsedItemTutorial.UsedItem";
}
