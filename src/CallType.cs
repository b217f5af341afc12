// The moments of an ability or effect at which its FX package plays effects.
public enum CallType
{
    OnCast,
    OnInvoke,
    OnHitTarget,
    OnHitReaction,
    OnTargetEffected,
    OnTeammateGotHit,
    OnEffectInvoke,
    OnEffectUpdate,
    OnEffectTriggered,
    OnEffectExpire,
}
