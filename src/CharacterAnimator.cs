/*
 * Drives a character's Unity Animator, plus any extra animators that mirror it, through ability,
 * hit, death, revive, intro and interaction animations, and relays animation events to listeners.
 * Playing an ability sets a trigger on the animators and records which layer to watch. Update then
 * polls that layer, and each state change runs OnStateChanged, which resets speed, reads the
 * state's tags and fires callbacks; on reaching idle it either plays the next queued interaction
 * animation or stops animating. A static map from ability animation to layer is shared by every
 * instance, and Awake also builds a clip lookup from the override controller. Speed helpers,
 * freezing and stun alter playback, while DOTween tweens move the transform toward targets and
 * back to the stored default pose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lornetro;
using online.common.services.photon;

public partial class CharacterAnimator : MonoBehaviour {
	/// <summary>
	/// Values passed to OnAnimEvent, which dispatches DeathEnd and NextIdle to their matching
	/// callbacks.
	/// </summary>
	public enum StateEventTypes {
		DeathEnd,
		NextIdle
	}

	/// <summary>
	/// Awake appends this inspector-set animator to additionalAnimators, so it receives the same
	/// triggers and parameters as the main animator.
	/// </summary>
	public Animator additionalAnimator;
	/// <summary>
	/// Animators that mirror the main one. Most setters skip entries that are not active and
	/// enabled, but the Play calls in Awake and PlayAbilityAnimation reach every entry.
	/// </summary>
	[SerializeField]
	private List<Animator> additionalAnimators = new List<Animator>();

	public const string OnHitEventName = "OnHit";

	public const string HIT = "Hit";
	public const string HIT_TYPE = "Hit_Type";
	public const string IDLE_TYPE = "Idle_Type";
	public const string IDLE_WOUNDED_TYPE = "Idle_Wounded_Type";
	public const string IDLE_NORMAL_TYPE = "Idle_Normal_Type";
	public const string CHARGEUP = "ChargeUp";
	public const string DEATH = "Death";
    public const string REVIVE = "Revive";
	public const string SWAP = "Swap";
	public const string FORCE_EXIT = "ForceExit";
	public const string CHANNEL = "Channel";
	public const string RUNIN = "Run_In";
	public const string RUNOUT = "Run_Out";
	public const string BUFF = "Buff_01";
	public const string VICTORY = "Victory_buff";
    public const string INTRO = "Intro";
	public const string IDLE_STATE_TAG = "idle";
	public const string IDLE_STATE_NAME = "idle";
	public const string DEFAULT_STATE_NAME = "default";
	public const string INTERACTION_TYPE = "Interaction_Number";
	public const string INTERACTION_BLEND = "Interact_Blend";
	public const float WOUNDED_HEALTH_THRESHOLD = 0.3f;
	/// <summary>
	/// Besides the freeze delay, this value serves as the minimum length and minimum speed ratio in
	/// the speed helpers, the turn duration in TweenToTarget, and a shake duration.
	/// </summary>
	public const float FREEZE_DELAY_IN_SEC = 0.1f;
	public const float STUN_TRANSITION_TIME = 0.2f;
	public const float SPECIAL_ANIM_MAX_WAIT = 5.0f;
    /// <summary>
    /// Update force-exits an input-tagged state after this many seconds without a state change, and
    /// an antic-tagged state after ANTIC_TIME_MAX.
    /// </summary>
    public const float INPUT_TIME_MAX = 5.0f;
    public const float ANTIC_TIME_MAX = 30.0f;

	/// <summary>
	/// Fills the shared map before first use. ResetStaticVariables rebuilds a new dictionary with
	/// the same entries.
	/// </summary>
	static CharacterAnimator() {
		animationToLayerMap = new Dictionary<AbilityAnimation, Layer>() {
			{AbilityAnimation.Attack_single_01, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_single_02, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_single_03, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_single_04, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_multiple_01, Layer.ATTACK_MULTIPLE},
			{AbilityAnimation.Cast_01, Layer.CASTS},
			{AbilityAnimation.Cast_02, Layer.CASTS},
			{AbilityAnimation.Buff_01, Layer.BUFF_DEBUFF},
			{AbilityAnimation.Victory_buff, Layer.BUFF_DEBUFF},
			{AbilityAnimation.Debuff_01, Layer.BUFF_DEBUFF},
			{AbilityAnimation.Special_01, Layer.ATTACK_SPECIAL},
			{AbilityAnimation.Special_02, Layer.ATTACK_SPECIAL},
			{AbilityAnimation.BossIntro, Layer.BASE},
		};
	}

	/// <summary>
	/// Replaces the shared dictionary instance with a fresh one holding the same entries as the
	/// static constructor.
	/// </summary>
	public static void ResetStaticVariables()
	{
		animationToLayerMap = new Dictionary<AbilityAnimation, Layer>() {
			{AbilityAnimation.Attack_single_01, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_single_02, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_single_03, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_single_04, Layer.ATTACK_SINGLE},
			{AbilityAnimation.Attack_multiple_01, Layer.ATTACK_MULTIPLE},
			{AbilityAnimation.Cast_01, Layer.CASTS},
			{AbilityAnimation.Cast_02, Layer.CASTS},
			{AbilityAnimation.Buff_01, Layer.BUFF_DEBUFF},
			{AbilityAnimation.Victory_buff, Layer.BUFF_DEBUFF},
			{AbilityAnimation.Debuff_01, Layer.BUFF_DEBUFF},
			{AbilityAnimation.Special_01, Layer.ATTACK_SPECIAL},
			{AbilityAnimation.Special_02, Layer.ATTACK_SPECIAL},
			{AbilityAnimation.BossIntro, Layer.BASE},
		};
	}

	/// <summary>
	/// Any animation not listed in the map yields Layer.INVALID.
	/// </summary>
	public static Layer GetLayerForAnimation(AbilityAnimation animation) {
		Layer layer = Layer.INVALID;
		if (!animationToLayerMap.TryGetValue(animation, out layer)) {
			return Layer.INVALID;
		}
		return layer;
	}

	/// <summary>
	/// Unlisted interaction types fall back to 0, the same value as RAPID_TAP_POWERUP.
	/// </summary>
	public static int GetInteractionAnimationType(InteractionType interactionType) {
		switch(interactionType) {
			case InteractionType.RAPID_TAP_POWERUP:
				return 0;
			case InteractionType.TAP_SUCCESSIVE_FIXED:
				return 1;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Pairs an override controller's original clip (Key) with its replacement (Value);
	/// GetLengthForAnimation prefers the replacement.
	/// </summary>
	private class AnimClipContainer
	{
		public AnimationClip animation;
		public AnimationClip animationOverride;
	}

	/// <summary>
	/// Default animation type.
	/// </summary>
	private const int DefaultAnimationType = 0;

	#region fields

	/// <summary>
	/// Layer index polled by Update and the speed helpers. It is -1 while not animating, and
	/// GetAnimLength returns 0 in that case.
	/// </summary>
	private int currentLayer;
	private string currentLayerName;

	public Animator animator;
	/// <summary>
	/// Last state seen on currentLayer. Update compares its fullPathHash with the live state to
	/// detect a change.
	/// </summary>
	private AnimatorStateInfo currentState;
	/// <summary>
	/// Time.time of the last detected state change, which the input and antic timeouts measure
	/// from.
	/// </summary>
	private float lastStateChange = 0.0f;

	/// <summary>
	/// Pose captured by StoreDefaultPosition. Recovery and TweenToOrigin tween back to it.
	/// </summary>
	private Vector3 defaultPos;
	private Quaternion defaultRot;

	private bool isStunned = false;
	private bool isFrozen = false;
	private bool isAnimating = false;
	/// <summary>
	/// isAntic and isInput are re-read from the tags of each new state in OnStateChanged.
	/// </summary>
	private bool isAntic = false;
    private bool isInput = false;
	private bool isInteraction = false;
    private bool isExitFromInteractComplete = false;
	/// <summary>
	/// While true, every state change restores speed 1. Each speed helper sets it from its
	/// argument.
	/// </summary>
	private bool resetSpeedOnStateChange;

	/// <summary>
	/// Interaction animations waiting to play, one per return to idle while isInteraction is set.
	/// StopAnimating discards any that remain.
	/// </summary>
	private Queue<AbilityAnimationContainer> queuedAbilityAnimation = new Queue<AbilityAnimationContainer>();
	/// <summary>
	/// Maps each hit event's time within the current clip to its 1-based order. It is rebuilt per
	/// interaction state by GetOnHitEventsFromCurrentClip.
	/// </summary>
	private Dictionary<float, int> currentHitEventOrderMap = null;
	private int currentHitEventsCount = 0;
	/// <summary>
	/// OnMove and OnFaceTarget set these flags; if either is set, StopAnimating tweens the
	/// character back to its default pose.
	/// </summary>
	public bool movedFromOrigin = false;
	public bool facingTarget = false;

    /// <summary>
    /// Keyed by the original clip's name with ordinal comparison, so lookups are case-sensitive.
    /// </summary>
    private readonly IDictionary<string, AnimClipContainer> _animClipsByName = new Dictionary<string, AnimClipContainer>(StringComparer.Ordinal);
	/// <summary>
	/// Layer index to the ability animation names assigned to it, grouped from the static map.
	/// </summary>
	private readonly IDictionary<int, IList<string>> _animationsByLayer = new Dictionary<int, IList<string>>();

	#endregion

	#region properties

	/// <summary>
	/// DelayedFreeze waits on this while an ability plays on the special layer.
	/// </summary>
	public bool IsAnimatingSpecial { get {return currentLayer == (int)Layer.ATTACK_SPECIAL;} }
	public bool IsAnimating { get { return isAnimating; } }
	public bool IsInteraction { get { return isInteraction; } }
	public bool IsStunned { get { return isStunned; } }
	public bool IsFrozen { get { return isFrozen; } }

	/// <summary>
	/// Invoked once on the next state change and then cleared. A handler that registers a new
	/// callback from inside itself loses it, because the field is nulled after the call.
	/// </summary>
	public Action OnStateChangedSingle { get; set; }
	public Action OnStateChangedInteraction { get; set; }
	public Action OnInteractionAnimation { get; set; }
	public Action OnEnterAntic { get; set; }
    public Action OnEnterInput { get; set; }
	public Action OnEnterRecover { get; set; }
	public Action OnStopAnimating { get; set; }
	public Action OnDeathEnd { get; set; }
	public Action OnNextIdle { get; set; }
	/// <summary>
	/// Arguments are the event's int parameter, its hit order, the total hit count in the clip, and
	/// the number of queued animations still waiting.
	/// </summary>
	public Action<int, int, int, int> OnHitEvent { get; set; }
	public Action<float> OnMoveEvent { get; set; }
	public Action<float> OnRecoverEvent { get; set; }
    public Action OnDeathEvent { get; set; }
	public Action<float> OnFaceTargetEvent { get; set; }
    public Action OnReviveEvent { get; set; }
    public Action<string> OnEffectStartEvent { get; set; }
    public Action<string> OnEffectStopEvent { get; set; }

    public bool hasAbilityAnimQueued { get { return queuedAbilityAnimation.Count > 0; } }
	/// <summary>
	/// The hit count is only recomputed on interaction state changes, so outside interactions this
	/// reflects the last interaction clip.
	/// </summary>
	public bool CurrentHasHitEvents { get { return currentHitEventsCount > 0; } }

	#endregion

	//=========================================================================
	// Initialization
	//=========================================================================

	void Awake() {
		// Replaces any inspector value with the Animator on this GameObject; SetAnimatorComponent
		// can swap it later.
		animator = GetComponent<Animator>();
		currentHitEventOrderMap = new Dictionary<float, int>();

		// Added before the Play calls below, so this animator also gets the random start offset.
		if (additionalAnimator != null) {
			additionalAnimators.Add(additionalAnimator);
		}

		SetNormalIdleType(0.0f);

		// A random normalized start time keeps characters sharing a controller from idling in
		// lockstep.
		var idleOffset = UnityEngine.Random.value;
		animator.Play(AuthenticatePhotonClientResponse.StopAllConnections("", 5654), 0, idleOffset);
		additionalAnimators.ForEach(x => x.Play(AuthenticatePhotonClientResponse.StopAllConnections("", 9603), 0, idleOffset));

		// build animation dictionary
		var overrideAnimator = (AnimatorOverrideController)animator.runtimeAnimatorController;
		// The cast on the line above throws if the runtime controller is not an
		// AnimatorOverrideController. The list is sized to overridesCount and filled by
		// GetOverrides.
		var overrideAnimations = new List<KeyValuePair<AnimationClip, AnimationClip>>(overrideAnimator.overridesCount); 
		overrideAnimator.GetOverrides(overrideAnimations);
		foreach (var overrideAnimation in overrideAnimations) {
            var container = new AnimClipContainer() { animation = overrideAnimation.Key, animationOverride = overrideAnimation.Value };
			var keyStr = overrideAnimation.Key.name;
			// The indexer is used rather than Add, so a duplicate clip name keeps the last pair
			// instead of throwing.
			_animClipsByName[keyStr] = container;
		}

		// Groups the static map's names by layer; for example, ATTACK_SINGLE collects four names.
		foreach (var animation in animationToLayerMap) {
			IList<string> animationsList;
			if (!_animationsByLayer.TryGetValue((int) animation.Value, out animationsList)) {
				animationsList = new List<string>();
				_animationsByLayer[(int) animation.Value] = animationsList;
			}

			var animationString = ReflectionCache.Instance.EnumToString(animation.Key);
			animationsList.Add(animationString);
		}
	}

    public void SetAnimatorComponent(Animator targetAnimatorComponent)
    {
        // Only the main animator changes. The extra animators and the clip lookup built in Awake
        // stay as they were.
        animator = targetAnimatorComponent;
    }

	/// <summary>
	/// Must run before any recovery or TweenToOrigin call; until then those tweens target
	/// default-valued fields.
	/// </summary>
	public void StoreDefaultPosition() {
		defaultPos = transform.position;
		defaultRot = transform.rotation;
	}

	public string GetCurrentLayerName() {
		var currentLayerName = ReflectionCache.Instance.EnumToString((Layer)currentLayer);
		return currentLayerName;
	}

	public bool IsIdleState() {
		// True when the current state matches one looked-up tag or either of two looked-up state
		// names.
		return currentState.IsTag(AuthenticatePhotonClientResponse.StopAllConnections("", 9835)) || currentState.IsName(AuthenticatePhotonClientResponse.StopAllConnections("", 9108)) || currentState.IsName(AuthenticatePhotonClientResponse.StopAllConnections("", 6645));
	}

	public float GetAnimLength() {
		// Returns the current state's length times animator speed; for example, a 2 s state at
		// speed 0.5 returns 1. An infinite length is replaced by 4.
		if (currentLayer < 0) { return 0f; }
		var length = animator.GetCurrentAnimatorStateInfo(currentLayer).length * animator.speed;
		if (length >= float.MaxValue) { 
			length = 4f; 
		}
		return length;
	}

	/// <summary>
	/// Uses clip lengths from the override controller, ignoring animator speed. Returns 0 when the
	/// name is unknown or both clips are null.
	/// </summary>
	public float GetLengthForAnimation(AbilityAnimation abilityAnimation) {
		var animationStr = ReflectionCache.Instance.EnumToString(abilityAnimation);
		AnimClipContainer container;
		if (!_animClipsByName.TryGetValue(animationStr, out container)) {
			return 0f;
		}

		if (container.animationOverride != null) {
			return container.animationOverride.length;
		} else if (container.animation != null) {
			return container.animation.length;
		}

		return 0f;
	}



	//=========================================================================
	//	Animation Application Logic
	//=========================================================================

	public void AdjustSpeed(float newSpeed, bool applyToAdditionalAnimators = true) {
		// Extras copy the new speed only if they are active and enabled, so inactive ones keep
		// their old speed.
		animator.speed = newSpeed;
		if(applyToAdditionalAnimators) {
			foreach(Animator extra in additionalAnimators) {
				if(extra.isActiveAndEnabled) {
					extra.speed = animator.speed;
				}
			}
		}
	}

	/// <summary>
	/// Slows the current state so it spans the given length; it never speeds it up because the
	/// ratio is clamped to 0.1–1. For a 2 s state, length 4 gives 0.5, length 1 gives 2 clamped to
	/// 1, and length 0 is raised to 0.1, giving 20 clamped to 1.
	/// </summary>
	public void AdjustSpeedByLength(float length, bool resetSpeedOnStateChange = true) {
		var animatorStateInfo = animator.GetCurrentAnimatorStateInfo(currentLayer);
		length = Mathf.Max(CharacterAnimator.FREEZE_DELAY_IN_SEC, length);
		float newSpeedRatio = Mathf.Clamp(animatorStateInfo.length / length, CharacterAnimator.FREEZE_DELAY_IN_SEC, 1);
		AdjustSpeed(newSpeedRatio, true);
		this.resetSpeedOnStateChange = resetSpeedOnStateChange;
	}

	/// <summary>
	/// Same as AdjustSpeedByLength, but only for the unplayed remainder. A 2 s state at
	/// normalizedTime 0.5 with length 4 leaves 1 s of animation over 2 s, giving 0.5. At
	/// normalizedTime 1 or later the remainder is 0, so the ratio clamps to 0.1.
	/// </summary>
	public void AdjustSpeedForRestOfAnim(float length, bool resetSpeedOnStateChange = true) {
		AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(currentLayer);
		float curNormalized = Mathf.Clamp01(animatorStateInfo.normalizedTime);
		length *= 1 - curNormalized;
		length = Mathf.Max(CharacterAnimator.FREEZE_DELAY_IN_SEC, length);
		float adjustedTotalAnimationTime = animatorStateInfo.length * (1 - curNormalized);
		float newSpeedRatio = Mathf.Clamp(adjustedTotalAnimationTime / length, CharacterAnimator.FREEZE_DELAY_IN_SEC, 1);
		AdjustSpeed(newSpeedRatio, true);
		this.resetSpeedOnStateChange = resetSpeedOnStateChange;
	}

	/// <summary>
	/// Called from Update when the live state's hash differs from currentState.
	/// </summary>
	void OnStateChanged(AnimatorStateInfo state) {
		currentState = state;
		lastStateChange = Time.time;
		// Speed is also restored when the animator is paused at zero or below. The flag is not
		// cleared here, so it keeps resetting speed on later changes until a speed helper sets it
		// false.
		if(resetSpeedOnStateChange || animator.speed <= 0) {
			AdjustSpeed(1f, true);
		}

		// An untagged state clears both flags, which also ends the Update timeouts.
		isAntic = state.IsTag(AuthenticatePhotonClientResponse.StopAllConnections("", 8692));
        isInput = state.IsTag(AuthenticatePhotonClientResponse.StopAllConnections("", 5826));

		if(OnStateChangedSingle != null) {
			OnStateChangedSingle();
			OnStateChangedSingle = null;
		}

		// Only during interactions: hits are recounted for the new clip before any callback runs,
		// and in an antic state OnInteractionAnimation fires before OnEnterAntic.
		if(isInteraction) {
			// track hit events
			GetOnHitEventsFromCurrentClip();

			if(OnStateChangedInteraction != null) { OnStateChangedInteraction(); }

			if(isAntic) {
				if(OnInteractionAnimation != null) {
					OnInteractionAnimation();
				}
				if(OnEnterAntic != null) { OnEnterAntic(); }
			}

			if(isInput) {
				if(OnEnterInput != null) { OnEnterInput(); }
			}
		}

		// PlayAbilityAnimation calls StartAnimating, so a dequeued animation keeps isAnimating
		// set. Otherwise the move and face callbacks are dropped before stopping, so they do not
		// carry into the next ability.
		if(IsIdleState()) {
			if(isInteraction && queuedAbilityAnimation.Count > 0) {
				var container = queuedAbilityAnimation.Dequeue();
				// The queued target is handed to the VisualPlayerAgent on this GameObject before
				// its animation plays.
				var agent = GetComponent<VisualPlayerAgent>();

				agent.SetTarget(container.animationTarget);

				PlayAbilityAnimation(container.animationType);
			} else {
				OnMoveEvent = null;
				OnFaceTargetEvent = null;

				StopAnimating();
			}
		}
	}

	void Update()
	{
		// Polls only while an ability is tracked. While frozen, speed 0 is left alone.
		if (isAnimating) {
			if(animator.speed <= 0 && !isFrozen) {
				AdjustSpeed(1f, true);
				return;
			}

			// Both timeouts reset lastStateChange, so ForceExit is not re-sent every frame while
			// the exit trigger takes effect. Passing false records that the interaction did not
			// complete.
			float t = Time.time - lastStateChange;
			if (isInput && t > INPUT_TIME_MAX) {
				lastStateChange = Time.time;
				ForceExit(false);
				return;
			}

			if (isAntic && t > ANTIC_TIME_MAX) {
				lastStateChange = Time.time;
				ForceExit(false);
				return;
			}

			// currentLayer must be a valid index here; StopAnimating sets it to -1 together with
			// clearing isAnimating.
			var state = animator.GetCurrentAnimatorStateInfo(currentLayer);
			if (currentState.fullPathHash != state.fullPathHash) {
				OnStateChanged(state);
			}
		}
	}

	/// <summary>
	/// Reads the first clip on the current layer. Events at 0.2 and 0.5 with the matching function
	/// name give {0.2:1, 0.5:2} and a count of 2. Two events at the same time share one key, which
	/// holds the later order.
	/// </summary>
	void GetOnHitEventsFromCurrentClip() {
		currentHitEventOrderMap.Clear();
		currentHitEventsCount = 0;

		// With no clip playing, the map stays empty and the count stays 0.
		if(animator.GetCurrentAnimatorClipInfo(currentLayer).Length == 0) {
			return;
		}
		AnimatorClipInfo clipInfo = animator.GetCurrentAnimatorClipInfo(currentLayer)[0];

		AnimationEvent[] events = clipInfo.clip.events;
		for(int i = 0; i < events.Length; i++) {
			if(string.Equals(events[i].functionName, AuthenticatePhotonClientResponse.StopAllConnections("", 8943), System.StringComparison.Ordinal)) {
				// The compound assignment increments the count and stores the new value as this
				// event's order.
				currentHitEventOrderMap[events[i].time] = currentHitEventsCount += 1;
			}
		}
	}

	/// <summary>
	/// Snapshots the layer's current state, so Update reports a change only once the animator
	/// actually leaves it.
	/// </summary>
	void StartAnimating(int layer = 4) {
		isAnimating = true;
		isExitFromInteractComplete = false;
		currentLayer = layer;
		currentLayerName = GetCurrentLayerName();
		currentState = animator.GetCurrentAnimatorStateInfo(currentLayer);
	}

	/// <summary>
	/// Resets all tracking, notifies OnStopAnimating, then tweens back to the default pose if the
	/// character moved or turned.
	/// </summary>
	void StopAnimating() {
		if(queuedAbilityAnimation.Count > 0) {
			queuedAbilityAnimation.Clear();
		}

		isAnimating = false;
		isInteraction = false;
		currentLayer = -1;
		currentLayerName = GetCurrentLayerName();

		if(OnStopAnimating != null) { OnStopAnimating(); }

		if(movedFromOrigin || facingTarget) {
			OnRecoverImp(0.33f);
		}
	}

	public void PlayAbilityAnimation(AbilityAnimation animationType) {
		// If the name lookup yields nothing, the error is logged and the Attack_single_01 name is
		// used, but the layer still comes from the requested animationType.
		if(animationType == AbilityAnimation.INVALID) { return; }

		var animation = ReflectionCache.Instance.EnumToString(animationType);

		if (String.IsNullOrEmpty(animation)) {
			GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 7786));
			animation = Enum.GetName(typeof(AbilityAnimation), AbilityAnimation.Attack_single_01);
		}

		var layer = GetLayerForAnimation(animationType);
		PlayAbilityAnimation(animation, (int)layer);

		// Sound effects play only when a VisualPlayerAgent is present.
		var agent = GetComponent<VisualPlayerAgent>();
		if (agent != null) {
		agent.PlayAnimationSFX(animationType);
		}
	}

	/// <summary>
	/// First plays a looked-up state on layer index 7 on every animator, then sets the trigger
	/// named by animation; StartAnimating then tracks the given layer, which can differ from 7.
	/// </summary>
	public void PlayAbilityAnimation(string animation, int layer = 4) {
        animator.Play(AuthenticatePhotonClientResponse.StopAllConnections("", 8538), 7);
        additionalAnimators.ForEach(x => x.Play(AuthenticatePhotonClientResponse.StopAllConnections("", 9004), 7));

		animator.SetTrigger(animation);

        // Only for one looked-up animation name, a looked-up bool is cleared on the main animator.
        if (animation == AuthenticatePhotonClientResponse.StopAllConnections("", 7108))
        {
            animator.SetBool(AuthenticatePhotonClientResponse.StopAllConnections("", 7846), false);
        }

		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetTrigger(animation);
			}
		}

		StartAnimating(layer);
	}

	/// <summary>
	/// Consumed in OnStateChanged each time the character returns to idle during an interaction.
	/// </summary>
	public void QueueInteractionAnimation(EventBehaviourScriptableObject ebso, VisualPlayerAgent targetAgent) {
		if(ebso.playbackType != EventBehaviourScriptableObject.EventPlaybackType.NO_INTERACTION_ANIMATION) {
			var container = new AbilityAnimationContainer();
			container.animationType = ebso.animationType;
			container.animationTarget = targetAgent;
			queuedAbilityAnimation.Enqueue(container);
		}
	}

	public void SetInteractionType(InteractionType interactionType) {
		animator.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 9087), GetInteractionAnimationType(interactionType));
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 5206), CharacterAnimator.GetInteractionAnimationType(interactionType));
			}
		}
	}

	/// <summary>
	/// Doubles the input, so 0–1 becomes 0–2. Smoothing moves a third of the way from the main
	/// animator's previous value: previous 0 and input 0.6 give 1.2, then 0.4. Extras receive that
	/// same smoothed value.
	/// </summary>
	public void SetInteractionBlend(float result, bool smooth = true) {
		result *= 2f;
		if(smooth) {
			float prevResult = animator.GetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 8100));
			result = prevResult + (result - prevResult)/3f;
		}
		animator.SetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 6453), result);
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 7265), result);
			}
		}
	}

	/// <summary>
	/// Non-heroes and alternate deaths get variant 1, heroes get 0. No layer tracking starts here;
	/// PlayDeathAnim does that on layer 8.
	/// </summary>
	public void Die(SimPlayerAgent agent, bool playAlternateDeath = false) {
		if(agent.agentType != SimAgentTypes.Hero || playAlternateDeath) {
			animator.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 9514), 1);
		} else {
			animator.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 6096), 0);
		}
		DieHelper();
	}

	/// <summary>
	/// Chooses the variant from the agent type alone, with no alternate option.
	/// </summary>
	public void Die(SimAgentTypes agentType) {
		if(agentType == SimAgentTypes.Hero) {
			animator.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 6450), 0);
		} else {
			animator.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 5799), 1);
		}
		DieHelper();
	}

    /// <summary>
    /// Only begins tracking layer 8; no trigger is set.
    /// </summary>
    public void PlayDeathAnim()
    {
        StartAnimating(8);
    }


	/// <summary>
	/// Sets the death trigger on the main animator and on each enabled extra.
	/// </summary>
	void DieHelper() {
        animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7128));
		for (int i = 0; i < additionalAnimators.Count; i++) {
			Animator extra = additionalAnimators[i];
			if(extra.isActiveAndEnabled) {
				extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 6883));
			}
		}


	}

    public void Revive()
    {       
        // revive 
        StartAnimating(8);
        animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 5198));
        foreach(Animator extra in additionalAnimators) {
            if(extra.isActiveAndEnabled) {
                extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 6938));
            }
        }
        if (OnReviveEvent != null){
            OnReviveEvent();
        }
    }

	public void RunInOut(bool isRunIn) { 
      if (isRunIn) {
		    animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 9373));
		    foreach(Animator extra in additionalAnimators) {
			    if(extra.isActiveAndEnabled) {
				    extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 6822));
			    }
		    }
        }
        else {
            animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 9107));
		    foreach(Animator extra in additionalAnimators) {
			    if(extra.isActiveAndEnabled) {
				    extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 8329));
			    }
		    }
        }
  }

	public void Hit(int type = 0) {
		// Type 10 picks 0 or 1 at random, since the integer Range excludes its maximum. The
		// integer is set before the trigger so the transition reads the new value.
		if(type == 10) {
			type = UnityEngine.Random.Range(0, 2);
		}
		animator.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 5030), type);
		animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 8333));

		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
                extra.SetInteger(AuthenticatePhotonClientResponse.StopAllConnections("", 9553), type);
				extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 8720));
			}
		}
	}

    public void TriggerTransform()
    {
        // Sets the trigger on the main animator only.
        animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 5336));
    }

	/// <summary>
	/// Blends from the opposite end to idleEnd over time seconds; idleEnd 1 runs from 0 to 1. The
	/// final call lands exactly on idleEnd, even if the last frame overshot.
	/// </summary>
	public IEnumerator LerpIdleType(float idleEnd, float time) {
		float idleBegin = (1f - idleEnd);
		float elapsedTime = 0f;
		while(elapsedTime <= time) {
			SetIdleType(Mathf.Lerp(idleBegin, idleEnd, elapsedTime/time));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		SetIdleType(idleEnd);
	}

	public void SetIdleType(float healthNormalized = 0) {
		// Each animator is written only if it is active and enabled.
		if(animator.isActiveAndEnabled) {
			animator.SetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 8818), healthNormalized);
		} 
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 7061), healthNormalized);
			}
		}
    }

	public void SetNormalIdleType(float idle) {
        // Skipped until the animator is initialized, and extras are never updated here.
        if (animator && animator.isInitialized) {
		    animator.SetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 5080), idle);
        }
	}

	/// <summary>
	/// Sets the swap trigger on the main animator and on each enabled extra.
	/// </summary>
	public void Swap() {
		animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 8481));
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7589));
			}
		}
	}

    public void Intro(SimAgentTypes agentType) {
        // Heroes get one trigger plus a bool set true; other agents get a different trigger.
        // Extras receive the trigger matching their branch.
        if(agentType == SimAgentTypes.Hero) {
		    animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7430));
            animator.SetBool(AuthenticatePhotonClientResponse.StopAllConnections("", 8449), true);
            foreach(Animator extra in additionalAnimators) {
			    if(extra.isActiveAndEnabled) {
				    extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7562));
                }
            }
        } else {
            animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 9586));
            foreach(Animator extra in additionalAnimators) {
			    if(extra.isActiveAndEnabled) {
				    extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 6556));
                }
            }
        }
	}

	public void SetFrozen(bool doFreeze) {
		// Acts only on a change of state. Freezing sets speed 0, which Update then leaves alone;
		// unfreezing restores speed 1 and sends the return-from-hit trigger.
		if(isFrozen != doFreeze) {
			isFrozen = doFreeze;
			if(isFrozen) {
				AdjustSpeed(0f, true); 
			} else {
				AdjustSpeed(1, true);
				ReturnFromHit();
			}
		}
	}

	public void SetStun(bool doStun) {
		// A change starts a lerp coroutine, which only works while the GameObject is active in the
		// hierarchy. A repeated value sets the parameter directly, so calling again with the same
		// value applies a change that was skipped while inactive.
		if(isStunned != doStun) {
			isStunned = doStun;
			if(gameObject.activeInHierarchy) {
				StartCoroutine(LerpIdleType(isStunned ? 1f : (float)DefaultAnimationType, STUN_TRANSITION_TIME));
			}
		} else {
			SetIdleType(isStunned ? 1f : (float)DefaultAnimationType);
		}
	}

	/// <summary>
	/// During a special ability, waits until it ends, animation stops, or the wait limit passes.
	/// Otherwise waits 0.1 s before freezing.
	/// </summary>
	public IEnumerator DelayedFreeze() {
		if(IsAnimatingSpecial) {
			float elapsedTime = 0f;
			float dt = Time.deltaTime;
			
			while(IsAnimatingSpecial && isAnimating && elapsedTime < SPECIAL_ANIM_MAX_WAIT) {
				elapsedTime += dt;
				yield return null;
			}
		} else {
			yield return new WaitForSeconds(FREEZE_DELAY_IN_SEC);
		}
		SetFrozen(true);
	}

	public IEnumerator ResetTrigger() {
		// Waiting until the end of the frame lets the animator consume the trigger first. Clearing
		// it afterward stops it from firing on a later transition.
		yield return new WaitForEndOfFrame();
		animator.ResetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 5882));
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.ResetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 6464));
			}
		}
	}

	public void ForceExit(bool interactionComplete = true) {
        // Records whether the interaction completed. The trigger is set on all animators, and a
        // reset is scheduled for the end of the frame.
        isExitFromInteractComplete = interactionComplete;
        
		animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7701));
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 8471));
			}
		}
		StartCoroutine(ResetTrigger());
	}

	public void ReturnFromHit() {
		// Any pending trigger is cleared before the return trigger is set, so the two cannot both
		// be pending.
		animator.ResetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7065));
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.ResetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7669));
			}
		}
		animator.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 9350));
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.SetTrigger(AuthenticatePhotonClientResponse.StopAllConnections("", 7840));
			}
		}
	}

	public void OnHit(AnimationEvent value) {
		int hitOrderValue = DefaultAnimationType;
		// On a miss, TryGetValue writes 0, which equals DefaultAnimationType, so events not found
		// in the map report order 0.
		currentHitEventOrderMap.TryGetValue(value.time, out hitOrderValue);

		if(OnHitEvent != null) {
			OnHitEvent(value.intParameter, hitOrderValue, currentHitEventsCount, queuedAbilityAnimation.Count);
		}
	}

	public void OnFaceTarget(float time) {
		if(OnFaceTargetEvent != null) { OnFaceTargetEvent(time); }
		// Marks the character as turned, so StopAnimating will rotate it back.
		facingTarget = true;
	}

	public void OnMove(float time = 0f) {
		if(OnMoveEvent != null) { OnMoveEvent(time); }
		movedFromOrigin = true;
		facingTarget = true;

		var agent = GetComponent<VisualPlayerAgent>();
		var sim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
		// The camera pushes in only for a hero of the local player's faction while the main camera
		// is active.
		if (CameraManager.Instance != null && agent != null && sim != null && agent.GetSimObject().agentType == SimAgentTypes.Hero && agent.simObject.faction == sim.GetLocalPlayerFaction() && CameraManager.Instance.currentCameraType == CameraTypes.Main) {
			CameraManager.Instance.OnPushIn();
		}
	}

	public void OnRecover(float time = 0f) {
        // Entry point for animation events, which forwards to OnRecoverImp.
        OnRecoverImp(time);
	}


	public void OnRecoverImp(float time = 0f) {
		time = 0.33f;
		if(OnRecoverEvent != null) { OnRecoverEvent(time); }
		if(CameraManager.Instance != null && CameraManager.Instance.currentCameraType == CameraTypes.Main) {
			CameraManager.Instance.OnMainCameraReturn(0);
		}
		// When a victory camera is active, the transform is left in place; with no CameraManager,
		// the tween still runs.
		if(CameraManager.Instance == null || (CameraManager.Instance.currentCameraType != CameraTypes.Victory_allies && CameraManager.Instance.currentCameraType != CameraTypes.Victory_enemies)) {
			transform.DOMove(defaultPos, time).SetEase(Ease.Linear);
			transform.DORotate(defaultRot.eulerAngles, time).SetEase(Ease.Linear);
		}

		movedFromOrigin = false;
	}

    public void OnDeath()
    {
        // Raises OnDeathEvent if any listener is registered.
        if (OnDeathEvent != null){
            OnDeathEvent();
        }
    }

	public void OnMainCameraReturn(int transition) {
		// Plays a looked-up state on layer 0 at normalized time 1, its end, on the main animator
		// and each enabled extra, then forwards the transition.
		animator.Play(AuthenticatePhotonClientResponse.StopAllConnections("", 5150), 0, 1f);
		foreach(Animator extra in additionalAnimators) {
			if(extra.isActiveAndEnabled) {
				extra.Play(AuthenticatePhotonClientResponse.StopAllConnections("", 6685), 0, 1f);
			}
		}
        if (CameraManager.Instance != null){
            CameraManager.Instance.OnMainCameraReturn(transition);
        }
	}

    public void OnSecondCamera(int transition){
        CameraManager.Instance.OnSecondCamera(transition);
    }

    public void SwitchCamera(AnimationEvent value) {
        // The string parameter names a second camera. When it does not parse as an integer,
        // including when empty, the first camera is used for both.
        int toCamera = value.intParameter;
        int xlCamera = -1;
        if (!int.TryParse(value.stringParameter, out xlCamera)) {
            xlCamera = toCamera;
        }

        CameraManager.Instance.SwitchToCamera((CameraTypes)toCamera, (CameraTypes)xlCamera);
    }

    public void CamShake(int shake) {
        // Only values 1 to 3 shake; presets 2 and 3 pass STUN_TRANSITION_TIME and
        // FREEZE_DELAY_IN_SEC as the first argument. Any other value does nothing.
        switch (shake) {
            case 1:
                CameraShake.Instance.Activate(0.4f, 1.1f, Vector3.one, Vector3.zero, 6f);
                break;
            case 2:
                CameraShake.Instance.Activate(STUN_TRANSITION_TIME, 0.7f, Vector3.one, Vector3.zero, 8f);
                break;
            case 3:
                CameraShake.Instance.Activate(FREEZE_DELAY_IN_SEC, 0.5f, Vector3.one, Vector3.zero, 8f);
                break;
        }
    }

	public void OnAnimEvent(StateEventTypes eventType) {
		switch(eventType) {
			case StateEventTypes.DeathEnd: {
				// Stops animating first, so OnDeathEnd listeners see isAnimating false and
				// OnStopAnimating has already run.
				StopAnimating();
				if(OnDeathEnd != null) { OnDeathEnd(); }
				break;
			}
			case StateEventTypes.NextIdle: {
				if(OnNextIdle != null) { OnNextIdle(); }
				break;
			}
		}
	}

    public void OnStartEffect(string tag) { 
        // Forwards the clip event's tag to OnEffectStartEvent.
        OnEffectStartEvent(tag);
    }

    public void OnStopEffect(string tag) { 
        OnEffectStopEvent(tag);
    }

	public void StartInteraction() {
		// Must be set before the interaction's states are reached, so OnStateChanged takes its
		// interaction branch and plays queued animations. StopAnimating clears it.
		isInteraction = true;
	}

    public void ForceStartInteraction() {
        // Fires the interaction callback without setting isInteraction.
        if(OnInteractionAnimation != null) {
			OnInteractionAnimation();
		}
    }

	public void AlignToTarget(GameObject target) {
		// Moves onto the target, then 2.5 units along this object's own local back axis, since
		// Translate defaults to self space.
		gameObject.transform.position = target.transform.position;
		gameObject.transform.Translate(Vector3.back * 2.5f);
	}

	public void TweenToTargetUseAnimLength(GameObject target, bool useCurrentStateLength = true) {
		// Uses the length of the current layer-0 state as the tween duration.
		float time = animator.GetCurrentAnimatorStateInfo(0).length;
		TweenToTarget(target, time);
	}

	public void TweenToTarget(GameObject target, float time = 0.1f, float delay = 0f) {
		// Stops 2.5 times the x scale short of the target, along the line from the target to this
		// object. With scale 2, self at (10,0,0) and target at the origin, it ends at (5,0,0). If
		// both share a position, the direction is zero, so no turn happens and the move ends at
		// the target's center.
		float scaleFactor = gameObject.transform.localScale.x;
		float plusScalar = 2.5f * scaleFactor;
		Vector3 targetCenter = target.transform.position;
		Vector3 dirFromTargetToSelf = (transform.position - targetCenter).normalized;
		TweenToFace(-1 * dirFromTargetToSelf, FREEZE_DELAY_IN_SEC);
		transform.DOMove(targetCenter + dirFromTargetToSelf * plusScalar, time).SetEase(Ease.Linear);
	}

	public void TweenToFace(Vector3 dir, float time) {
		// LookRotation needs a non-zero direction, so a zero vector leaves rotation unchanged.
		if(dir.sqrMagnitude != 0f) {
			transform.DORotate(Quaternion.LookRotation(dir).eulerAngles, time).SetEase(Ease.Linear);
		}
	}

	public void TweenToOrigin(float time = 0.1f) {
		// Rotation and position tween back together over the same duration.
		transform.DORotate(defaultRot.eulerAngles, time).SetEase(Ease.Linear);
		transform.DOMove(defaultPos, time).SetEase(Ease.Linear);
	}
}
