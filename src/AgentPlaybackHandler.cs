/*
 * Turns simulation events into on-screen playback for battle agents: each public On* handler
 * resolves visual agents from the event's object ids, then either acts at once, starts a coroutine
 * on unitySim, queues a sequence on the EventPlaybackHandler, or stores a pending record. Pending
 * effect, kicker and armor records sit in static lists until an animation trigger id matches or a
 * flush plays them all. Effect refresh and expiry events are counted and held until RefreshEffects
 * or ExpireEffects opens their gate, and expiry also waits for pending refreshes. Behaviour
 * visuals are kept per target agent and found again by effect instance id for refresh, trigger and
 * expiry. IsDone and HasFinishedPlayback report when the counters and lists are drained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using online.common.services.photon;
using GARLETOR;
using UnityEngine;

public class AgentPlaybackHandler
{
    /// <summary>
    /// Seconds used twice: as the cap on how long InteractionInvoke waits for a boss transform, and
    /// as how long WaitForTransformComplete keeps WaitForTransform set, so the two waits line up.
    /// </summary>
    private const float BossTransformWaitTime = 6f;
    private GameplayScreen gameplayScreen;
    private VisualManager visualManager;
    private TimeShifter timeShifter;
    private InteractionManager interactionManager;
    private BlackUnitySim unitySim;

    /// <summary>
    /// Pending effect or revive visual from OnEffectInvoke or OnHitRevive, played by
    /// TriggerOnEffectInvoke when its animation trigger id comes up or on a full flush; triggered
    /// stops a second play before the list is cleared.
    /// </summary>
    private class EffectInvokePlaybackInfo
    {
        public VisualPlayerAgent source;
        public VisualPlayerAgent target;
        /// <summary>
        /// Compared with the id given to PlaybackAnimationRelatedEffectInvokes; OnTurnStartRefresh
        /// plays records whose id is 0.
        /// </summary>
        public int animationTriggerId;
        public int effectId;
        public int parentBehaviourId;
        public int effectInstanceId;
        public int roundsRemaining;
        /// <summary>
        /// OnHitRevive sets isReviveBuff when its flag is 1 and isRevivePassive when it is 2, so at
        /// most one of the two is true.
        /// </summary>
        public bool isReviveEvent;
        public bool isReviveBuff;
        public bool isRevivePassive;
        public bool triggered;
        public bool isCastBySpecial;
    }

    /// <summary>
    /// Pending text kicker; OnDisplayKicker shows negative trigger ids at once and never queues
    /// them, while UpdateSpecialEnergy queues its kicker with id 0.
    /// </summary>
    private class CustomKickerInvokePlaybackInfo
    {
        public VisualPlayerAgent target;
        public string kickerString;
        public Color kickerColor;
        public int kickerTriggerId;
        public bool triggered;
    }

    /// <summary>
    /// Pending armor bar change; isUpdate picks UpdateArmorBar with a percentage over
    /// ActiveArmorBar with a maximum, and the two flags add a damage kicker and a behaviour
    /// trigger.
    /// </summary>
    private class ArmorPlaybackInfo
    {
        public VisualPlayerAgent target;
        public string armorType;
        public int dmgAmount;
        public int armorPercentage;
        public int armorMax;
        public int parentBehaviourId;
        public int effectInstanceId;
        public int animationTriggerId;
        public bool triggered;
        public bool triggerKicker;
        public bool triggerBehaviour;
        public bool isUpdate;
        /// <summary>
        /// OnArmorActivate never sets these two strings and leaves triggerKicker false, so they
        /// hold values only for records from OnArmorUpdate.
        /// </summary>
        public string dmgTypes = string.Empty;
        public string dmgMag = string.Empty;
    }

    /// <summary>
    /// Shared between InteractionInvoke, which fills it, OnInteractionHit, which hands it to the
    /// damage handler, and OnInteractionResulted, which reads it to spawn completion visuals.
    /// </summary>
    private InteractionPlaybackInfo currentInteraction = new InteractionPlaybackInfo();

    /// <summary>
    /// Static, so every instance shares these; the constructor replaces them with empty
    /// collections, and after ResetStaticVariables most methods here would throw until an instance
    /// is constructed again.
    /// </summary>
    private static Dictionary<VisualPlayerAgent, List<EventBehaviourPlayback>> eventBehaviourPlaybackHandlers;
    private static List<EffectInvokePlaybackInfo> effectInvokePlaybackList;
    private static List<CustomKickerInvokePlaybackInfo> customKickerPlaybackList;
    private static List<ArmorPlaybackInfo> armorDamagePlaybackList;

    /// <summary>
    /// Reset to 0 together with triggerParentActionVFX and triggerTeamHit at the start of each
    /// action or interaction.
    /// </summary>
    public int currentAnimationTriggerId;
    public int turnCounter;
    public bool triggerTeamHit;

    //HPBar damageHandler
    private DamagePlaybackHandler damagePlaybackHandler;

    //Main Handler
    private EventPlaybackHandler eventPlaybackHandler;

    /// <summary>
    /// Cleared by BehaviourInteractionStart and set by BehaviourInteractionComplete only when it
    /// had an eso; InteractionInvoke clears currentInteraction only when it is set.
    /// </summary>
    private bool bInteractionFinishedProcessing;
    private bool disableInput;
    /// <summary>
    /// Start time of the current interaction, used for the elapsed seconds in the on-screen debug
    /// log.
    /// </summary>
    private float startInteractionTime;
    /// <summary>
    /// Set after the first effect invoke of an action that has a positive parent id, so later
    /// invokes of the same action skip the parent visuals.
    /// </summary>
    private bool triggerParentActionVFX;
    /// <summary>
    /// Each counter goes up per queued expire or refresh event and down as its coroutine finishes;
    /// its flag can only be raised while the counter is above zero and is lowered when the counter
    /// reaches zero.
    /// </summary>
    private int expireEffectsCounter;
    private bool expireEffects;
    private int refreshEffectsCounter;
    private bool refreshEffects;

    /// <summary>
    /// Looks up its services through the gameplay service locator and builds its own
    /// DamagePlaybackHandler; a new instance also empties the shared static collections, dropping
    /// records a previous instance left pending.
    /// </summary>
    public AgentPlaybackHandler(EventPlaybackHandler eventPlaybackHandler)
    {
        unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
        gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
        visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
        timeShifter = GameplayServiceLocatorHelper.Get<TimeShifter>();
        interactionManager = GameplayServiceLocatorHelper.Get<InteractionManager>();

        this.eventPlaybackHandler = eventPlaybackHandler;
        damagePlaybackHandler = new DamagePlaybackHandler(this);

        eventBehaviourPlaybackHandlers = new Dictionary<VisualPlayerAgent, List<EventBehaviourPlayback>>();
        effectInvokePlaybackList = new List<EffectInvokePlaybackInfo>();
        customKickerPlaybackList = new List<CustomKickerInvokePlaybackInfo>();
        armorDamagePlaybackList = new List<ArmorPlaybackInfo>();
    }

    /// <summary>
    /// HasArmorEventPlayback, HasEffectEventPlayback and HasKickerEventPlayback return false for
    /// null lists, but the other methods that touch these collections need a constructor to run
    /// first.
    /// </summary>
    public static void ResetStaticVariables()
    {
        eventBehaviourPlaybackHandlers = null;
        effectInvokePlaybackList = null;
        customKickerPlaybackList = null;
        armorDamagePlaybackList = null;
    }

    /// <summary>
    /// Adds a playback for eso under the target agent and starts its InvokeBehaviour coroutine with
    /// the rounds left. With a positive parent id whose behaviour has an fxPackage, a second
    /// playback for the parent is added and started too, using the parent id as its instance id so
    /// later refresh, trigger or expire calls with that id reach it. Both entries start with
    /// parentBehaviourId -1; TriggerBehaviourPlayback sets it later.
    /// </summary>
    private void RegisterBehaviourPlayback(VisualPlayerAgent sourceAgent, VisualPlayerAgent targetAgent, EventBehaviourScriptableObject eso, int parentBehaviourId, int effectInstanceId, int roundsRemaining, CallType callType)
    {
        var behaviourPlaybackInfo = new EventBehaviourPlayback
        {
            sourceAgent = sourceAgent,
            targetAgent = targetAgent,
            eso = eso,
            parentBehaviourId = -1,
            effectInstanceId = effectInstanceId
        };

        // Creates the target's list on first use so the indexer below never misses the key.
        if (!eventBehaviourPlaybackHandlers.ContainsKey(targetAgent))
        {
            eventBehaviourPlaybackHandlers.Add(targetAgent, new List<EventBehaviourPlayback>());
        }

        eventBehaviourPlaybackHandlers[targetAgent].Add(behaviourPlaybackInfo);
        unitySim.StartCoroutine(behaviourPlaybackInfo.InvokeBehaviour(roundsRemaining));

        if (parentBehaviourId > 0)
        {
            var parentEso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(parentBehaviourId) as EventBehaviourScriptableObject;
            if (parentEso != null && parentEso.fxPackage != null)
            {
                behaviourPlaybackInfo = new EventBehaviourPlayback
                {
                    sourceAgent = sourceAgent,
                    targetAgent = targetAgent,
                    eso = parentEso,
                    parentBehaviourId = -1,
                    effectInstanceId = parentBehaviourId
                };
                var parentBehaviourPlaybackInfo = behaviourPlaybackInfo;

                eventBehaviourPlaybackHandlers[targetAgent].Add(parentBehaviourPlaybackInfo);
                unitySim.StartCoroutine(parentBehaviourPlaybackInfo.InvokeBehaviour(roundsRemaining));
            }
        }
    }

    /// <summary>
    /// Restarts the refresh coroutine of every playback on the agent that carries the instance id,
    /// since more than one can match. With no rounds left its effects are removed as well, but the
    /// entry stays in the list; only ExpireBehaviourPlayback takes entries out.
    /// </summary>
    private void RefreshBehaviourPlayback(VisualPlayerAgent visualAgent, int parentBehaviourId, int durationRemain, int effectInstanceId)
    {
        if (visualAgent != null && eventBehaviourPlaybackHandlers.ContainsKey(visualAgent))
        {
            for (int i = 0; i < eventBehaviourPlaybackHandlers[visualAgent].Count; i++)
            {
                var behaviourPlayback = eventBehaviourPlaybackHandlers[visualAgent][i];
                if (behaviourPlayback.effectInstanceId == effectInstanceId)
                {
                    unitySim.StartCoroutine(behaviourPlayback.RefreshBehaviour());
                    if (durationRemain == 0)
                    {
                        behaviourPlayback.RemoveEffects();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called for armor records that ask for a behaviour trigger; each matching playback is given
    /// the parent id before it is triggered.
    /// </summary>
    private void TriggerBehaviourPlayback(VisualPlayerAgent visualAgent, int parentBehaviourId, int effectInstanceId)
    {
        if (visualAgent != null && eventBehaviourPlaybackHandlers.ContainsKey(visualAgent))
        {
            for (int i = 0; i < eventBehaviourPlaybackHandlers[visualAgent].Count; i++)
            {
                var behaviourPlayback = eventBehaviourPlaybackHandlers[visualAgent][i];
                if (behaviourPlayback.effectInstanceId == effectInstanceId)
                {
                    behaviourPlayback.parentBehaviourId = parentBehaviourId;
                    behaviourPlayback.TriggerBehaviour();
                }
            }
        }
    }

    /// <summary>
    /// Expires and removes every playback on the agent with the instance id. The loop runs
    /// backwards so RemoveAt does not skip entries: with two matches at indexes 0 and 1, a forward
    /// loop would remove index 0, shift the second match to 0, then move on to index 1 and miss it.
    /// </summary>
    private void ExpireBehaviourPlayback(VisualPlayerAgent visualAgent, int parentBehaviourId, int effectInstanceId, bool isConsumedType)
    {
        if (visualAgent != null && eventBehaviourPlaybackHandlers.ContainsKey(visualAgent))
        {
            for (int i = eventBehaviourPlaybackHandlers[visualAgent].Count - 1; i >= 0; i--)
            {
                var behaviourPlayback = eventBehaviourPlaybackHandlers[visualAgent][i];
                if (behaviourPlayback.effectInstanceId == effectInstanceId)
                {
                    behaviourPlayback.ExpireBehaviour(isConsumedType);
                    eventBehaviourPlaybackHandlers[visualAgent].RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Queued sequence that plays the ability and holds the queue until the source stops animating,
    /// plus one more frame.
    /// </summary>
    public IEnumerator BehaviorOnUpdated(VisualPlayerAgent source, VisualPlayerAgent target, EventBehaviourScriptableObject eso)
    {
        source.UseAbility(target, eso);
        while (source.IsAnimating())
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// True only for a boss agent with an action when the previous primary state of its faction's
    /// challenger has a swap-character passive that transformed this round; a missing previous
    /// state gives false.
    /// </summary>
    private bool ShouldWaitForTransform(SimActionBehaviour action, SimPlayerAgent simPlayerAgent)
    {
        if (action != null && simPlayerAgent.agentType == SimAgentTypes.Boss)
        {
            var playerChallengerByFaction = unitySim.SimManager.GetPlayerChallengerByFaction(simPlayerAgent.faction, false);
            var previousStatePrimary = playerChallengerByFaction.GetPreviousStatePrimary();

            if (previousStatePrimary == null)
            {
                return false;
            }

            var effects = previousStatePrimary.GetActiveEffectsEnumerable();

            foreach (var effect in effects)
            {
                var transform = effect as SimSwapCharacterPassive;
                if (transform != null && transform.IsTransformedThisRound)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Spawns the OnInvoke visuals of the behaviour, each on the agent its VFX info selects.
    /// </summary>
    private void BehaviourInteractionStart(VisualPlayerAgent source, VisualPlayerAgent target, EventBehaviourScriptableObject eso)
    {
        bInteractionFinishedProcessing = false;
        if (eso != null)
        {
            var vfxInfoList = eso.GetFxPackage(CallType.OnInvoke, -1);
            for (int i = 0; i < vfxInfoList.Count; i++)
            {
                VisualPlayerAgent vfxAgent = FXAssetLinkage.GetVFXTargetAgent(vfxInfoList[i].vfxTargetAgentType, source, source, target);
                FXAssetLinkage.SpawnVFX(vfxInfoList[i], vfxAgent, false);
            }
        }
    }

    /// <summary>
    /// Spawns the OnCast visuals; with a null eso nothing spawns and the flag stays false, so
    /// InteractionInvoke keeps currentInteraction.
    /// </summary>
    private void BehaviourInteractionComplete(VisualPlayerAgent source, VisualPlayerAgent target, EventBehaviourScriptableObject eso)
    {
        if (eso != null)
        {
            var vfxInfoList = eso.GetFxPackage(CallType.OnCast, -1);
            for (int i = 0; i < vfxInfoList.Count; i++)
            {
                VisualPlayerAgent vfxAgent = FXAssetLinkage.GetVFXTargetAgent(vfxInfoList[i].vfxTargetAgentType, source, source, target);
                FXAssetLinkage.SpawnVFX(vfxInfoList[i], vfxAgent, false);
            }

            bInteractionFinishedProcessing = true;
        }
    }

    /// <summary>
    /// Shows the text as an info kicker over the target; a null or empty string shows nothing.
    /// </summary>
    private IEnumerator BehaviourHadEffect(VisualPlayerAgent source, VisualPlayerAgent target, EventBehaviourScriptableObject eso, string infoKickerString)
    {
        if (!string.IsNullOrEmpty(infoKickerString))
        {
            gameplayScreen.ShowInfoKicker(target, TextKickers.KickerType.Info, infoKickerString);
        }
        yield return null;
    }

    /// <summary>
    /// Subscribed to the source animator's hit event only while InteractionInvoke runs the
    /// animation; forwards each hit with the current interaction to the damage handler.
    /// </summary>
    private void OnInteractionHit(int value, int eventOrder, int eventCount, int queueCount)
    {
        damagePlaybackHandler.OnInteractionHit(currentInteraction, value, eventOrder, eventCount, queueCount);
    }

    /// <summary>
    /// Main sequence for one action or interaction: waits for earlier animation, optionally waits
    /// out a boss transform, sets the time period, runs special-action setup, plays the ability
    /// while routing hit events to the damage handler, then waits for the camera and restores the
    /// HUD. Anything queued after it on the EventPlaybackHandler waits for all of this.
    /// </summary>
    private IEnumerator InteractionInvoke(VisualPlayerAgent source, VisualPlayerAgent target, int behaviourId)
    {
        while (source.IsAnimating())
        {
            yield return null;
        }

        // During a replay the action is also listed on the replay widget.
        if (unitySim.IsReplayActive)
        {
            gameplayScreen.ReplayWidget.AddAction(behaviourId, true);
        }

        var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(behaviourId) as InteractionEventScriptableObject;

        var action = eso.GetTunableObject() as SimActionBehaviour;
        // False when the tunable is not a SimActionBehaviour, so such actions go the non-special
        // route.
        var isSpecialAction = action != null && action.actionCategory == SimActionCategory.Special;

        // After a one-second pause, waits while the boss animates or is marked as transforming,
        // giving up BossTransformWaitTime (6) seconds after that pause, so about 7 seconds at
        // most.
        if (ShouldWaitForTransform(action, source.GetSimObject()))
        {
            yield return new WaitForSeconds(1);
            float startWaitTime = Time.time;

            // Wait until we've finished this before continuing.
            while (source.IsAnimating() || source.WaitForTransform)
            {
                // Bail if this takes too long. This laborious transform process should only be about 4 seconds.
                if (Time.time - startWaitTime >= BossTransformWaitTime)
                {
                    break;
                }

                yield return null;
            }
        }

        // Ordinary challenger actions move the time view to the period cached for this behaviour
        // and tell the SimManager before the interaction starts.
        if (!isSpecialAction && source.simObject.agentType == SimAgentTypes.Challenger)
        {
            var cachedTimePeriod = source.simObject.GetSimTimePeriod(behaviourId);
            GameplayServiceLocatorHelper.Get<TimeShifter>().ShiftTimeTo(cachedTimePeriod);
            unitySim.SimManager.SetSelectedTimePeriod(source.simObject, cachedTimePeriod);
        }

        source.StartInteraction(eso);

        if (isSpecialAction)
        {
            // Special actions lock the time shifter, send the tutorial event, flag the camera and
            // switch the audio snapshot; RestoreSnapAfterTemporary below brings the audio back.
            gameplayScreen.EnableTimeShifter(false);
            ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.SPECIAL_SELECT, string.Empty);
            CameraManager.Instance.isSpecialActive = true;
            Singleton<AudioManager>.Instance.SetSpecialAttackSnap();

            // The closeup plays the animator at 0.125 speed for 1.49 seconds and then back at
            // normal speed.
            if (source.simObject.agentType == SimAgentTypes.Challenger && eso.ActivateCloseupCamera)
            {
                CameraManager.Instance.SetActiveCamera(CameraTypes.ActivationSpecial, CameraTypes.NONE, source, null, false);
                source.characterAnimator.AdjustSpeed(0.125f, false);
                yield return new WaitForSeconds(1.49f);
                source.characterAnimator.AdjustSpeed(1, false);
            }

            yield return null;
        }

        // Health display updates pause under any camera other than Main; they are turned back on
        // at the end of the sequence in every case.
        if (eso.cameraType != CameraTypes.Main)
        {
            gameplayScreen.SetUpdatableHealthStatus(false);
        }
        startInteractionTime = Time.time;
        currentInteraction.source = source;
        currentInteraction.target = target;
        currentInteraction.eso = eso;
        // Paired with the unsubscribe after the animation; a missing unsubscribe would leave this
        // handler attached, and the next interaction would forward each hit twice.
        currentInteraction.source.characterAnimator.OnHitEvent += OnInteractionHit;
        gameplayScreen.ShowTargetPickers(false);

        BehaviourInteractionStart(source, target, eso);

        // An XL animation camera is used only when both the behaviour and the target call for it;
        // with no animation at all the interaction is started by force so the flow still goes on.
        if (eso.HasXLAnimCamera && target.RequiresXLAnimCamera)
        {
            if(!eso.xLCustomCameras.IsNullOrEmpty())
                CameraManager.Instance.AddCustomCams(eso.xLCustomCameras);
            source.UseAbility(target, eso);
        }
        else if (eso.HasAnimation())
        {
            if(eso.customCameras != null)
                CameraManager.Instance.AddCustomCams(eso.customCameras);
            source.UseAbility(target, eso);
        }
        else { 
            source.ForceStartInteraction();
        }

        // Stops waiting as soon as the source is no longer available, even if its animation has
        // not ended.
        while (source.IsAnimating() && source.GetSimObject().IsAvailable())
        {
            GARLETOR.OnScreenDebugLog.Log("Waiting for Animation to complete... " + (Time.time - startInteractionTime), OnScreenDebugLog.Channel.Default);
            yield return null;
        }

        // An extra second when the source is still waiting for a hit, and only while it is
        // available.
        if(source.WaitForHit() && source.GetSimObject().IsAvailable()) { 
            yield return new WaitForSeconds(1);
        }
        Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary(0.1f);
        currentInteraction.source.characterAnimator.OnHitEvent -= OnInteractionHit;
        // When OnInteractionResulted has not yet completed the interaction, the fields are kept so
        // its completion visuals still have a source, target and behaviour.
        if (bInteractionFinishedProcessing)
        {
            currentInteraction.source = null;
            currentInteraction.target = null;
            currentInteraction.eso = null;
        }
        // Waits up to two seconds for the camera, then forces the Main camera and moves on.
        float startRestoreTime = Time.time;
        float maxRestoreTime = 2f;
        
        while (!CameraManager.Instance.FinishedAnimating())
        {
            GARLETOR.OnScreenDebugLog.Log("Waiting for Camera to complete... " + (Time.time - startRestoreTime), OnScreenDebugLog.Channel.Default);
            if (Time.time - startRestoreTime > maxRestoreTime)
            {
                CameraManager.Instance.SetActiveCamera(CameraTypes.Main, CameraTypes.NONE, null, null, false);
                break;
            }

            yield return null;
        }

        CameraManager.Instance.RemoveCustomCams();
        gameplayScreen.SetUpdatableHealthStatus(true);
    }

    /// <summary>
    /// After one second, refreshes the faction's energy bar and both agents' action buttons, and
    /// shows the energy kicker only while the target is alive.
    /// </summary>
    private IEnumerator UpdateAgentEnergy(FactionType faction, VisualPlayerAgent source, VisualPlayerAgent target, int dValue, int amountEnergy)
    {
        yield return new WaitForSeconds(1.0f);
        gameplayScreen.UpdateEnergyBar(faction, amountEnergy);
        gameplayScreen.UpdateActionButtons(source);
        gameplayScreen.UpdateActionButtons(target);
        if ((target != null) && (target.GetSimObject().isAlive))
        {
            gameplayScreen.ShowEnergyKicker(source, target, dValue);
        }
        yield return null;
    }

    /// <summary>
    /// Like UpdateAgentEnergy for the special bar, but a blocked change queues a localized
    /// encountered kicker with trigger id 0 instead of the special kicker, so it shows when kickers
    /// for id 0 or all kickers are played.
    /// </summary>
    private IEnumerator UpdateSpecialEnergy(FactionType faction, VisualPlayerAgent source, VisualPlayerAgent target, int dValue, int amountSpecial, bool isBlocked)
    {
        yield return new WaitForSeconds(1.0f);
        gameplayScreen.UpdateSpecialBar(faction, amountSpecial);
        gameplayScreen.UpdateActionButtons(source);
        gameplayScreen.UpdateActionButtons(target);
        if ((target != null) && (target.GetSimObject().isAlive))
        {
            if (isBlocked)
            {
                var encounteredStr = TextKickers.GetLocalizedKickerString(TextKickers.STRING_ENCOUNTERED);
                var playbackInfo = new CustomKickerInvokePlaybackInfo()
                {
                    target = target,
                    kickerString = encounteredStr,
                    kickerColor = Color.white,
                    kickerTriggerId = 0,
                };
                customKickerPlaybackList.Add(playbackInfo);
            }
            else
            {
                gameplayScreen.ShowSpecialKicker(source, target, dValue);
            }
        }
        yield return null;
    }

    /// <summary>
    /// iData[0] is the action's SID. Resets the per-action state, sets the HUD for special or
    /// ordinary actions, then queues InteractionInvoke so it plays after what is already queued.
    /// </summary>
    public void OnActionInvoke(BlackSimEvent simEvent)
    {
        triggerParentActionVFX = false;
        currentAnimationTriggerId = 0;
        triggerTeamHit = false;

        var actionTunable = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(simEvent.iData[0]);
        var action = actionTunable.GetTunableObject() as SimActionBehaviour;
        var isSpecialAction = action.actionCategory == SimActionCategory.Special;
        gameplayScreen.DisableHudUI(isSpecialAction, true, false);

        VisualPlayerAgent source = null;
        if (simEvent.source != null)
        {
            source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        }

        VisualPlayerAgent target = null;
        if (simEvent.target != null)
        {
            target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        }
        
        var objective = string.Format(TutorialObjectives.ACTION_INVOKED, simEvent.source.GetObjectId(), simEvent.iData[0]);
        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.ACTION_SELECT, objective);

        eventPlaybackHandler.AddEventPlaybackSequence(InteractionInvoke(source, target, simEvent.iData[0]), true);
    }

    /// <summary>
    /// iData[0] is the effect instance whose playbacks are expired and removed, not as a consumed
    /// type.
    /// </summary>
    public void OnActionExpire(BlackSimEvent simEvent)
    {
        VisualPlayerAgent target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        int effectInstanceId = simEvent.iData[0];
        ExpireBehaviourPlayback(target, -1, effectInstanceId, false);
    }

    /// <summary>
    /// Unlike OnActionInvoke, reads the action SID from the payload and also locks the time
    /// shifter.
    /// </summary>
    public void OnActionChosen(BlackSimEvent simEvent)
    {
        timeShifter.Disable();
        var actionTunable = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(simEvent.payload.id);
        var action = actionTunable.GetTunableObject() as SimActionBehaviour;
        var isSpecialAction = action.actionCategory == SimActionCategory.Special;
        gameplayScreen.DisableHudUI(isSpecialAction, true, false);

        triggerParentActionVFX = false;
        currentAnimationTriggerId = 0;
        triggerTeamHit = false;
    }

    /// <summary>
    /// Queues BehaviorOnUpdated so the ability plays in turn with other sequences.
    /// </summary>
    public void OnBehaviourOnUpdated(BlackSimEvent simEvent)
    {
        VisualPlayerAgent source = null;
        if (simEvent.source != null)
        {
            source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        }

        VisualPlayerAgent target = null;
        if (simEvent.target != null)
        {
            target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        }
        var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(simEvent.payload.id) as EventBehaviourScriptableObject;

        eventPlaybackHandler.AddEventPlaybackSequence(BehaviorOnUpdated(source, target, eso), true);
    }

    /// <summary>
    /// The first string, if any, is shown as an info kicker; the coroutine starts at once rather
    /// than being queued.
    /// </summary>
    public void OnBehaviourHadEffect(BlackSimEvent simEvent)
    {
        VisualPlayerAgent target = null;
        if (simEvent.target != null)
        {
            target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        }

        string infoKickerString = string.Empty;
        if (simEvent.stringData != null && simEvent.stringData.Length > 0)
        {
            infoKickerString = simEvent.stringData[0];
        }

        var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(simEvent.payload.id) as EventBehaviourScriptableObject;

        unitySim.StartCoroutine(BehaviourHadEffect(null, target, eso, infoKickerString));
    }

    /// <summary>
    /// Finishes the running interaction's visuals first, then shows a result kicker only for events
    /// from the local player's faction with iData[0] other than -1. The sign is dropped before the
    /// cast, so -2 and 2 give the same result.
    /// </summary>
    public void OnInteractionResulted(BlackSimEvent simEvent)
    {
        if (currentInteraction != null)
        {
            BehaviourInteractionComplete(currentInteraction.source, currentInteraction.target, currentInteraction.eso);
        }

        VisualPlayerAgent source = null;
        if (simEvent.source != null)
        {
            source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        }

        VisualPlayerAgent target = null;
        if (simEvent.target != null)
        {
            target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        }

        if (simEvent.iData[0] != -1 && simEvent.source.faction == unitySim.GetLocalPlayerFaction())
        {
            var value = (InteractionResultType)Math.Abs(simEvent.iData[0]);

            // A rapid-tap power-up shows its kicker over the source, a fixed successive-tap
            // interaction shows none, and every other type shows it over the target; a PERFECT
            // result from a player-controlled challenger also plays the camera presentation.
            if (interactionManager.LastInteractionType == InteractionType.RAPID_TAP_POWERUP)
            {
                if (source != null)
                {
                    gameplayScreen.ShowInteractionResultKicker(source, value, true);
                }
                else
                {
                    GARLETORDebug.LogError("InUpgradeableList is null.");
                }
            }
            else if (interactionManager.LastInteractionType != InteractionType.TAP_SUCCESSIVE_FIXED)
            {
                if (target != null)
                {
                    gameplayScreen.ShowInteractionResultKicker(target, value, true);
                    if (value == InteractionResultType.PERFECT && source.simObject.agentType == SimAgentTypes.Challenger && unitySim.IsAgentUnderPlayerControl(source.simObject))
                    {
                        CameraManager.Instance.TapPerfectPresentation();
                    }
                }
                else
                {
                    GARLETORDebug.LogError("VisualTarget is null.");
                }
            }
        }
    }

    public void OnHealthChangedActions(BlackSimEvent simEvent)
    {
        damagePlaybackHandler.OnHealthChangedEvent(simEvent);
    }

    /// <summary>
    /// iData holds faction, change, new amount, source object id and target object id, with -1 for
    /// a missing agent.
    /// </summary>
    public void OnEnergyChanged(BlackSimEvent simEvent)
    {
        var faction = (FactionType)simEvent.iData[0];
        var dValue = simEvent.iData[1];
        var amountEnergy = simEvent.iData[2];
        var source = simEvent.iData[3] != -1 ? (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.iData[3]) : null;
        var target = simEvent.iData[4] != -1 ? (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.iData[4]) : null;

        unitySim.StartCoroutine(UpdateAgentEnergy(faction, source, target, dValue, amountEnergy));
    }

    /// <summary>
    /// Same layout as OnEnergyChanged, with iData[5] equal to 1 marking the change as blocked.
    /// </summary>
    public void OnSpecialChanged(BlackSimEvent simEvent)
    {
        var faction = (FactionType)simEvent.iData[0];
        var dValue = simEvent.iData[1];
        var amountSpecial = simEvent.iData[2];
        var source = simEvent.iData[3] != -1 ? (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.iData[3]) : null;
        var target = simEvent.iData[4] != -1 ? (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.iData[4]) : null;
        var isBlocked = simEvent.iData[5] == 1;

        unitySim.StartCoroutine(UpdateSpecialEnergy(faction, source, target, dValue, amountSpecial, isBlocked));
    }

    /// <summary>
    /// Only alive targets get a kicker. The first string is a localization key, the second picks
    /// the colour, and iData[0] is the trigger id: negative shows now with no delay, anything else
    /// waits in the kicker list.
    /// </summary>
    public void OnDisplayKicker(BlackSimEvent simEvent)
    {
        var target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        if (target.simObject.isAlive)
        {
            var kickerString = TextKickers.GetLocalizedKickerString(simEvent.stringData[0]);
            var kickerColor = TextKickers.GetKickerColor(gameplayScreen.Kickers, simEvent.stringData[1]);
            var playbackInfo = new CustomKickerInvokePlaybackInfo()
            {
                target = target,
                kickerString = kickerString,
                kickerColor = kickerColor,
                kickerTriggerId = simEvent.iData[0],
            };

            if (playbackInfo.kickerTriggerId < 0)
            {
                unitySim.StartCoroutine(gameplayScreen.ShowCustomKicker(target, kickerString, kickerColor, 0.0f));
            }
            else
            {
                customKickerPlaybackList.Add(playbackInfo);
            }
        }
    }

    /// <summary>
    /// The HUD is first set as non-special, then again by the action's category. iData[0] is the
    /// interaction's SID and iData[1] and iData[2] are flags passed to SetInteraction as booleans.
    /// </summary>
    public void OnInteractionInvoke(BlackSimEvent simEvent)
    {
        gameplayScreen.DisableHudUI(false, true, false);

        triggerParentActionVFX = false;
        currentAnimationTriggerId = 0;
        triggerTeamHit = false;

        var actionTunable = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(simEvent.iData[0]);
        var action = actionTunable.GetTunableObject() as SimActionBehaviour;
        var isSpecialAction = action.actionCategory == SimActionCategory.Special;
        gameplayScreen.DisableHudUI(isSpecialAction, true, false);

        VisualPlayerAgent source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        VisualPlayerAgent target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        interactionManager.SetInteraction(source, target, simEvent.iData[0], simEvent.iData[1] == 1, simEvent.iData[2] == 1, unitySim.IsReplayActive);
        eventPlaybackHandler.AddEventPlaybackSequence(InteractionInvoke(source, target, simEvent.iData[0]), true);
        string objective = string.Format(TutorialObjectives.OBJECT_INVOKED, simEvent.source.GetObjectId(), simEvent.iData[0]);
        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.INTERACTION_INVOKE, objective);
    }

    /// <summary>
    /// iData holds parent behaviour id, effect instance id, rounds remaining, animation trigger id
    /// and a debuff-immunity flag. The record is only stored here; it plays later when its trigger
    /// id comes up or on a full flush.
    /// </summary>
    public void OnEffectInvoke(BlackSimEvent simEvent)
    {
        var invokePlaybackInfo = new EffectInvokePlaybackInfo();
        invokePlaybackInfo.source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        invokePlaybackInfo.target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        invokePlaybackInfo.effectId = simEvent.payload.id;
        invokePlaybackInfo.parentBehaviourId = simEvent.iData[0];
        invokePlaybackInfo.effectInstanceId = simEvent.iData[1];
        invokePlaybackInfo.roundsRemaining = simEvent.iData[2];
        invokePlaybackInfo.animationTriggerId = simEvent.iData[3];
        bool showDebuffImmunity = simEvent.iData[4] == 1;

        // For an enemy's effect that applies the debuff tag to a target with talisman immunity,
        // the event is dropped: no record is stored and no tutorial event is sent.
        if (showDebuffImmunity && invokePlaybackInfo.source.simObject.faction != invokePlaybackInfo.target.simObject.faction)
        {
            // Check for debuffs and do not show applied text and sso if immunity passives are present
            var allEffectIDs = unitySim.SimManager.GetDebuffsAppliedByEffect(invokePlaybackInfo.effectId);
            if (allEffectIDs.Contains(TunableConstants.GARLETOR_DEBUFF_TAG_ID)
            && invokePlaybackInfo.target.simObject.HasPassiveTalismanImmunity(unitySim.SimManager))
            {
                return;
            }
        }

        effectInvokePlaybackList.Add(invokePlaybackInfo);
        var objective = string.Format(TutorialObjectives.EFFECT_INVOKED, simEvent.target.GetObjectId(), invokePlaybackInfo.effectId);
        ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.EFFECT_INVOKE, objective);
    }

    /// <summary>
    /// iData holds animation trigger id, revive kind (1 buff, 2 passive) and whether a special cast
    /// it; it plays through the same list and trigger ids as effect invokes.
    /// </summary>
    public void OnHitRevive(BlackSimEvent simEvent)
    {
        EffectInvokePlaybackInfo invokePlaybackInfo = new EffectInvokePlaybackInfo();
        invokePlaybackInfo.target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        invokePlaybackInfo.source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        invokePlaybackInfo.effectId = simEvent.payload.id;
        invokePlaybackInfo.isReviveEvent = true;
        invokePlaybackInfo.animationTriggerId = simEvent.iData[0];
        invokePlaybackInfo.isReviveBuff = simEvent.iData[1] == 1;
        invokePlaybackInfo.isCastBySpecial = simEvent.iData[2] == 1;
        invokePlaybackInfo.isRevivePassive = simEvent.iData[1] == 2;

        effectInvokePlaybackList.Add(invokePlaybackInfo);
    }

    /// <summary>
    /// Opens the gate for pending expire coroutines; with none pending nothing changes, so a later
    /// expiry waits for the next call.
    /// </summary>
    public void ExpireEffects()
    {
        if (expireEffectsCounter > 0)
        {
            expireEffects = true;
        }
    }

    /// <summary>
    /// The agent comes from the event's source. The bar is set at once only when no armor records
    /// are pending and the maximum is 0 or less; otherwise the record is queued behind the pending
    /// ones with trigger id -1, so it plays on a -1 match, an ignore-id pass or a full flush.
    /// </summary>
    public void OnArmorActivate(BlackSimEvent simEvent)
    {
        var target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        string armorType = SimArmorType.FromInt(simEvent.iData[0]);
        int armorMax = simEvent.iData[1];
        int armorPercentage = simEvent.iData[2];

        if (armorDamagePlaybackList.Count <= 0 && armorMax <= 0)
        {
            gameplayScreen.ActiveArmorBar(target, armorType, armorMax);
        }
        else
        {
            var armorInfo = new ArmorPlaybackInfo();
            armorInfo.target = target;
            armorInfo.armorType = armorType;
            armorInfo.armorPercentage = armorPercentage;
            armorInfo.armorMax = armorMax;
            armorInfo.animationTriggerId = -1;
            armorInfo.isUpdate = armorMax <= 0;

            armorDamagePlaybackList.Add(armorInfo);
        }
    }

    /// <summary>
    /// iData[0] is the armor type, [2] damage, [3] percentage, [4] parent behaviour, [5] instance,
    /// [6] trigger id, and any non-zero [7] or [8] turns on the kicker or behaviour trigger; the
    /// strings are damage types and magnitude.
    /// </summary>
    public void OnArmorUpdate(BlackSimEvent simEvent)
    {
        var armorInfo = new ArmorPlaybackInfo();
        armorInfo.target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        armorInfo.armorType = SimArmorType.FromInt(simEvent.iData[0]);
        armorInfo.dmgTypes = simEvent.stringData[0];
        armorInfo.dmgMag = simEvent.stringData[1];
        armorInfo.dmgAmount = simEvent.iData[2];
        armorInfo.armorPercentage = simEvent.iData[3];
        armorInfo.parentBehaviourId = simEvent.iData[4];
        armorInfo.effectInstanceId = simEvent.iData[5];
        armorInfo.animationTriggerId = simEvent.iData[6];
        armorInfo.triggerKicker = !(simEvent.iData[7] == 0);
        armorInfo.triggerBehaviour = !(simEvent.iData[8] == 0);
        armorInfo.isUpdate = true;

        armorDamagePlaybackList.Add(armorInfo);
    }

    /// <summary>
    /// Holds each expiry until ExpireEffects opens the gate and every pending refresh has run, so
    /// refresh visuals land before removals. The last coroutine to finish lowers the gate again.
    /// </summary>
    public IEnumerator WaitForAgentEndOfTurnExpireEffects(BlackSimEvent simEvent)
    {
        while (!expireEffects || refreshEffectsCounter > 0)
        {
            yield return null;
        }

        VisualPlayerAgent source = null;
        if (simEvent.source != null)
        {
            source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        }

        VisualPlayerAgent target = null;
        if (simEvent.target != null)
        {
            target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        }

        int effectId = simEvent.payload.id;
        int parentBehaviourId = simEvent.iData[0];
        int effectInstanceId = simEvent.iData[1];
        int roundsRemaining = simEvent.iData[2];
        bool isConsumedType = simEvent.iData[3] == 1;
        var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(effectId) as EventBehaviourScriptableObject;
        ExpireBehaviourPlayback(target, parentBehaviourId, effectInstanceId, isConsumedType);
        gameplayScreen.UpdateAgentStatusIndicators(source, target, eso, effectInstanceId, roundsRemaining);
        expireEffectsCounter--;

        if (expireEffectsCounter <= 0)
        {
            expireEffects = false;
        }
    }

    /// <summary>
    /// The counter goes up before the coroutine starts, because StartCoroutine runs its first step
    /// at once and an open gate would let it decrement straight away.
    /// </summary>
    public void OnEffectExpire(BlackSimEvent simEvent)
    {
        expireEffectsCounter++;
        unitySim.StartCoroutine(WaitForAgentEndOfTurnExpireEffects(simEvent));
    }

    /// <summary>
    /// Plays every stored invoke only after preloading ends, the gameplay screen is visible and the
    /// intro has finished.
    /// </summary>
    public IEnumerator WaitForPreload()
    {
        while (unitySim.IsPreloading || !gameplayScreen.IsVisible || visualManager.introIsProcessing)
        {
            yield return null;
        }
        TriggerAllInvokeEvents();
    }

    /// <summary>
    /// Plays each untriggered effect and armor record regardless of trigger id, then empties both
    /// lists; kicker records are left as they are.
    /// </summary>
    public void TriggerAllInvokeEvents()
    {
        for (int i = 0; i < effectInvokePlaybackList.Count; i++)
        {
            if (effectInvokePlaybackList[i].triggered == false)
            {
                TriggerOnEffectInvoke(effectInvokePlaybackList[i]);
            }
        }
        effectInvokePlaybackList.Clear();

        for (int i = 0; i < armorDamagePlaybackList.Count; i++)
        {
            if (armorDamagePlaybackList[i].triggered == false)
            {
                TriggerArmorInvoke(armorDamagePlaybackList[i]);
            }
        }
        armorDamagePlaybackList.Clear();
    }

    public void FlushEffectInvokeEvents()
    {
        unitySim.StartCoroutine(WaitForPreload());
    }

    /// <summary>
    /// True once no refresh or expire coroutine is still waiting or running.
    /// </summary>
    public bool IsDone()
    {
        return refreshEffectsCounter == 0 && expireEffectsCounter == 0;
    }

    public void RefreshEffects()
    {
        if (refreshEffectsCounter > 0)
        {
            refreshEffects = true;
        }
    }

    /// <summary>
    /// Waits for RefreshEffects to open the gate. iData[3] equal to 1 also refreshes the behaviour
    /// visuals; the status indicators update either way.
    /// </summary>
    public IEnumerator WaitForAgentEndOfTurnRefreshEffects(BlackSimEvent simEvent)
    {
        while (!refreshEffects)
        {
            yield return null;
        }

        VisualPlayerAgent source = null;
        if (simEvent.source != null)
        {
            source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        }

        VisualPlayerAgent target = null;
        if (simEvent.target != null)
        {
            target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        }

        int effectId = simEvent.payload.id;
        int parentBehaviourId = simEvent.iData[0];
        int effectInstanceId = simEvent.iData[1];
        int roundsRemaining = simEvent.iData[2];
        bool showBehaviour = simEvent.iData[3] == 1;

        var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(effectId) as EventBehaviourScriptableObject;

        if (showBehaviour)
        {
            RefreshBehaviourPlayback(target, parentBehaviourId, roundsRemaining, effectInstanceId);
        }

        gameplayScreen.UpdateAgentStatusIndicators(source, target, eso, effectInstanceId, roundsRemaining);
        refreshEffectsCounter--;
        if (refreshEffectsCounter <= 0)
        {
            refreshEffects = false;
        }
    }

    public void OnEffectRefresh(BlackSimEvent simEvent)
    {
        refreshEffectsCounter++;
        unitySim.StartCoroutine(WaitForAgentEndOfTurnRefreshEffects(simEvent));
    }

    /// <summary>
    /// Queues the behaviour's animation on the source agent; events without a source do nothing.
    /// </summary>
    public void OnEffectAnimation(BlackSimEvent simEvent)
    {
        if (simEvent.source != null)
        {
            VisualPlayerAgent visualAgent = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
            VisualPlayerAgent visualTargetAgent = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
            var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(simEvent.payload.id) as EventBehaviourScriptableObject;

            visualAgent.characterAnimator.QueueInteractionAnimation(eso, visualTargetAgent);
            startInteractionTime = Time.time;
        }
    }

    /// <summary>
    /// Starts the transform hold only when both agents resolve and the source has at least one
    /// swap-character passive active; iData[0] equal to 1 also locks the action buttons meanwhile.
    /// </summary>
    public void OnAnimationControllerChange(BlackSimEvent simEvent)
    {
        if (simEvent.source != null)
        {
            VisualPlayerAgent visualAgentSource = null;
            if (simEvent.source != null)
            {
                visualAgentSource = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
            }

            VisualPlayerAgent visualAgentTarget = null;
            if (simEvent.target != null)
            {
                visualAgentTarget = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
            }

            if (visualAgentSource != null && visualAgentTarget != null)
            {
                var simChallenger = visualAgentSource.GetSimObject();
                var effects = simChallenger.GetActiveEffects();
                var transforms = effects.FindAll((x) => x is SimSwapCharacterPassive);

                if (transforms == null || transforms.Count == 0)
                {
                    return;
                }

                bool disableActions = simEvent.iData[0] == 1;

                unitySim.StartCoroutine(WaitForTransformComplete(visualAgentSource, visualAgentTarget, disableActions));
            }
        }
    }

    /// <summary>
    /// InteractionInvoke polls WaitForTransform, so keeping it set for BossTransformWaitTime holds
    /// a boss's next action back; the action buttons are turned back on at the end even when they
    /// were never turned off.
    /// </summary>
    private IEnumerator WaitForTransformComplete(VisualPlayerAgent visualAgentSource, VisualPlayerAgent visualAgentTarget, bool disableActions)
    {
        if (disableActions)
        {
            gameplayScreen.SetActionButtonState(false);
        }
        visualAgentSource.WaitForTransform = true;
        visualAgentSource.characterAnimator.TriggerTransform();

        // Hold onto this state for the full camera time. Pretty much guaranteed to finish 1 frame after that.
        yield return new WaitForSeconds(BossTransformWaitTime);

        visualAgentSource.WaitForTransform = false;

        gameplayScreen.SetActionButtonState(true);
    }

    /// <summary>
    /// Queues playback of effect invokes stored with trigger id 0, after whatever is already
    /// queued.
    /// </summary>
    public void OnTurnStartRefresh(BlackSimEvent simEvent)
    {
        eventPlaybackHandler.AddEventPlaybackSequence(WaitAndPlaybackEffectInvokes(0), true);
    }

    /// <summary>
    /// After a short delay, spawns the parent behaviour's OnTargetEffected hit visuals from the
    /// source; a parent id of 0 or less spawns nothing.
    /// </summary>
    public IEnumerator OnBehaviourTargetEffected(VisualPlayerAgent source, VisualPlayerAgent target, int parentBehaviourId)
    {
        //wait slightly longer than the behaviour target effected time
        yield return new WaitForSeconds(0.125f);
        //Spawn Parent VFX
        if (parentBehaviourId > 0)
        {
            var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(parentBehaviourId) as EventBehaviourScriptableObject;

            if (eso != null)
            {
                List<VFXInfo> vfxInfoList = eso.GetFxPackage(CallType.OnTargetEffected, -1);
                for (int i = 0; i < vfxInfoList.Count; i++)
                {
                    VisualPlayerAgent vfxAgent = FXAssetLinkage.GetVFXTargetAgent(vfxInfoList[i].vfxTargetAgentType, target, source, target);
                    FXAssetLinkage.SpawnHitVFX(vfxInfoList[i], source, vfxAgent);
                }
            }
        }
    }

    /// <summary>
    /// Waits for the visual manager, updates effects on the playback handler, then plays invokes
    /// for the trigger id.
    /// </summary>
    public IEnumerator WaitAndPlaybackEffectInvokes(int animationTriggerId)
    {
        while (!VisualManager.IsReady())
        {
            yield return null;
        }
        eventPlaybackHandler.UpdateEffects();
        PlaybackAnimationRelatedEffectInvokes(animationTriggerId);
    }

    /// <summary>
    /// Played records stay in the list, marked triggered, until TriggerAllInvokeEvents clears it,
    /// so a repeated trigger id does not play them twice.
    /// </summary>
    public void PlaybackAnimationRelatedEffectInvokes(int animationTriggerId)
    {
        for (int i = 0; i < effectInvokePlaybackList.Count; i++)
        {
            if (effectInvokePlaybackList[i].triggered == false && animationTriggerId == effectInvokePlaybackList[i].animationTriggerId)
            {
                TriggerOnEffectInvoke(effectInvokePlaybackList[i]);
            }
        }
    }

    /// <summary>
    /// Each kicker gets its own random delay between 0.5 and 1.2 seconds so several kickers do not
    /// appear together; the flag plays every untriggered kicker whatever its id.
    /// </summary>
    public void PlaybackInfoKickerInvokes(int animationTriggerId, bool ignoreTrigggerId = false)
    {
        for (int i = 0; i < customKickerPlaybackList.Count; ++i)
        {
            if (!customKickerPlaybackList[i].triggered
            && (ignoreTrigggerId || animationTriggerId == customKickerPlaybackList[i].kickerTriggerId))
            {
                float delay = UnityEngine.Random.Range(0.5f, 1.2f);
                unitySim.StartCoroutine(gameplayScreen.ShowCustomKicker(customKickerPlaybackList[i].target, customKickerPlaybackList[i].kickerString, customKickerPlaybackList[i].kickerColor, delay));
                customKickerPlaybackList[i].triggered = true;
            }
        }
    }

    public void ClearInfoKickerEvents()
    {
        customKickerPlaybackList.Clear();
    }

    /// <summary>
    /// Same matching as the kicker playback; records stay in the list, marked triggered, until
    /// cleared.
    /// </summary>
    public void PlaybackArmorDamageInvokes(int animationTriggerId, bool ignoreTriggerId = false)
    {
        for (int i = 0; i < armorDamagePlaybackList.Count; ++i)
        {
            var armorInfo = armorDamagePlaybackList[i];
            if (armorInfo.triggered)
            {
                continue;
            }

            if (ignoreTriggerId || animationTriggerId == armorInfo.animationTriggerId)
            {
                TriggerArmorInvoke(armorInfo);
            }
        }
    }

    public void ClearArmorDamageEvents()
    {
        armorDamagePlaybackList.Clear();
    }

    /// <summary>
    /// Revives bring the target back through the visual manager with its revive flags. Otherwise
    /// parent visuals run once per action: the first visible target starts the parent hit coroutine
    /// and keeps the parent id for registration, and later visible targets get -1 once
    /// triggerParentActionVFX is set. For two invokes with parent 42, the first spawns the parent
    /// visuals and registers its playback, the second registers only its own.
    /// </summary>
    private void TriggerOnEffectInvoke(EffectInvokePlaybackInfo eipi)
    {
        VisualPlayerAgent source = eipi.source;
        VisualPlayerAgent target = eipi.target;
        if (eipi.isReviveEvent)
        {
            visualManager.ReviveAgent(target.GetSimObject(), target.GetSimObject(), eipi.isReviveBuff, eipi.isCastBySpecial, eipi.isRevivePassive);
        }
        else
        {
            //Spawn Parent VFX
            int parentBehaviourId = eipi.parentBehaviourId;
            int effectInstanceId = eipi.effectInstanceId;
            int roundsRemaining = eipi.roundsRemaining;

            if (target.simObject.isVisible)
            {
                if (triggerParentActionVFX)
                {
                    parentBehaviourId = -1;
                }
                else
                {
                    unitySim.StartCoroutine(OnBehaviourTargetEffected(source, target, parentBehaviourId));
                }
            }

            int effectId = eipi.effectId;
            var eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(effectId) as EventBehaviourScriptableObject;

            // Shield and charge effects on a living target get their visuals even when the target
            // is not visible.
            bool shouldShowShield = target.simObject.isAlive &&
                (eso.GetTunableObject() is SimShieldEffectModifier
                || eso.GetTunableObject() as SimChargeEffectModifier != null);

            //Spawn Behaviour VFX
            if (target.simObject.isVisible || shouldShowShield)
            {
                RegisterBehaviourPlayback(source, target, eso, parentBehaviourId, effectInstanceId, roundsRemaining, CallType.OnEffectInvoke);
            }

            gameplayScreen.UpdateAgentStatusIndicators(source, target, eso, effectInstanceId, roundsRemaining);

            if (parentBehaviourId > 0)
            {
                triggerParentActionVFX = true;
            }
        }
        eipi.triggered = true;
    }

    /// <summary>
    /// The percentage is stored as a whole number, so 40 becomes 0.4 on the bar.
    /// </summary>
    private void TriggerArmorInvoke(ArmorPlaybackInfo armorInfo)
    {
        if (armorInfo.isUpdate)
        {
            gameplayScreen.UpdateArmorBar(armorInfo.target, armorInfo.armorType, (float)armorInfo.armorPercentage / 100);
        }
        else
        {
            gameplayScreen.ActiveArmorBar(armorInfo.target, armorInfo.armorType, armorInfo.armorMax);
        }

        if (armorInfo.triggerKicker)
        {
            gameplayScreen.ShowDamageKicker(armorInfo.target, armorInfo.dmgTypes, armorInfo.dmgMag, armorInfo.dmgAmount, false);
        }

        if (armorInfo.triggerBehaviour)
        {
            TriggerBehaviourPlayback(armorInfo.target, armorInfo.parentBehaviourId, armorInfo.effectInstanceId);
        }
        armorInfo.triggered = true;
    }

    public void TriggerRemainingPlaybacks()
    {
        damagePlaybackHandler.TriggerRemainingPlaybacks();
    }

    /// <summary>
    /// Done only when the damage handler has finished and no untriggered armor, effect or kicker
    /// record is left.
    /// </summary>
    public bool HasFinishedPlayback()
    {
        bool damage = damagePlaybackHandler.HasFinishedPlayback();
        bool result = damage && !HasArmorEventPlayback() && !HasEffectEventPlayback() && !HasKickerEventPlayback();
        return result;
    }

    public bool HasArmorEventPlayback()
    {
        if (armorDamagePlaybackList == null || armorDamagePlaybackList.Count == 0)
        {
            return false;
        }

        return armorDamagePlaybackList.Any(x => x != null && !x.triggered);
    }

    public bool HasEffectEventPlayback()
    {
        if (effectInvokePlaybackList == null || effectInvokePlaybackList.Count == 0)
        {
            return false;
        }

        return effectInvokePlaybackList.Any(x => x != null && !x.triggered);
    }

    public bool HasKickerEventPlayback()
    {
        if (customKickerPlaybackList == null || customKickerPlaybackList.Count == 0)
        {
            return false;
        }

        return customKickerPlaybackList.Any(x => x != null && !x.triggered);
    }

    /// <summary>
    /// The payload id is the time period to switch to.
    /// </summary>
    public void ShiftTime(BlackSimEvent simEvent)
    {
        var period = (SimTimePeriods)simEvent.payload.id;
        var timeShifter = GameplayServiceLocatorHelper.Get<TimeShifter>();
        timeShifter.ShiftTimeTo(period);
    }

    /// <summary>
    /// Records the skill with the APVP match manager when it exists and is enabled, otherwise with
    /// the match client manager; a missing target gives character id 0, and any target present is
    /// read as a SimPlayerAgent.
    /// </summary>
    public void EffectInvoked(BlackSimEvent simEvent)
    {
        if (Singleton<APVPMatchManager>.Exists && Singleton<APVPMatchManager>.Instance.IsAPVPEnabled)
            Singleton<APVPMatchManager>.Instance.AddSkill(simEvent.payload.id, simEvent.target == null ? 0 : ((SimPlayerAgent)simEvent.target).primaryCharacterDefinition.id);
        else
            Singleton<MatchClientManager>.Instance.AddSkill(simEvent.payload.id, simEvent.target == null ? 0 : ((SimPlayerAgent)simEvent.target).primaryCharacterDefinition.id);
    }
}
