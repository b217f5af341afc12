using System.Collections.Generic;

// The fixed names the battle cameras use, by key: Unity's own camera tags by their Unity names; the animator
// parameters and asset names are the game's hidden names and stay their key.
public static class Language
{
    private static readonly Dictionary<string, string> names = new Dictionary<string, string>
    {
        { "MAIN_CAMERA_TAG", "MainCamera" },
        { "ACTIVE_CAMERA_TAG", "MainCamera" },
        { "INACTIVE_CAMERA_TAG", "Untagged" },
    };

    public static string Get(string key)
    {
        string name;
        return names.TryGetValue(key, out name) ? name : key;
    }
}
