using UnityEngine;

// Class: CurrencyOverlayOverride
//
// Put on the currency overlay (by a tutorial) to show set amounts instead of
// the player's own; a negative amount leaves that currency as it is.
//
public class CurrencyOverlayOverride : MonoBehaviour
{
    public long SoftCurrencyOverride = -1;
    public long HardCurrencyOverride = -1;
}
