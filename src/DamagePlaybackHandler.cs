/*
 * Turns simulation health-change events into timed visual playback: hit animations, hit sounds,
 * damage kickers, health bars, hit and reaction effects, and death handling. OnHealthChangedEvent
 * decodes each event, queues the ones tied to a behaviour and applies the rest at once. Each
 * interaction hit from OnInteractionHit takes the next animation trigger id from the shared
 * AgentPlaybackHandler. After a short delay it plays the queued entries carrying that id and
 * catches up older ones still untriggered. TriggerRemainingPlaybacks settles whatever is left and
 * empties the queue, which is what HasFinishedPlayback reports. Per-entry flags let the hit
 * reaction and the health change each fire at most once.
 */
using Lornetro;
using GARLETOR;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DamagePlaybackHandler
{
    /// <summary>
    /// One queued health event. triggeredHit and triggeredHealthChange record which of its two
    /// halves have already played.
    /// </summary>
    private class HealthChangePlaybackInfo 
    {
        public VisualPlayerAgent source;
        public VisualPlayerAgent target;
        public EventBehaviourScriptableObject eso;
        public EventBehaviourScriptableObject abilityEso;
        /// <summary>
        /// Matched against the trigger id handed to PlaybackOnHitAsync. Negative ids are never
        /// caught up as older entries there or in TriggerRemainingPlaybacks.
        /// </summary>
        public int animationPlaybackId;
        public int teamTurnCounter;

        public bool triggeredHit;
        /// <summary>
        /// TriggerRemainingPlaybacks passes this as the hit animation type for hits that no
        /// interaction hit played. OnHealthChangedEvent leaves it at its default of zero.
        /// </summary>
        public int hitAnimationType;

        public bool healthEvent;
        public bool triggeredHealthChange;
        /// <summary>
        /// OnHealthChangedEvent overwrites these defaults from the event's string data. dmgType is
        /// matched against each effect's eventType, and dmgMag selects the hit sound and the Absorb
        /// special cases.
        /// </summary>
        public string dmgType = "dm_phys";
        public string dmgMag = "phys_normal";
        public int dmgValue;
        public int amountHP;
        public int prevHP;
        public bool isCritical;
        public bool isAlive;
        public bool isFeigningDeath;
        /// <summary>
        /// Effect ids snapshotted from the event. BehaviourHitReaction uses them instead of reading
        /// the target's current effects.
        /// </summary>
        public List<int> targetEffects;
    }

    private VisualManager visualManager;
    private GameplayScreen gameplayScreen;
    private BlackUnitySim unitySim;

    /// <summary>
    /// Pending entries in arrival order. Entries are not removed when they play; they stay until
    /// TriggerRemainingPlaybacks clears the list, so later hits still see them and
    /// HasFinishedPlayback stays false until that flush.
    /// </summary>
    private List< HealthChangePlaybackInfo > healthChangePlaybackList = new List< HealthChangePlaybackInfo >(8);
    private AgentPlaybackHandler agentPlaybackHandler;

    /// <summary>
    /// Static, so every instance shares it; ResetStaticVariables sets it back to zero.
    /// </summary>
    public static float spawnEndTime = 0;

    /// <summary>
    /// Resolves the screen, visual manager and simulation from the gameplay service locator, so
    /// those services must be registered before construction. The AgentPlaybackHandler is shared
    /// state: its trigger id counter and team-hit flag are read and written here.
    /// </summary>
    public DamagePlaybackHandler(AgentPlaybackHandler agentPlaybackHandler)
    {
        gameplayScreen = GameplayServiceLocatorHelper.Get< GameplayScreen >();
        visualManager = GameplayServiceLocatorHelper.Get< VisualManager >(); ;
        unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
        this.agentPlaybackHandler = agentPlaybackHandler;
    }

    public static void ResetStaticVariables()
    {
        spawnEndTime = 0f;
    }

    /// <summary>
    /// Spawns the behaviour's on-hit effects around the target, then the teammate-hit effects, but
    /// only while agentPlaybackHandler.triggerTeamHit is false.
    /// </summary>
    private void BehaviourHit(VisualPlayerAgent source, VisualPlayerAgent target, int parentBehaviourId, EventBehaviourScriptableObject eso, string dt)
    {
        if (eso != null)
        {
            List<VFXInfo> fxPackage = eso.GetFxPackage(CallType.OnHitTarget, parentBehaviourId);
            
            for (int i = 0; i < fxPackage.Count; i++)
            {
                if (target != null)
                {
                    // An empty eventType matches every damage type; otherwise it must equal dt
                    // exactly.
                    if (fxPackage[i].eventType == dt || fxPackage[i].eventType == "")
                    {
                        VisualPlayerAgent agent = fxPackage[i].vfxTargetAgentType.GetVFXTargetAgent(target, source, target);
                        FXAssetLinkage.SpawnHitVFX(fxPackage[i], source, agent);
                    }

                }
            }

            // The flag lives on the shared agent playback handler. Once one hit places
            // teammate-hit effects, later hits skip them until something clears it.
            if (!agentPlaybackHandler.triggerTeamHit)
            {
                List<VFXInfo> fxPackageOnTeammateHit = eso.GetFxPackage(CallType.OnTeammateGotHit, parentBehaviourId);
                if (fxPackageOnTeammateHit.Count > 0)
                {
                    var slotControllers = GameObject.FindObjectsOfType<SlotsContainer>();
                    for (int i = 0; i < fxPackageOnTeammateHit.Count; i++)
                    {
                        if (fxPackageOnTeammateHit[i].eventType == dt || fxPackageOnTeammateHit[i].eventType == "")
                        {
                            VisualPlayerAgent agent = fxPackageOnTeammateHit[i].vfxTargetAgentType.GetVFXTargetAgent(source, source, target);
                            var hitVFX = FXAssetLinkage.SpawnVFX(fxPackageOnTeammateHit[i], agent);

                            // Every active slot container moves the same effect to the summon slot
                            // for the target's faction, so with several active containers the last
                            // one wins. The flag is set only when at least one container is
                            // active.
                            for (int j = 0; j < slotControllers.Length; j++)
                            {
                                if (slotControllers[j].gameObject.activeSelf == true)
                                {
                                    Vector3 position = slotControllers[j].GetPositionForSummonSlot(target.GetSimObject().faction);
                                    hitVFX.position = position;
                                    agentPlaybackHandler.triggerTeamHit = true;
                                }
                            }
                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// True only when the queue is empty. After any queued event, that means
    /// TriggerRemainingPlaybacks has run.
    /// </summary>
    public bool HasFinishedPlayback()
    {
        return healthChangePlaybackList.Count == 0;
    }

    /// <summary>
    /// Plays the OnHitReaction effects of each effect on the target, filtered by damage type the
    /// same way as BehaviourHit.
    /// </summary>
    private void BehaviourHitReaction(VisualPlayerAgent source, VisualPlayerAgent target, string dt, List<int> activeEffects)
    {
        if (target != null)
        {
            // With no snapshot, reads the target's current effect ids and drops duplicates through
            // a HashSet, so an id listed twice plays its reaction once.
            if (activeEffects == null)
            {
                SimPlayerAgent simAgent = target.GetSimObject();
                HashSet<int> activeEffectsSet = new HashSet<int>(simAgent.GetActiveEffectIds());
                activeEffects = new List<int>(activeEffectsSet);
            }
           
            for (int k = 0; k < activeEffects.Count; k++)
            {
                int effectBehaviourSid = activeEffects[k];
                // Ids that don't resolve to an EventBehaviourScriptableObject are skipped.
                EventBehaviourScriptableObject esoReceiver = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(effectBehaviourSid) as EventBehaviourScriptableObject;

                if (esoReceiver != null)
                {
                    List<VFXInfo> reactionFxPackage = esoReceiver.GetFxPackage(CallType.OnHitReaction, -1);
                    for (int i = 0; i < reactionFxPackage.Count; i++)
                    {
                        if (reactionFxPackage[i].eventType == dt || reactionFxPackage[i].eventType == "")
                        {
                            VisualPlayerAgent agent = reactionFxPackage[i].vfxTargetAgentType.GetVFXTargetAgent(target, source, target);
                            FXAssetLinkage.SpawnHitVFX(reactionFxPackage[i], source, agent);
                        }
                    }
                }
            }
        }
    }

    public void OnHitFX(  VisualPlayerAgent visualAgentSource, VisualPlayerAgent visualAgentTarget, int parentBehaviourId, EventBehaviourScriptableObject eso, string dt, List<int> agentActiveEffects)
    {
        BehaviourHit(visualAgentSource, visualAgentTarget, parentBehaviourId, eso, dt);
        BehaviourHitReaction(visualAgentSource, visualAgentTarget, dt, agentActiveEffects);
    }

    /// <summary>
    /// eventValue is forwarded as the hit animation type. The id is captured before the increment,
    /// so consecutive hits get consecutive ids, such as 4 then 5. Interactions without an eso
    /// neither start playback nor consume an id.
    /// </summary>
    public void OnInteractionHit(InteractionPlaybackInfo currentInteraction, int eventValue, int eventOrder, int eventCount, int queueCount)
    {
        if (currentInteraction.eso != null)
        {
            unitySim.StartCoroutine(PlaybackOnHitAsync(agentPlaybackHandler.currentAnimationTriggerId, eventValue));

            agentPlaybackHandler.currentAnimationTriggerId++;
        }
    }

    /// <summary>
    /// After a 0.2 second delay, fires the agent-side invokes for this id, then walks the queue.
    /// Older entries with neither half fired and an id from 0 up to this id get their agent invokes
    /// and health playback now. Entries with exactly this id get their health playback. For
    /// example, with entries 3 and 5 pending and trigger 5 arriving, entry 3 is caught up before 5
    /// plays; an entry 6 waits.
    /// </summary>
    IEnumerator PlaybackOnHitAsync(int animationTriggerId, int hitAnimationType)
    {
        yield return new WaitForSeconds(0.2f);

        TryTriggerAgentPlayback(animationTriggerId);

        for (int i = 0; i < healthChangePlaybackList.Count; i++)
        {
            HealthChangePlaybackInfo healthPlayback = healthChangePlaybackList[i];
            if (healthPlayback.animationPlaybackId < animationTriggerId && healthPlayback.animationPlaybackId >= 0 &&
                !healthPlayback.triggeredHealthChange && !healthPlayback.triggeredHit)
            {
                TryTriggerAgentPlayback(healthPlayback.animationPlaybackId);
                TryTriggerHealthPlayback(healthPlayback, hitAnimationType);
            }
            if (healthPlayback.animationPlaybackId == animationTriggerId)
            {
                TryTriggerHealthPlayback(healthPlayback, hitAnimationType);
            }
        }
    }

    /// <summary>
    /// Forwards the id to the agent playback handler's three invoke queues: animation-related
    /// effects, info kickers and armor damage.
    /// </summary>
    private void TryTriggerAgentPlayback(int animationTriggerId)
    {
        agentPlaybackHandler.PlaybackAnimationRelatedEffectInvokes(animationTriggerId);
        agentPlaybackHandler.PlaybackInfoKickerInvokes(animationTriggerId);
        agentPlaybackHandler.PlaybackArmorDamageInvokes(animationTriggerId);
    }

    /// <summary>
    /// Tries the hit reaction before the health change, so the hit animation starts before the
    /// kicker and health bar update.
    /// </summary>
    private void TryTriggerHealthPlayback(HealthChangePlaybackInfo playback, int hitAnimationType)
    {
        TryTriggerOnHitAnimation(playback, hitAnimationType);
        TryTriggerOnHealthChange(playback);
    }

    /// <summary>
    /// Final flush. Calls the info kicker and armor damage playbacks with id -1 and true and clears
    /// those event lists. It then settles every queued entry and empties the queue.
    /// </summary>
    public void TriggerRemainingPlaybacks()
    {
        agentPlaybackHandler.PlaybackInfoKickerInvokes(-1, true);
        agentPlaybackHandler.ClearInfoKickerEvents();

        agentPlaybackHandler.PlaybackArmorDamageInvokes(-1, true);
        agentPlaybackHandler.ClearArmorDamageEvents();

        // The most recently issued id; its entry, if any, is the reference for skipping stale
        // health changes below. For example, a counter of 6 gives 5.
        int lastAnimTrigger = agentPlaybackHandler.currentAnimationTriggerId - 1;
        var healthPlaybackLastAnimTrigger = healthChangePlaybackList.FirstOrDefault(x => x.animationPlaybackId == lastAnimTrigger);

        if (healthChangePlaybackList.Count > 0)
        {
            for (int i = 0; i < healthChangePlaybackList.Count; i++)
            {
                HealthChangePlaybackInfo healthPlayback = healthChangePlaybackList[i];
                // Hits not yet played get their animation here with the entry's stored hit
                // animation type, unless the target used its revive buff this turn.
                if (!healthPlayback.triggeredHit && !healthPlayback.target.GetSimObject().HasUsedReviveBuffThisTurn)
                {
                    TryTriggerOnHitAnimation(healthPlayback, healthPlayback.hitAnimationType);
                }

                var triggerAnimationBeforeLastTrigger = healthPlayback.animationPlaybackId >= 0 && healthPlayback.animationPlaybackId < agentPlaybackHandler.currentAnimationTriggerId;
                // Example: if entry 5 is the last trigger and has already changed health, an
                // untriggered entry 3 is skipped, so an older HP value never overwrites the newer
                // one.
                if (triggerAnimationBeforeLastTrigger)
                {
                    //if last trigger has already changed health, don't change health again on older animation trigger
                    if (healthPlaybackLastAnimTrigger != null && healthPlaybackLastAnimTrigger.triggeredHealthChange
                        && healthPlayback.animationPlaybackId < healthPlaybackLastAnimTrigger.animationPlaybackId) { continue; }
                }

                // Only positive damage gets a late health change. Afterwards the info bar is
                // hidden for a dead target or refreshed for a living one, judged by the sim
                // agent's current isAlive.
                if (!healthPlayback.triggeredHealthChange && healthPlayback.dmgValue > 0)
                {
                    TryTriggerOnHealthChange(healthPlayback);
                    bool agentIsAlive = healthPlayback.target.GetSimObject().isAlive;
                    if (healthPlayback.amountHP <= 0 && !agentIsAlive)
                    {
                        gameplayScreen.HideInfoBar(healthPlayback.target);
                    }
                    else if (agentIsAlive)
                    {
                        InfoBarHelper(healthPlayback.target);
                    }
                }
            }
        }
        // Clears unconditionally, so the health changes of skipped entries are dropped.
        healthChangePlaybackList.Clear();
    }

    /// <summary>
    /// Non-boss targets always show the bar. A boss shows it only when it is its challenger's eddie
    /// agent, matched by object id; otherwise the bar is hidden.
    /// </summary>
    private void InfoBarHelper(VisualPlayerAgent target)
    {
        if (target.GetSimObject().agentType != SimAgentTypes.Boss)
        {
            gameplayScreen.ShowInfoBar(target);
        }
        else
        {
            SimPlayerChallenger simPlayerChallenger = unitySim.GetPlayerChallengerByFaction(target.GetSimObject().faction);
            SimPlayerAgent eddieAgent = simPlayerChallenger.GetEddieAgent();
            bool IsEddieAgent = eddieAgent != null && eddieAgent.GetObjectId() == target.GetSimObject().GetObjectId();

            if (IsEddieAgent)
            {
                gameplayScreen.ShowInfoBar(target);
            }
            else
            {
                gameplayScreen.HideInfoBar(target);
            }
        }
    }

    /// <summary>
    /// The kicker and health bar update only when the sim agent is visible or flagged with
    /// forceUpdateHealth, and this clears that flag. Death handling needs amountHP of zero or less
    /// together with the event's alive flag being false.
    /// </summary>
    private void UpdateAgentHealth(HealthChangePlaybackInfo healthPlayback, bool canDie = true)
    {
        VisualPlayerAgent visualAgent = healthPlayback.target;
        visualAgent.isFeigningDeath = healthPlayback.isFeigningDeath;
        if (visualAgent.GetSimObject().isVisible || visualAgent.GetSimObject().forceUpdateHealth)
        {
            gameplayScreen.ShowDamageKicker(visualAgent, healthPlayback.dmgType, healthPlayback.dmgMag, healthPlayback.dmgValue,
                                            healthPlayback.isCritical);

            gameplayScreen.UpdateHealthBar(visualAgent, healthPlayback.amountHP);
            visualAgent.GetSimObject().forceUpdateHealth = false;
            
        }
        if (healthPlayback.amountHP <= 0 && !healthPlayback.isAlive)
        {
            SimPlayerAgent target = visualAgent.GetSimObject();
            gameplayScreen.HideInfoBar(visualAgent);
            if (canDie && target.isVisible) // check if visible to prevent double death animations on fighters when using revive kit
            {
                // && binds before ||, so Die plays when the sim agent feigns death, or when it is
                // neither on Team1 nor a Fighter. The arena death callbacks fire in either case.
                if (target.isFeigningDeath || target.faction != FactionType.Team1 && target.agentType != SimAgentTypes.Fighter)
                {
                    visualAgent.Die();
                }
                if (unitySim.CurrentBattleArena != null)
                {
                    if (unitySim.GetLocalPlayerFaction() == visualAgent.simObject.faction)
                    {
                        unitySim.CurrentBattleArena.OnPlayerCharacterDeath();
                    }
                    else
                    {
                        unitySim.CurrentBattleArena.OnOpponentCharacterDeath();
                    }
                }
            }
        }
    }

    /// <summary>
    /// iData layout read here: 2 is damage, 3 the resulting HP and 4 the previous HP, all stored as
    /// magnitudes via Abs. 5 is the critical flag, 6 the alive flag, 7 the behaviour sid, 8 the
    /// ability sid, 9 the animation trigger id, 10 the team turn counter, 11 the start index of
    /// effect ids and 13 the feign-death flag. stringData 0 and 1 are damage type and magnitude.
    /// </summary>
    public void OnHealthChangedEvent(BlackSimEvent simEvent)
    {
        HealthChangePlaybackInfo newHealthPlayback = new HealthChangePlaybackInfo();
        newHealthPlayback.healthEvent = true;
        newHealthPlayback.source = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.source.GetObjectId());
        newHealthPlayback.target = (VisualPlayerAgent)visualManager.GetVisualObject(simEvent.target.GetObjectId());
        newHealthPlayback.dmgType = simEvent.stringData[0];
        newHealthPlayback.dmgMag = simEvent.stringData[1];
        newHealthPlayback.dmgValue = Mathf.Abs(simEvent.iData[2]);
        newHealthPlayback.amountHP = Mathf.Abs(simEvent.iData[3]);
        newHealthPlayback.prevHP = Mathf.Abs(simEvent.iData[4]);
        newHealthPlayback.isCritical = simEvent.iData[5] == 1;
        newHealthPlayback.isFeigningDeath = simEvent.iData[13] == 1;
        newHealthPlayback.isAlive = simEvent.iData[6] == 1;
        newHealthPlayback.animationPlaybackId = simEvent.iData[9];
        newHealthPlayback.teamTurnCounter = simEvent.iData[10];

        newHealthPlayback.targetEffects = new List<int>();
        int effectStartIndex = simEvent.iData[11];
        // Effect ids run from the index stored in iData[11] to the end of the array. A start of 14
        // with length 17 yields iData[14], [15] and [16]; a start at or past the end yields an
        // empty list.
        for (int i = effectStartIndex; i < simEvent.iData.Length; i++)
        {
            newHealthPlayback.targetEffects.Add(simEvent.iData[i]);
        }

        int behaviourSid = simEvent.iData[7];
        int abilitySid = simEvent.iData[8];
        // Events with a behaviour are queued for playback synced to animation, and abilityEso
        // falls back to eso when there is no ability sid. Events without a behaviour apply health
        // at once and never enter the queue.
        if (behaviourSid >= 0)
        {
            newHealthPlayback.eso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(behaviourSid) as EventBehaviourScriptableObject;
            if (abilitySid >= 0)
            {
                newHealthPlayback.abilityEso = TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(abilitySid) as EventBehaviourScriptableObject;
            }
            else
            {
                newHealthPlayback.abilityEso = newHealthPlayback.eso;
            }
            OnHealthChangePlayback(newHealthPlayback);
        }
        else
        {
            UpdateAgentHealth(newHealthPlayback);
        }
    }

    /// <summary>
    /// Dead entries return false and leave triggeredHit unset. A missing target is marked handled
    /// so it is not tried again.
    /// </summary>
    private bool TryTriggerOnHitAnimation(HealthChangePlaybackInfo healthPlayback, int hitAnimationType)
    {
        bool output = false;

        if (!healthPlayback.isAlive)
        {
            return false;
        }
        if (healthPlayback.target == null)
        {
            healthPlayback.triggeredHit = true;
            return true;
        }
        // Requires a non-negative hit animation type, an active target and a negative damage type.
        // A hit that fails any check stays untriggered and can be tried again later.
        if (!healthPlayback.triggeredHit && hitAnimationType >= 0 && healthPlayback.target.isActiveAndEnabled && SimBaseStatUtils.IsNegativeDamageType(healthPlayback.dmgType))
        {
            healthPlayback.triggeredHit = true;

            VisualPlayerAgent visualAgent = healthPlayback.target;

            if (visualAgent.characterAnimator != null)
            {
                // The animation plays only for positive damage or an Absorb, but triggeredHit is
                // already set either way.
                if (healthPlayback.dmgValue > 0 || healthPlayback.dmgMag == "Absorb")
                {
                    visualAgent.characterAnimator.Hit(hitAnimationType);                    
                }                
            }
            // The stun pose and pending freeze wait until HasPendingAgentHealthPlaybacks finds no
            // queued entry for this agent whose hit or health change is still unplayed.
            if (visualAgent.characterAnimator != null && visualAgent.simObject.HasConditionDebuff("ed_stun") && !HasPendingAgentHealthPlaybacks(visualAgent))
            {
                visualAgent.characterAnimator.SetStun(true);
            }

            if (visualAgent.simObject.HasConditionDebuff("ed_freeze") && !HasPendingAgentHealthPlaybacks(visualAgent))
            {
                visualAgent.SetPendingConditionFreeze();
            }

            // Plays the light sound for the listed magnitudes and the heavy sound for phys_heavy
            // and Mage's Eye. mirrored and any other magnitude play no sound.
            switch (healthPlayback.dmgMag)
            {
                case "phys_normal":
                case "fixed":
                case "Absorb":
                case "Dead Pupil":
                    visualAgent.StartCoroutine(visualAgent.PlayCharacterFX(visualAgent.characterScriptableObject.characterFX.hitReactSFX_light));
                    break;
                case "phys_heavy":
                case "Mage's Eye":
                    visualAgent.StartCoroutine(visualAgent.PlayCharacterFX(visualAgent.characterScriptableObject.characterFX.hitReactSFX_heavy));
                    break;
                case "mirrored":                
                    break;
            }
            // For every hit that gets this far except Absorb and Mage's Eye, calls the arena's
            // critical-hit callback for the local player's or the opponent's side.
            if (unitySim.CurrentBattleArena != null && healthPlayback.dmgMag != "Absorb" && healthPlayback.dmgMag != "Mage's Eye")
            {
                if (unitySim.GetLocalPlayerFaction() == visualAgent.simObject.faction)
                {
                    unitySim.CurrentBattleArena.OnPlayerCriticalHitReceived();
                }
                else
                {
                    unitySim.CurrentBattleArena.OnOpponentCriticalHitReceived();
                }
            }
            output = true;
        }
        return output;
    }

    /// <summary>
    /// Fires once per entry. Hit effects spawn for positive damage or an Absorb, using the ability
    /// eso's id as parent behaviour id and the event's effect snapshot; health is then applied and
    /// the entry is marked.
    /// </summary>
    private bool TryTriggerOnHealthChange(HealthChangePlaybackInfo healthPlayback)
    {
        if (!healthPlayback.triggeredHealthChange)
        {
            if (healthPlayback.dmgValue > 0 || healthPlayback.dmgMag == "Absorb")
            {
                OnHitFX(healthPlayback.source, healthPlayback.target,healthPlayback.abilityEso.GetTunableObject().id, healthPlayback.eso, healthPlayback.dmgType, healthPlayback.targetEffects);                
            }
            UpdateAgentHealth(healthPlayback);

            healthPlayback.triggeredHealthChange = true;
            return true;
        }
        return false;
    }
    
    private void OnHealthChangePlayback(HealthChangePlaybackInfo newHealthPlayback)
    {
        healthChangePlaybackList.Add(newHealthPlayback);
    }

    /// <summary>
    /// True if any queued entry for the same sim object id still has its hit or its health change
    /// unplayed; entries with both played are ignored.
    /// </summary>
    private bool HasPendingAgentHealthPlaybacks(VisualPlayerAgent visualAgent)
    {
        for (int i=0; i < healthChangePlaybackList.Count;i++)
        {
            HealthChangePlaybackInfo healthPlayback = healthChangePlaybackList[i];
            if (healthPlayback.triggeredHealthChange && healthPlayback.triggeredHit)
            {
                continue;
            }
            if (healthPlayback.target.simObject.GetObjectId() == visualAgent.simObject.GetObjectId())
            {
                return true;
            }
        }
        return false;
    }
}
