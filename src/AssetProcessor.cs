using UnityEngine;

/// <summary>
/// Settings of an editor step that turns source textures into distance maps.
/// </summary>
public abstract class AssetProcessor : ScriptableObject
{
    public enum PadMode
    {
        ExpandCanvas
    }

    public CCDistanceMapGenerator.RGBMode mode;

    public PadMode padMode;
}
