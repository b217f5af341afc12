/*
 * Declares the Feature choices and the inspector-set feature field of this class.
 */
using UnityEngine;

public partial class EnableIfFeatureUnlocked
{
    public enum Feature
    {
        SACRIFICE,
        PVP,
        DUNGEONS,
        BNW
    }

    [SerializeField] private Feature feature;
}
