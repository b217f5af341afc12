/*
 * Holds the data for one queued damage or heal label, set once through the constructor.
 */
using UnityEngine;

public class DamageLabelQueueItem
{
    /// <summary>
    /// Heal and crit default to false when omitted.
    /// </summary>
    public DamageLabelQueueItem(int _damageAmount, string _damageMagnitude, Color _labelColor, bool _isHeal = false, bool _isCrit = false)
    {
        damageAmount = _damageAmount;
        labelColor = _labelColor;
        damageMagnitude = _damageMagnitude;

        isHeal = _isHeal;
        isCrit = _isCrit;
    }

    public int damageAmount;
    public bool isHeal;
    public bool isCrit;
    public Color labelColor;
    public string damageMagnitude;
}
