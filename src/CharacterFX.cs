/*
 * Holds a character's serializable effect references: visual effects for swap, revive, death and
 * drop, sounds for efforts, hit reactions, victory and intro, and per-animation and tap-sequence
 * sounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lornetro;

[Serializable]
public class CharacterFX
{
    public CFXInfo characterSwapFX;
    public CFXInfo reviveFX;
    public CFXInfo deathFX;
    public CFXInfo dropFX;

    public SFXInfo basicEffortSFX_single;
    public SFXInfo basicEffortSFX_triple;
    public SFXInfo energyEffortSFX;
    public SFXInfo specialEffortSFX;
    public SFXInfo hitReactSFX_light;
    public SFXInfo hitReactSFX_heavy;
    public SFXInfo victorySFX;
    public SFXInfo characterIntroSFX;

    [Serializable]
    public class AnimationSFX
    {
        public CharacterAnimator.AbilityAnimation animationType;
        public SFXInfo animationSFX;
    }
    //key = animation type, Value = animation sfx
    public List<AnimationSFX> animationSoundEffects = new List<AnimationSFX>();
    //All the sounds that should play consecutively over anumber of taps, then repeat last sound until anim ends
    public List<SFXInfo> successiveTapEffects = new List<SFXInfo>();

    /// <summary>
    /// Scans the list in order and returns the sound of the first entry whose animation type
    /// matches, so with duplicates the earliest wins; returns null when nothing matches.
    /// </summary>
    public SFXInfo GetSFXForAnimation (CharacterAnimator.AbilityAnimation animationType)
    {
        AnimationSFX sfx = animationSoundEffects.Find(a => a.animationType == animationType);
        
        if (sfx != null)
        {
            return sfx.animationSFX;
        }

        return null;
    }
}
