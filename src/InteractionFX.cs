using System;
using GARLETOR;
using UnityEngine;

/// <summary>
/// Base class that represents a hit reaction.
/// </summary>
[Serializable]
public class InteractionFX
{
    /// <summary>
    /// Time (in seconds) from the firing of the fsm event until the
    /// visual effect is actually created in the world.
    /// </summary>
    [Tooltip ("Offset positive/negative from Trigger Event in seconds.")]
    public float triggerOffset = 0;

    public FXTriggerEvent triggerEvent;
    
    /// <summary>
    /// Converts an event representing an animated hit to
    /// the InteractionResultType it occurs at.
    /// </summary>
    /// <param name="vfxTrigger"> The hit event that triggers a hit reaction.</param>
    /// <returns>The hit result event that triggers the vfx associated with a hit.</returns>
    public static Lornetro.InteractionResultType GetResultType(FXTriggerEvent vfxTrigger)
    {
        switch (vfxTrigger)
        {
            case FXTriggerEvent.ON_REACH_GOOD:
                return Lornetro.InteractionResultType.GOOD;
            case FXTriggerEvent.ON_REACH_PERFECT:
                return Lornetro.InteractionResultType.PERFECT;
            case FXTriggerEvent.ON_REACH_OK:
                return Lornetro.InteractionResultType.OK;
        }
        GARLETORDebug.LogError("Attempting to find a result type for an InteractionFX with an unknown event: " + vfxTrigger);
        return Lornetro.InteractionResultType.PERFECT;
    }
    
    /// <summary>
    /// Spawns the visual effect associated with this hit reaction in the game.
    /// </summary>
    /// <param name="interaction"> The hit that is occurring in the game.</param>
    public virtual void FireFX(AbstractInteraction interaction)
    {
    }
};
