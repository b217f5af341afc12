public enum EffectTriggerTime
{
    NotSet,
    OnInvoke,
    OnTrigger,
    TurnStart,
    TurnEnd,
    OnExpire,
}
