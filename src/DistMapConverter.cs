/*
 * Asset-menu settings for an asset processor: ranges, accepted image extensions and a target
 * folder, with the constructor choosing Normal RGB mode and canvas-expanding padding.
 */
using UnityEngine;

[CreateAssetMenu]
public class DistMapConverter : AssetProcessor
{
    public int insideRange = 16;

    public int outsideRange = 16;

    public int postProcess;

    public static string[] SUPPORTED_EXTENSIONS = { ".png", ".tga", ".exr" };

    public string relativeTargetFolder = "igk:igk";

    public DistMapConverter()
    {
        this.mode = CCDistanceMapGenerator.RGBMode.Normal;
        this.padMode = PadMode.ExpandCanvas;
    }
}
