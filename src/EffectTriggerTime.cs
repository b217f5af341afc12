// When an effect-triggering behaviour fires.
public static class EffectTriggerTime
{
    /// <summary>
    /// Each value equals its constant's name, so a stored trigger time reads back as the same word.
    /// </summary>
    public const string NotSet = "NotSet";
    public const string OnInvoke = "OnInvoke";
    public const string OnTrigger = "OnTrigger";
    public const string TurnStart = "TurnStart";
    public const string TurnEnd = "TurnEnd";
    public const string OnExpire = "OnExpire";
}
