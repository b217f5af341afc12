/*
 * Data-driven passive: a configured trigger type picks whether a list of effect bundles is applied
 * on invoke, on every update or on expiry, to targets resolved by name, with a per-target chance
 * roll. Before applying, it asks whether a living opponent can block passives; if one can, it sets
 * _passiveBlocked, and a later OnUpdate on the non-update path can clear the flag and apply the
 * bundles. _passiveProvoked stops invoke-time application from repeating. _agentTurnCounter
 * together with updateOncePerAgentTurn limits update-time application to once per agent turn, and
 * OnChallengerTurnEnd resets it. When the owner carries a certain condition debuff, OnUpdate
 * strips the effects the bundles would grant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lornetro;
using GARLETOR;

using online.common;
using common.x.tinyjson;
using online.common.services.photon;

[System.Serializable]
public class SimPassiveTemplateBehaviour : SimPassiveBehaviour, IEffectBundleOwner
{
    /// <summary>
    /// Returns the effectBundles field itself, so edits made through the interface change this
    /// behaviour's list.
    /// </summary>
    [Exclude]
    System.Collections.Generic.IList<SimEffectBundle> IEffectBundleOwner.EffectBundles
    {
        get
        {
            return effectBundles;
        }
    }

    [StringDropDown(typeof(SimPassiveTriggerType))]
    public string effectsTriggerType = AuthenticatePhotonClientResponse.StopAllConnections("ᾛ᾽ᾦᾨᾨᾪ᾽ᾀᾡᾊᾷ᾿ᾦ᾽ᾪ", 8143);
    
    [ReorderableList]
    public List<SimEffectBundle> effectBundles;

    [ExcludeIfDefault]
    public bool updateOncePerAgentTurn;

    /// <summary>
    /// Agent turn of the last update-time application; -1 means none since the last challenger turn
    /// end.
    /// </summary>
    private int _agentTurnCounter= -1;
    /// <summary>
    /// Set when an opponent blocked application; OnUpdate later consumes it to apply the bundles.
    /// </summary>
    private bool _passiveBlocked = false;
    /// <summary>
    /// Set by PassiveProvokeUniqueEffects, even when it has no bundles; it stops
    /// TryProvokeInitialEffects from running again.
    /// </summary>
    private bool _passiveProvoked = false;

    public SimPassiveTemplateBehaviour() : base() { }

    /// <summary>
    /// Runtime flags and the turn counter are copied along with configuration, so a clone keeps its
    /// source's blocked, provoked and turn state.
    /// </summary>
    public SimPassiveTemplateBehaviour(SimPassiveTemplateBehaviour copyFrom) : base(copyFrom)
    {
        _agentTurnCounter = -1;
        effectsTriggerType = AuthenticatePhotonClientResponse.StopAllConnections("╚╼╧╩╩╫╼╁╠╋╶╾╧╼╫", 9486);
        #pragma warning disable
        // Gives each clone its own scratch list for RemoveEffectsHelper.
        _effectsToRemove = new List<SimEffectBehaviour>();
        #pragma warning restore

        effectsTriggerType = copyFrom.effectsTriggerType;
        // Bundles are passed through SimEffectBundleEx.Clone rather than assigned directly from
        // the source.
        effectBundles = SimEffectBundleEx.Clone(copyFrom.effectBundles);
        _passiveBlocked = copyFrom._passiveBlocked;
        _passiveProvoked = copyFrom._passiveProvoked;
        updateOncePerAgentTurn = copyFrom.updateOncePerAgentTurn;
        _agentTurnCounter = copyFrom._agentTurnCounter;
    }

    public override SimEventBehaviour Clone()
    {
        return new SimPassiveTemplateBehaviour(this);
    }

    /// <summary>
    /// Both this and OnInvoke go through the same guarded helper, so whichever runs first applies
    /// the bundles and the other finds _passiveProvoked set.
    /// </summary>
    public override void ProvokeInitialEffects(BlackSimManager simManager)
    {
        TryProvokeInitialEffects(simManager);
    }

    public override void OnInvoke(BlackSimManager simManager)
    {
        TryProvokeInitialEffects(simManager);
    }

    private void TryProvokeInitialEffects(BlackSimManager simManager)
    {
        // Requires an instance that is not yet active and bundles that have not been applied yet.
        if(!_passiveProvoked && instance != null && !instance.isActive)
        {
            // Only two configured trigger types apply their bundles at invoke time.
            if (effectsTriggerType == AuthenticatePhotonClientResponse.StopAllConnections("⊛⊽⊦⊨⊨⊪⊽⊀⊡⊆⊡⊹⊠⊤⊪", 8911) ||
                effectsTriggerType == AuthenticatePhotonClientResponse.StopAllConnections("ᣪᣌᣗᣙᣙᣛᣌᣱᣐ\u18F7ᣐᣈᣑᣕᣛ\u18FFᣐᣚᣫᣎᣚᣟᣊᣛ", 6334))
            {
                SimPlayerAgent selfAgent = simManager.GetAgentByID(instance.selfId);
                // Applies when no opponent can block, the owner has passive talisman immunity, or
                // an anti-passive effect was removed this turn; otherwise it flags the block and
                // leaves _passiveProvoked false.
                if (!CanOpponentBlockPassives(simManager, selfAgent) ||
                    selfAgent.HasPassiveTalismanImmunity(simManager) ||
                    AntiPassiveRemoved(simManager, selfAgent))
                {
                    PassiveProvokeUniqueEffects(simManager, this.effectBundles, this, 0);
                }
                else
                {
                    _passiveBlocked = true;
                }
            }
        }
    }

    public override SimEventState OnUpdate(BlackSimManager simManager)
    {
        SimPlayerAgent selfAgent = simManager.GetAgentByID(instance.selfId);

        if (effectsTriggerType == AuthenticatePhotonClientResponse.StopAllConnections("", 6028) ||
            effectsTriggerType == AuthenticatePhotonClientResponse.StopAllConnections("⇯⇉⇒⇜⇜⇞⇉⇴⇕⇲⇕⇍⇔⇐⇞⇺⇕⇟⇮⇋⇟⇚⇏⇞", 8635))
        {
            // Same three-way block test as at invoke, repeated on every update for the
            // update-driven trigger types.
            if(!CanOpponentBlockPassives(simManager, selfAgent) ||
               selfAgent.HasPassiveTalismanImmunity(simManager) ||
               AntiPassiveRemoved(simManager, selfAgent))
            {
                //update Once Per statement
                if (!updateOncePerAgentTurn || _agentTurnCounter != simManager.GetAgentTurnCount())
                {
                    PassiveProvokeUniqueEffects(simManager, this.effectBundles, this, 0);
                    _agentTurnCounter = simManager.GetAgentTurnCount();
                }
            }
            else
            {
                _passiveBlocked = true;
            }
        }
        else if (selfAgent.HasConditionDebuff(AuthenticatePhotonClientResponse.StopAllConnections("᷎᷿᷊ᷮ᷁ᷛ᷆ᷜᷜ᷆ᷙ", 7599)) && this.effectBundles != null)
        {
            RemoveEffectsHelper(simManager, selfAgent);
        }
        else if(this._passiveBlocked)
        {
            this._passiveBlocked = false;
            PassiveProvokeUniqueEffects(simManager, this.effectBundles, this, 0);
        }

        return base.OnUpdate(simManager);
    }

    public override void OnChallengerTurnEnd(BlackSimManager simManager)
    {
        base.OnChallengerTurnEnd(simManager);
        // Reset after the base handling so the next agent turn starts with no recorded
        // application.
        _agentTurnCounter = -1;
    }

    #pragma warning disable
    /// <summary>
    /// Reused scratch buffer; RemoveEffectsHelper clears it before returning.
    /// </summary>
    private IList<SimEffectBehaviour> _effectsToRemove = new List<SimEffectBehaviour>();
    #pragma warning restore

    /// <summary>
    /// Collects matching effects first and removes them afterwards, so the active and pending
    /// collections are not changed while they are being enumerated. An id can be gathered more than
    /// once, which leads to repeated removal calls for that id.
    /// </summary>
    private void RemoveEffectsHelper(BlackSimManager simManager, SimPlayerAgent selfAgent)
    {
        for (int i = 0; i < this.effectBundles.Count; ++i)
        {
            int effectId = this.effectBundles[i].statusEffectId;
            foreach (SimEffectBehaviour behavior in selfAgent.GetActiveEffectsEnumerable())
            {
                if (behavior.id == effectId)
                {
                    _effectsToRemove.Add(behavior);   
                }
            }

            foreach (SimEffectBehaviour behaviour in selfAgent.GetPendingEffectsEnumerable())
            {
                if (behaviour.id == effectId)
                    _effectsToRemove.Add(behaviour);
            }
        }

        for (int i = 0; i < _effectsToRemove.Count; ++i)
        {
            selfAgent.RemoveAllEffectsWithId(simManager, _effectsToRemove[i].id);
        }

        _effectsToRemove.Clear();
    }


    private bool CanOpponentBlockPassives(BlackSimManager simManager, SimPlayerAgent selfAgent)
    {
        // Only living agents of the other factions are checked; with none, the method returns
        // false.
        List<SimPlayerAgent> opponents = simManager.GetLivingCharactersOfOtherFaction(selfAgent.faction, false);
        for (int i = 0; i < opponents.Count; ++i)
        {
            SimPlayerAgent opposingAgent = opponents[i];
            int passiveId = opposingAgent.PassiveId;
            // Opponents without a passive (negative id) cannot block.
            if (passiveId < 0)
                continue;

            // If either the owner or this behaviour is boss immune, no opponent counts as
            // blocking.
            bool shouldCheckTauntImmunity = !selfAgent.hasBossImmunity && !this.isBossImmune;
            if (shouldCheckTauntImmunity)
            {
                IList<string> debuffsApplied = simManager.GetDebuffsAppliedByEffect(passiveId);
                // For a string, FirstOrDefault returns null when nothing matches, so a non-null
                // result means the opponent's passive applies that configured debuff.
                if (debuffsApplied.FirstOrDefault((x) => x == AuthenticatePhotonClientResponse.StopAllConnections("ᘩᘆᘜᘁᘸᘉᘛᘛᘁᘞᘍ", 5736)) != null)
                {
                    return true;
                }

                // Immunity to this behaviour or to any of its bundles blocks only when the owner's
                // team has no anti-passive.
                if (opposingAgent.HasExtendedImmunityToEffect(simManager, this, false) || opposingAgent.HasExtendedImmunityToEffects(simManager, effectBundles, false))
                {
                    if (!this.OwnTeamHasAntiPassive(simManager, selfAgent))
                    {
                        return true;
                    }
                }
            }//end if
        }//end for

        return false;
    }

    bool OwnTeamHasAntiPassive(BlackSimManager simManager, SimPlayerAgent selfAgent)
    {
        // Scans every character the simulation returns for the owner's faction, including the
        // owner itself.
        List<SimPlayerAgent> fellowTeammates = simManager.GetCharactersOfFaction(selfAgent.faction);
        foreach (SimPlayerAgent playerAgent in fellowTeammates)
        {
            if (playerAgent.HasPassiveWithDebuff(simManager, AuthenticatePhotonClientResponse.StopAllConnections("⏃⏬⏶⏫⏒⏣⏱⏱⏫⏴⏧", 9090)))
            {
                return true;
            }
        }

        return false;
    }

    private bool AntiPassiveRemoved(BlackSimManager simManager, SimPlayerAgent selfAgent)
    {
        // True for any effect removed from the owner this turn that applies a configured status,
        // but only when both this behaviour and the owner are boss immune.
        IEnumerable<int> removedEffectIds = selfAgent.GetRemovedEffectIdsThisTurn();
        foreach(int removedEffectId in removedEffectIds) 
        {
            SimApplyStatusDebuffBehaviour behavior = 
                simManager.dataManager.GetTunableObjectOfType(SimDataTypes.Effects, removedEffectId, EffectCategories.Other) as SimApplyStatusDebuffBehaviour;
             if (behavior != null && behavior.debuffStatus == AuthenticatePhotonClientResponse.StopAllConnections("☟☰☪☷☎☿☭☭☷☨☻", 9822) && this.isBossImmune && selfAgent.hasBossImmunity)
                return true;
        }

        return false;
    }

    public override void OnExpire(BlackSimManager simManager)
    {
        SimPlayerAgent selfAgent = simManager.GetAgentByID(instance.selfId);

        // Negation of the apply test used elsewhere: a blocked passive returns here, which also
        // skips the teammate cleanup below.
        if(CanOpponentBlockPassives(simManager, selfAgent) &&
            !selfAgent.HasPassiveTalismanImmunity(simManager) &&
            !AntiPassiveRemoved(simManager, selfAgent))
        {
            return;
        }

        // Only the expiry trigger type applies bundles here, and it marks the behaviour consumed
        // first.
        if(effectsTriggerType == AuthenticatePhotonClientResponse.StopAllConnections("⊊⊬⊷⊹⊹⊻⊬⊑⊰⊛⊦⊮⊷⊬⊻", 8926))
        {
            isConsumed = true;
            PassiveProvokeUniqueEffects(simManager, this.effectBundles, this, 0);
        }
        // When the passive was applied to all teammates, this effect id is removed from every
        // other agent of the owner's challenger.
        if (applyAllTeammates)
        {
            SimPlayerChallenger challenger = simManager.GetPlayerChallengerByAgentId(instance.selfId);
            for(int i = 0; i < challenger.playerAgents.Count; ++i)
            {
                if(challenger.playerAgents[i] != selfAgent)
                    challenger.playerAgents[i].RemoveEffect(simManager, this.id, false, this.effectCategory);
            }
        }
    }

    /// <summary>
    /// Sets the priority and marks the passive provoked even when effectList is null or empty. Each
    /// bundle resolves its target name, possibly converted to a random variant, and rolls the
    /// chance per target, so one bundle can land on some targets and miss others.
    /// </summary>
    private void PassiveProvokeUniqueEffects(BlackSimManager bSimManager, List<SimEffectBundle> effectList, SimEffectBehaviour ebInstance, int inheritAmount)
    {
        effectPriority = passiveImportanceLevel;
        _passiveProvoked = true;
        if (effectList != null && effectList.Count > 0)
        {
            SimPlayerAgent selfAgent = bSimManager.GetAgentByID(ebInstance.instance.selfId);
            foreach(SimEffectBundle effectBundle in effectList)
            {
                String target = effectBundle.statusTarget;
                if(ShouldConvertTargeting(ebInstance.instance, effectBundle.statusTarget))
                {
                    target = SimBaseStatUtils.ConvertTargetingToRandom(target);
                }

                List<int> targetIdList = SimBaseStatUtils.GetTargetListByName(bSimManager, ebInstance.instance, target);
                foreach (int tempTarget in targetIdList)
                {
                    if (SimBaseStatUtils.ChanceTriggered(bSimManager, effectBundle.triggerChance, selfAgent))
                    {
                        SimPlayerAgent tAgent = bSimManager.GetAgentByID(tempTarget);
                        // Ids with no live agent lookup are skipped rather than aborting the
                        // remaining targets.
                        if(tAgent == null)
                        {
                            continue;
                        }
                        SimEffectBehaviour tEffect = bSimManager.dataManager.GetEventBehaviour<SimEffectBehaviour>(SimDataTypes.Effects, effectBundle.statusEffectId);

                        bool effectIsBuff    = tEffect.effectCategory == AuthenticatePhotonClientResponse.StopAllConnections("≒≹≻≽≨≵≪≹", 8732);
                        bool targetHasPassive = tAgent.HasCondition(AuthenticatePhotonClientResponse.StopAllConnections("◪◎◎◖◍◊◗◚", 9635));
                        // Buff-category effects are not given to targets carrying a certain
                        // condition.
                        if (effectIsBuff && targetHasPassive)
                        {
                            continue;
                        }

                        // Root and parent are both this behaviour; every caller in this class
                        // passes inheritAmount 0, so inheritValue is always 0 here, and the other
                        // fields come from the bundle or from this instance's parameters.
                        SimEffectVariables gBehaviour = new SimEffectVariables();
                        gBehaviour.rootBehaviourId = ebInstance.id;
                        gBehaviour.parentBehaviourId = ebInstance.id;
                        gBehaviour.parentBehaviourPriority = effectPriority;
                        gBehaviour.parentActionCategory = ebInstance.parameters.parentActionCategory;
                        gBehaviour.effectTriggerChance = ebInstance.parameters.effectTriggerChance;
                        gBehaviour.hitQualityResult = ebInstance.parameters.hitQualityResult;
                        gBehaviour.effectDuration = effectBundle.statusDuration;
                        gBehaviour.damageAffinityType = effectBundle.effectAffinity;
                        gBehaviour.inheritValue = inheritAmount;
                        gBehaviour.inheritPercentage = effectBundle.percentInheritAmount;
                        gBehaviour.effectValue = effectBundle.effectAmount;
                        gBehaviour.effectValueType = effectBundle.amountType;
                        gBehaviour.secondaryModifiers = effectBundle.secondaryModifiers;
                        gBehaviour.isPassiveSpawn = true;
                        gBehaviour.ApplyOnTurn = effectBundle.ApplyOnTurn;
                        gBehaviour.IsFromReflect = effectBundle.IsFromReflect;
                        gBehaviour.IsFromRevenge = effectBundle.IsFromRevenge;
                        gBehaviour.Target = target;
                        gBehaviour.ParentIsDOT = this.isDOT;
                        gBehaviour.ExpiryTypeOverride = effectBundle.ExpiryTypeOverride;
                        gBehaviour.SourceId = ebInstance.instance.sourceId;
                        gBehaviour.DontReflect = effectBundle.DontReflect;
                        gBehaviour.TriggerTimeOverride = effectBundle.TriggerTimeOverride;

                        //ADDING EFFECT
                        tAgent.AddEffect(bSimManager, effectBundle.statusEffectId,
                                              ebInstance.instance.sourceId, ebInstance.instance.selfTargetId, gBehaviour, this.instance.sourceTargetId);
                    }
                }//end foreach target
            }//end foreach effect
        }//end if
    }

    #region Targeting

    /// <summary>
    /// Converts only when the self or source target id is unset (negative) and the targeting name
    /// is one of three configured names.
    /// </summary>
    private bool ShouldConvertTargeting(EventBehaviourInstance instance, String targetingType)
    {
        if (instance.selfTargetId < 0 || instance.sourceTargetId < 0)
        {
            if (targetingType == AuthenticatePhotonClientResponse.StopAllConnections("⒪⒟⒌⒙⒛⒊Ⓙ⒒⒒⒇", 9470) ||
                targetingType == AuthenticatePhotonClientResponse.StopAllConnections("ᔾᔋᔘᔍᔏᔞᔯᔄᔏᔇᔓ", 5482) ||
                targetingType == AuthenticatePhotonClientResponse.StopAllConnections("ḤḑḂḗḕḄḱḜḜḉḾḟḄḣḕḜḖ", 7792))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

}
