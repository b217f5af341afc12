/*
 * Maps the four armor type names to the codes 0 to 3 and back, with default, orange and black
 * aliases pointing at three of them. ToInt returns -1 for any other string, including null, and
 * FromInt returns an empty string for any other code. Only the four named values round-trip.
 */
using online.common.services.photon;

public static class SimArmorType
{
    public const string byNormalReduction = "byNormalReduction";
    public const string byHitCount = "byHitCount";
    public const string bySoakDamage = "bySoakDamage";
    public const string byPassthrough = "byPassthrough";
    /// <summary>
    /// Aliases share their target's code; for example, ToInt(StringOrange) gives 1.
    /// </summary>
    public const string StringDefault = bySoakDamage;
    public const string StringOrange = byHitCount;
    public const string StringBlack = byNormalReduction;

    public static int ToInt(string shieldType)
    {
        switch (shieldType)
        {
            case byNormalReduction:
                return 0;
            case byHitCount:
                return 1;
            case bySoakDamage:
                return 2;
            case byPassthrough:
                return 3;
            default:
                return -1;
        }
    }

    public static string FromInt(int shieldType)
    {
        switch (shieldType)
        {
            case 0:
                return byNormalReduction;
            case 1:
                return byHitCount;
            case 2:
                return bySoakDamage;
            case 3:
                return byPassthrough;
            default:
                return string.Empty;
        }
    }
}
