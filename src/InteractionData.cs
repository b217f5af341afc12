/*
 * Configuration assets for interactions, stored as Unity ScriptableObjects. The base type holds
 * the anticipation and input window lengths that AbstractInteraction reads through Data for its
 * timing properties. Each subclass adds the tuning one interaction kind needs, such as tap or
 * decay rates, score tier thresholds, swipe directions, repetition timing and effects.
 */
using UnityEngine;
using Lornetro;

/// <summary>
/// With the defaults an interaction runs 0.5 s of anticipation and then 1.0 s of input.
/// AbstractInteraction.TotalTimeLength is therefore 1.5 s, and IsInputTime turns true once
/// ElapsedTime passes 0.5.
/// </summary>
public class InteractionData : ScriptableObject {
	[Tooltip ("The duration of time leading up to input period.")]
	public float anticipationTimeLength = 0.5f;
	[Tooltip ("The duration of the valid input window.")]
	public float inputTimeLength = 1.0f;
}

public class InteractionDataRapidTapPowerup : InteractionData {
	[Tooltip ("The rate per-tap that the score increases (up to 100).")]
	public float powerupRate;
	[Tooltip ("The rate per-second that the score decays.")]
	public float decayRate;
	[Tooltip ("Within InputBlock, when is score within a Tier threshold. Percentage of InputBlock.")]
	public InteractionScoreTierTap scoreTier;
	[Tooltip ("The VFX that signals the player when to tap.")]
	public VFXInfo tapVFX;
	[Tooltip ("The VFX indicator that grows with each tap the player executes.")]
	public VFXInfo indicatorVFX;
	[Tooltip ("The VFX that triggers when the score reaches GOOD tier.")]
	public VFXInfo onTapVFX_GOOD;
	[Tooltip ("The VFX that triggers when the score reaches PERFECT tier.")]
	public VFXInfo onTapVFX_PERFECT;
	[Tooltip ("The audio loop playing during interaction being modified by player's score on eddie")]
	public MultipleAudioSource eddieInteractionAudioLoop;
	[Tooltip ("The audio loop playing during interaction being modified by player's score on ally")]
	public MultipleAudioSource allyInteractionAudioLoop;
	/// <summary>
	/// At the default of 0.35 the indicator starts at 35% of its full particle size, and Range
	/// keeps inspector values within 0 to 1.
	/// </summary>
	[Tooltip ("The start scale of the indicator VFX, as a fraction of the particle's max size.")]
	[Range(0,1)]
	public float indicatorVfxStartScaleNormalized = 0.35f;
	[Tooltip ("The min rate that the camera lerps based on score. (If camera uses this parameter).")]
	public float cameraLerpMinRate = 0.01f;
	[Tooltip ("The max rate that the camera lerps based on score. (If camera uses this parameter).")]
	public float cameraLerpMaxRate = 0.3f;
}

public class InteractionDataRapidTapSuccessive : InteractionData {
	public VFXInfo activeVFX;
	public VFXInfo tapVFX;
}

public class InteractionDataRoulette : InteractionData {
	public float loopTime;
	public InteractionScoreTierRoulette scoreTier;
}

public class InteractionDataRouletteBar : InteractionData {
	public float loopTime;
	public float ease;
	public InteractionScoreTierRouletteBar scoreTier;
}

/// <summary>
/// Each direction's integer value is treated as an angle by AbstractInteraction.IsAngleInLimit,
/// which accepts a swipe within 22.5 degrees of it, or any angle for ANY.
/// </summary>
public class InteractionDataSwipeDirectionalInterval : InteractionData {
	public System.Collections.Generic.List<InteractionSwipeDirection> directions;
	public float repetitionDelay;
	public float inputBlockLength;
	public InteractionScoreTierTap scoreTier;
}

/// <summary>
/// A single target direction, checked the same way as the interval variant's list.
/// </summary>
public class InteractionDataSwipeRapidDirectional : InteractionData {
	public InteractionSwipeDirection direction;
	public float powerupRate;
	public float decayRate;
	public InteractionScoreTierTap scoreTier;
}

/// <summary>
/// This type adds only the swipe direction and uses the base timing.
/// </summary>
public class InteractionDataSwipeRapidSuccessive : InteractionData {
	public InteractionSwipeDirection direction;
}

public class InteractionDataTapSingle : InteractionData {
	[Tooltip ("Within InputTimeLegnth, when is score within a Tier threshold. Percentage of InputTimeLegnth.")]
	public InteractionScoreTierTap scoreTier;
	[Tooltip ("The VFX that signals the player when to tap.")]
	public InteractionVFX tapVFX;
	[Tooltip ("The SFX that signals the player when to tap.")]
	public InteractionSFX tapSFX;
}

/// <summary>
/// The base TotalTimeLength still adds only anticipationTimeLength and inputTimeLength, so
/// repetitionCount, repetitionDelay and inputBlockLength do not change it.
/// </summary>
public class InteractionDataTapSuccessiveFixed : InteractionData {
	[Tooltip ("Replaces Input Time Length! The time per-repetition that input is valid. In seconds.")]
	public float inputBlockLength;
	[Tooltip ("The number of times the interaction is repeated.")]
	public int repetitionCount;
	[Tooltip ("The delay between each input block. In seconds.")]
	public float repetitionDelay;
	[Tooltip ("Within InputBlock, when is score within a Tier threshold. Percentage of InputBlock.")]
	public InteractionScoreTierTap scoreTier;
	[Tooltip ("The VFX that signals the player when to tap.")]
	public InteractionVFX callToActionVFX;
	[Tooltip ("The VFX that plays when player taps within OK range.")]
	public VFXInfo onTapVFX_OK;
	[Tooltip ("The VFX that plays when player taps within GOOD range.")]
	public VFXInfo onTapVFX_GOOD;
	[Tooltip ("The VFX that plays when player taps within PERFECT range.")]
	public VFXInfo onTapVFX_PERFECT;
}
