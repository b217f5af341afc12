/*
 * Holds four popup key constants, an empty private Init, and ShouldShowPopup, which returns false
 * for every key.
 */
using System;
using Object = System.Object;

public class DebugPopupHelper
{
    public const string SkullQuests = "SQ";
    public const string Rate = "Rate";
    
    public const string BraveNewWorld = "BNW";

    public const string LOL = "LOL";

    public const string PVPRewards = "PVP";

    private void Init(string meta)
    {
        
    }
    public bool ShouldShowPopup(string key)
    {
        return false;
    }
}
