/// <summary>
/// The moments of an ability or effect at which its visual effects play.
/// </summary>
public enum CallType
{
    OnCast,
    OnInvoke,
    OnHitTarget,
    OnHitReaction,
    OnTeammateGotHit,
    OnTargetEffected,
    OnEffectInvoke,
    OnEffectUpdate,
    OnEffectTriggered,
    OnEffectExpire
}
