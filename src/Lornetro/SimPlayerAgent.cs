/*
 * Models one combatant in a turn-based battle simulation: its stats, health, turn flags, equipped
 * talismans and cached abilities. Most effect, action and condition queries are forwarded to the
 * SimBehaviourComponent the agent owns. Health changes go through AdjustHealthPoint, which runs
 * trigger effects, clamps the result and records a HealthChangedActions event through the sim
 * manager. SetCharacter must run before the stat getters, because they read playerParams and
 * primaryCharacterDefinition without null checks. The copy constructor clones the behaviour
 * component, target manager and behaviour tree operator, and shares most other references with the
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GARLETOR;
using common.x.tinyjson;

namespace Lornetro
{
    [Serializable]
    public class SimPlayerAgent : BlackSimObject
    {
        #region Public Members
        /// <summary>
        /// Person that is using this Agent, along with Stats.
        /// </summary>
        public SimCharacterDefinition          primaryCharacterDefinition;
        /// <summary>
        /// Talismans of the augment family chosen by SetTalismanEffects for the present period.
        /// GetPassives reports each one as active unless augments are silenced.
        /// </summary>
        public List<SimTalismanDefinition>      talismanAugmentsList;
        /// <summary>
        /// Talismans of the passive family chosen by SetTalismanEffects. GetPassives asks the
        /// behaviour component whether each one's effect is currently held as a passive.
        /// </summary>
        public List<SimTalismanDefinition>      talismanPassiveList;
        /// <summary>
        /// Every talisman given to SetCharacter, in order, with no set grouping.
        /// GetTalismanPassiveCountsBySetId reads this list rather than the filtered lists above.
        /// </summary>
        IList<SimTalismanDefinition>            _allTalismansList;
        /// <summary>
        /// Cache of abilities that have statistic modifiers.
        /// </summary>
        public Dictionary<int, SimActionBehaviour>      abilityCache;
        /// <summary>
        /// Cleared at the start of every AdjustHealthPoint call, before the trigger effects run, so
        /// it only holds entries added during the current health change.
        /// </summary>
        public List<string>                             shieldReductionsTakenSoFar;

        /// <summary>
        /// Cloned, not shared, by the copy constructor, so targeting changes in a copied state do
        /// not reach the source agent.
        /// </summary>
        public SimTargetManager                         targetManager;
        /// <summary>
        /// Talismans that are not stat, augment or passive family, grouped by time period.
        /// GetActionId reads the setEffect of entry 0 for Extra1 and entry 1 for Extra2.
        /// </summary>
        public Dictionary<SimTimePeriods, List<SimTalismanDefinition>> talismanAbilitiesByTime;
        public ControlType controlType;

        /// <summary>
        /// Component responsible for executing agent behaviour.
        /// </summary>
        [Exclude]
        public SimBehaviourComponent                    behaviourComponent;

        /// <summary>
        /// Values from status effects currently applied.
        /// </summary>
        public fpInt32 chargeMod                                            = new fpInt32(2);
        /// <summary>
        /// The five current*Modifier fields scale the matching base stat as a percentage: the
        /// Current* getters compute stat * modifier / 100, so 100 leaves the stat unchanged. For
        /// example, ATK 80 with a modifier of 125 gives 80 * 125 / 100 = 100.
        /// </summary>
        public int currentAttackModifier                                    = 100;
        public int currentDefenseModifier                                   = 100;
        public int currentApModifier                                        = 100;
        public int currentMagicResistModifier                               = 100;
        public int currentSpModifier                                        = 100;

        /// <summary>
        /// Damage and healing modifiers use the same percentage scale, with 100 as the neutral
        /// value. SetCharacter may replace damageModifierAll through the scenario modifiers.
        /// </summary>
        public int damageModifierMagic                                      = 100;
        public int damageModifierPhysic                                     = 100;
        public int damageModifierTrue                                       = 100;
        public int damageModifierAll                                        = 100;
        public int healingModifier                                          = 100;
        /// <summary>
        /// Starts at 0 rather than 100. SetCharacter may replace it through the scenario modifiers
        /// for the accuracy domain.
        /// </summary>
        public int accuracyModifier                                         = 0;

        /// <summary>
        /// Copied into the health events that this agent raises for itself. InvokeActionState sets
        /// it back to 0 on every call.
        /// </summary>
        public int animationTriggerId                                       = 0;
        /// <summary>
        /// While set, AdjustHealthPoint only records a health event with zero change and leaves
        /// health untouched.
        /// </summary>
        public bool healthLockedByTrigger                                   = false;
        /// <summary>
        /// LoseTurn sets this flag and the copy constructor carries it over. No code in this file
        /// clears it.
        /// </summary>
        public bool extraTurnLockedByTrigger                                = false;

        /// <summary>
        /// Built by SetCharacter from the character definition. After that, scenario modifiers and
        /// talismans add to it. maxHP and every Current* stat read from it.
        /// </summary>
        public SimPlayerParameters playerParams;
        /// <summary>
        /// Current agent health.
        /// </summary>
        public int healthPoints                                             = 100;
        /// <summary>
        /// The CurrentPlayer* fields store the last value computed by the matching Current* getter.
        /// They are only refreshed when that getter is read, so they can lag behind modifier
        /// changes.
        /// </summary>
        [Exclude]
        public int CurrentPlayerATK;
        [Exclude]
        public int CurrentPlayerDEF;
        [Exclude]
        public int CurrentPlayerAP;
        [Exclude]
        public int CurrentPlayerMR;
        [Exclude]
        public int CurrentPlayerSP;
        /// <summary>
        /// How long till this agent can act again.
        /// </summary>
        public int cooldown;
        /// <summary>
        /// These flags are copied one by one in the copy constructor. isVisible gates
        /// AdjustHealthPoint, IsAvailable and UpdateActionState, and AddEffect uses it to decide
        /// which teammates receive passive spawns.
        /// </summary>
        public bool isBot                                                   = false;
        public bool isVisible;
        public bool isChanneling                                            = false;
        /// <summary>
        /// Flags.
        /// </summary>
        public bool hasActedThisTurn                                        = false;
        /// <summary>
        /// Carried over by the copy constructor. No code in this file reads or changes it.
        /// </summary>
        public int resetCounter                                             = 0;
        public bool forceUpdateHealth                                       = false;
        /// <summary>
        /// Cleared by ReviveHelper. In PVP, AddEffect checks it to decide whether a dead agent can
        /// still receive a revive effect.
        /// </summary>
        public bool isPermDead                                              = false;
        /// <summary>
        /// Set through SilenceAugments. GetPassives reports every augment as inactive while this is
        /// true.
        /// </summary>
        public bool isSilencedAugments                                      = false;

        /// <summary>
        /// Optional behaviour tree operator. InitBTree does nothing when it is null, and the copy
        /// constructor only clones it when the source has one.
        /// </summary>
        public BehaviourOperator btreeOperator;

        public int attackOrder;
        public int locatorPosition;
        [Exclude]
        public int battleLineDefId;
        public bool isTransformed                                           = false;
        public bool isDeathTriggered                                        = false;
        public bool isImmortal                                              = false;
        public bool hasBossImmunity                                         = false;

        /// <summary>
        /// Set by code outside this file. The copy constructor shares these arrays with the source
        /// instead of copying them.
        /// </summary>
        public int[] autoplayInteractionChances                             = null;
        public int[] autoplayEnergyInteractionChances                       = null;

        /// <summary>
        /// -1 until code outside this file assigns a slot. Both constructors reset it to -1 before
        /// any copy.
        /// </summary>
        public int slotId                                                   = -1;

        [Exclude]
        public long[] costumePartIds                                        = null;

        /// <summary>
        /// Set when the agent dies while it still has a resurrect condition or a revive modifier.
        /// ReviveHelper clears it, and every health event records it in slot 13.
        /// </summary>
        public bool isFeigningDeath                                         = false;
        #endregion

        #region Private Members
        /// <summary>
        /// Creates an empty agent with neutral 100% modifiers and 100 health, plus its own
        /// behaviour component, target manager and empty talisman collections. SetCharacter fills
        /// in the real stats afterwards.
        /// </summary>
        public SimPlayerAgent()
        {
            // The defaults repeat the field initialisers, so any code that edits one of these
            // defaults must change it in both places, and also in the copy constructor.
            abilityCache                    = new Dictionary<int, SimActionBehaviour>();
            shieldReductionsTakenSoFar      = new List<string>();
            chargeMod                       = new fpInt32(2);
            currentAttackModifier           = 100;
            currentDefenseModifier          = 100;
            currentApModifier               = 100;
            currentMagicResistModifier      = 100;
            currentSpModifier               = 100;
            damageModifierMagic             = 100;
            damageModifierPhysic            = 100;
            damageModifierTrue              = 100;
            damageModifierAll               = 100;
            healingModifier                 = 100;
            healthPoints                    = 100;
            slotId                          = -1;

            // The component is handed this agent as its owner, and the agent forwards most effect
            // and action calls to it.
            behaviourComponent              = new SimBehaviourComponent(this);
            talismanAbilitiesByTime         = new Dictionary<SimTimePeriods, List<SimTalismanDefinition>>();
            talismanAugmentsList            = new List<SimTalismanDefinition>();
            talismanPassiveList             = new List<SimTalismanDefinition>();
            // Initial capacity of 6 only reserves space. SetCharacter can add any number of
            // talismans.
            _allTalismansList               = new List<SimTalismanDefinition>(6);

            targetManager                   = new SimTargetManager();
            // -1 means no ability has been used yet. AssignAction, ReviveHelper and
            // OnChallengerTurnStart set the same value.
            LastUsedAbilityId               = -1;
        }
        /// <summary>
        /// Builds a copy of source for the given SimState. The behaviour component, target manager
        /// and behaviour tree operator are cloned, and abilityCache becomes a new dictionary
        /// holding the same action objects. Talisman lists, playerParams,
        /// shieldReductionsTakenSoFar, the autoplay arrays and costumePartIds are assigned by
        /// reference, so changing them in one state also changes them in the other.
        /// </summary>
        public SimPlayerAgent(SimState simState, SimPlayerAgent source) : base(source)
        {
            // These defaults are immediately overwritten by the copies below. They only matter for
            // a field that the copy block stops assigning.
            abilityCache                    = new Dictionary<int, SimActionBehaviour>();
            shieldReductionsTakenSoFar      = new List<string>();
            chargeMod                       = new fpInt32(2);
            currentAttackModifier           = 100;
            currentDefenseModifier          = 100;
            currentApModifier               = 100;
            currentMagicResistModifier      = 100;
            currentSpModifier               = 100;
            damageModifierMagic             = 100;
            damageModifierPhysic            = 100;
            damageModifierTrue              = 100;
            damageModifierAll               = 100;
            healingModifier                 = 100;
            healthPoints                    = 100;
            slotId                          = -1;

            // The cloned component is passed the new agent as its owner, so effects in the copy
            // act on the copy and not on source.
            behaviourComponent              = source.behaviourComponent.Clone(simState, this);
            primaryCharacterDefinition      = source.primaryCharacterDefinition;
            // Reference assignment: both agents share one dictionary, so SetTalismanEffects on
            // either one adds to the same lists.
            talismanAbilitiesByTime         = source.talismanAbilitiesByTime;
            talismanAugmentsList            = source.talismanAugmentsList;
            talismanPassiveList             = source.talismanPassiveList;
            _allTalismansList               = source._allTalismansList;
            playerParams                    = source.playerParams;
            chargeMod                       = source.chargeMod;
            currentAttackModifier           = source.currentAttackModifier;
            currentDefenseModifier          = source.currentDefenseModifier;
            currentApModifier               = source.currentApModifier;
            currentSpModifier               = source.currentSpModifier;
            currentMagicResistModifier      = source.currentMagicResistModifier;
            shieldReductionsTakenSoFar      = source.shieldReductionsTakenSoFar;
            damageModifierAll               = source.damageModifierAll;
            damageModifierMagic             = source.damageModifierMagic;
            damageModifierPhysic            = source.damageModifierPhysic;
            damageModifierTrue              = source.damageModifierTrue;
            healingModifier                 = source.healingModifier;
            accuracyModifier                = source.accuracyModifier;
            // A new dictionary, so adding or removing cache entries on one agent does not change
            // the other. The SimActionBehaviour values themselves are still shared.
            abilityCache                    = new Dictionary<Int32, SimActionBehaviour>(source.abilityCache);
            isBot                           = source.isBot;
            hasTurn                         = source.hasTurn;
            isVisible                       = source.isVisible;
            cooldown                        = source.cooldown;
            isChanneling                    = source.isChanneling;
            hasActedThisTurn                = source.hasActedThisTurn;
            forceUpdateHealth               = source.forceUpdateHealth;
            resetCounter                    = source.resetCounter;
            isPermDead                      = source.isPermDead;
            isFeigningDeath                 = source.isFeigningDeath;
            isSilencedAugments              = source.isSilencedAugments;
            healthPoints                    = source.healthPoints;
            faction                         = source.faction;
            controlType                     = source.controlType;
            attackOrder                     = source.attackOrder;
            battleLineDefId                 = source.battleLineDefId;
            locatorPosition                 = source.locatorPosition;
            isTransformed                   = source.isTransformed;
            isDeathTriggered                = source.isDeathTriggered;
            isImmortal                      = source.isImmortal;
            hasBossImmunity                 = source.hasBossImmunity;
            hasTutorialAccuracy             = source.hasTutorialAccuracy;

            targetManager                   = source.targetManager.Clone(simState);

            autoplayInteractionChances      = source.autoplayInteractionChances;
            autoplayEnergyInteractionChances= source.autoplayEnergyInteractionChances;

            if (source.btreeOperator != null)
            {
                btreeOperator               = source.btreeOperator.Clone();
            }

            slotId                          = source.slotId;

            costumePartIds                  = source.costumePartIds;

            animationTriggerId              = source.animationTriggerId;
            healthLockedByTrigger           = source.healthLockedByTrigger;
            extraTurnLockedByTrigger        = source.extraTurnLockedByTrigger;
            // The private-setter properties are copied here as well, because the constructor can
            // reach their setters. The revive, damage, special and extra-turn bookkeeping
            // therefore carries over into the cloned state.
            HasUsedReviveThisTurn           = source.HasUsedReviveThisTurn;
            HasUsedReviveBuffThisTurn       = source.HasUsedReviveBuffThisTurn;
            DamageTakenThisTurn             = source.DamageTakenThisTurn;
            BattleLineId                    = source.BattleLineId;

            HasUsedSpecialThisTurn          = source.HasUsedSpecialThisTurn;
            LastUsedAbilityId               = source.LastUsedAbilityId;
            ExtraTurnCount                  = source.ExtraTurnCount;
        }

        /// <summary>
        /// Read from the character definition, so it throws if SetCharacter has not yet assigned
        /// one. SetCharacter can change it to Boss.
        /// </summary>
        public SimAgentTypes agentType
        {
            get { return primaryCharacterDefinition.agentType; }
        }

        [Exclude]
        public SimActionBehaviour currentAction
        {
            // The current action lives in the behaviour component, so cloning the component also
            // carries the action into the copy.
            get { return behaviourComponent.currentAction; }
            private set { behaviourComponent.currentAction = value; }
        }

        public int maxHP
        {
            get
            {
                // playerParams.HP scaled by the global stat modifier. Before SetCharacter runs,
                // the value falls back to 100, matching the default healthPoints.
                return playerParams != null ? (playerParams.HP * (int)SimBaseStatUtils.globalMod) : 100;
            }
        }

        public bool isPrimaryAgent
        {
            get
            {
                // Boss agents count as primary here, so RemoveEffect, RemoveEffectsByCategory and
                // GetActionId treat them like Primary. AddEffect, GetSimTimePeriod and
                // CanAffordAction test for Primary only.
                return (agentType == SimAgentTypes.Primary || agentType == SimAgentTypes.Boss);
            }
        }

        public int CurrentHealthPoints
        {
            get
            {
                return healthPoints;
            }
        }
        public int CurrentHealthPointPercent
        {
            get
            {
                // Integer percentage, truncated: 37 of 120 HP gives 3700 / 120 = 30.
                return (100 * healthPoints) / maxHP;
            }
        }
        public int CurrentATK
        {
            get
            {
                // Each stat getter applies its percentage modifier to the base parameter and
                // stores the result in the matching CurrentPlayer* field before returning it.
                CurrentPlayerATK = (playerParams.ATK * currentAttackModifier) / 100;
                return CurrentPlayerATK;
            }
        }
        public int CurrentDEF
        {
            get
            {
                CurrentPlayerDEF = (playerParams.DEF * currentDefenseModifier) / 100;
                return CurrentPlayerDEF;
            }
        }
        public int CurrentAP
        {
            get
            {
                CurrentPlayerAP = (playerParams.AP * currentApModifier) / 100;
                return CurrentPlayerAP;
            }
        }
        public int CurrentSP
        {
            get
            {
                CurrentPlayerSP = (playerParams.SP * currentSpModifier) / 100;
                return CurrentPlayerSP;
            }
        }
        public int CurrentMR
        {
            get
            {
                CurrentPlayerMR = (playerParams.MR * currentMagicResistModifier) / 100;
                return CurrentPlayerMR;
            }
        }
        public int CurrentCoolDown
        {
            get
            {
                return cooldown;
            }
        }
        /// <summary>
        /// Raw turn flag. HasTurn() also requires the agent to be available, while this property
        /// does not.
        /// </summary>
        public bool hasTurn
        {
            get;
            set;
        }
     
        /// <summary>
        /// Write-only counterpart of btreeOperator. Anything set here is used by InitBTree and
        /// cloned by the copy constructor.
        /// </summary>
        [Exclude]
        public BehaviourOperator BTreeOperator
        {
            set { btreeOperator = value; }
        }
        public bool hasTutorialAccuracy
        {
            get;
            set;
        }
        //Revive info
        [Exclude]
        public bool HasUsedReviveThisTurn
        {
            get;
            set;
        }
        [Exclude]
        public bool HasUsedReviveBuffThisTurn
        {
            // Set only by ReviveBuff and cleared by ResetOnTeamTurnEnd.
            get;
            private set;
        }

        [Exclude]
        public int BattleLineId
        {
            // Set by SetCharacter from the battle line definition, and passed to
            // CreateEffectBehaviour when the character passive is built.
            get;
            private set;
        }

        public bool isAlive
        {
            // With positive health, the agent is alive unless it has the dead debuff. At zero
            // health, it still counts as alive while it holds the resurrect condition, so a
            // pending resurrection keeps it in play.
            get { return (CurrentHealthPoints > 0 ? !HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_DEAD) : HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_RESURRECT)); }
        }
        public bool isDead
        {
            get { return !isAlive; }
        }
        [Exclude]
        public int DamageTakenThisTurn
        {
            // Accumulates the signed, unclamped change applied by AdjustHealthPoint, so damage
            // makes it negative. ResetAgent and ResetOnTeamTurnEnd set it back to 0.
            get;
            private set;
        }

        [Exclude]
        public int PassiveId
        {
            get
            {
                // -1 when there is no definition or no passive effect object, so callers can test
                // for a missing passive without a null check.
                if (primaryCharacterDefinition == null || primaryCharacterDefinition.PassiveEffectObject == null)
                {
                    return -1;
                }

                return primaryCharacterDefinition.PassiveEffectObject.id;
            }
        }
        [Exclude]
        public bool HasUsedSpecialThisTurn
        {
            // True when the last assigned action is a Special. Cleared at the start of the
            // challenger's turn and on revive.
            get;
            private set;
        }
        [Exclude]
        public int LastUsedAbilityId
        {
            get;
            private set;
        }
        [Exclude]
        public int ExtraTurnCount
        {
            get;
            private set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Prepares the behaviour tree so it stays mounted after completion, and registers this
        /// agent's object id on its blackboard under the shared agent-id key. Does nothing when
        /// there is no operator.
        /// </summary>
        public void InitBTree(BlackSimManager simManager)
        {
            if (btreeOperator == null)
            {
                return;
            }
            btreeOperator.KeepMountOnCompleted = true;
            btreeOperator.IsMounted = true;
            // The key is registered with type int before it is set, because
            // SetBlackboardEntryByType writes to a key that already exists on the blackboard.
            BTree.BlackboardKey testKey = new BTree.BlackboardKey(BlackSimManager.STRING_KEY__BEHAVIOUR_AGENT_ID);
            btreeOperator.BehaviourTree.Blackboard.RegisterKey(testKey, typeof(int));
            btreeOperator.BehaviourTree.SetBlackboardEntryByType(testKey, GetObjectId());
        }
        /// <summary>
        /// Sets health directly, clamped to 0..maxHP. It runs no triggers and raises no event,
        /// unlike AdjustHealthPoint.
        /// </summary>
        public void AdjustRawHealthPoint(int newHealthPoint)
        {
            healthPoints = SimUtils.Clamp(newHealthPoint, 0, maxHP);
        }
        /// <summary>
        /// Applies a signed health change, where negative means damage. In order, it checks the
        /// early exits, applies crits and the barrier, lets trigger effects rewrite the amount and
        /// magnitude, clamps the new health, applies unkillable and immortal overrides, and records
        /// an event. On damage it then grants special energy, and on death it runs the death
        /// triggers and may kill the rest of a defeated team.
        /// </summary>
        public void AdjustHealthPoint(BlackSimManager simManager, SimEffectBehaviour seb, SimPlayerAgent sourceAgent, string dmgType, int rawDmgValue, string ptt, bool isCrit = false)
        {
            // Hidden agents ignore health changes completely: there is no event and no trigger.
            if (!isVisible)
            {
                return;
            }
            // Captured before any change, so both events below list the effects active when the
            // hit landed.
            int[] agentEffects = GetActiveEffectIds().ToArray();
            if (healthLockedByTrigger)
            {
                // The health lock still produces an event, with zero change and the same health
                // before and after, so listeners see the attempt even though nothing was applied.
                BlackSimEvent hcEvent = CreateHealthChangedEvent(sourceAgent, this, dmgType, SimBaseStatUtils.HEALTH__NONE, 0, healthPoints, healthPoints, isCrit, seb.id, seb.parameters.parentBehaviourId, seb.parameters.rootBehaviourId, seb.instance.sourceAnimationTriggerId, simManager.ActiveState.matchReferee.teamTurnCounter, agentEffects);
                simManager.AddSimEvent(hcEvent);
                return;
            }
            // Invincibility blocks damage silently, with no event and no trigger. Heals still pass
            // through.
            if (SimBaseStatUtils.IsNegativeDamageType(dmgType) && HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_INVINCIBLE))
            {
                return;
            }
            if (!SimBaseStatUtils.IsNegativeDamageType(dmgType) && HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_HEAL_BLOCK))
            {
                // A heal blocked by the heal-block debuff only shows the negative-heal kicker. It
                // produces no health event.
                seb.ShowKicker(simManager, SimBaseStatUtils.BEHAVIOUR_KICKER__NEGATIVE_HEAL);
                return;
            }
            // The crit multiplier is a percentage of the raw value, computed with integer math
            // before it becomes fixed point.
            fpInt32 adjustedAmount = isCrit ? ((rawDmgValue * SimBaseStatUtils.CRITIAL_MULTIPLIER) / 100) : rawDmgValue;
            shieldReductionsTakenSoFar.Clear();

            // The magnitude is taken from the raw value, before the crit and barrier. Trigger
            // effects can still replace it through the ref argument.
            string dmgMagnitude = GetDamageMagnitude(this, rawDmgValue);
            SimEffectVariables vars = seb.parameters;
            // This writes into the effect's own parameter object, so the damage affinity stays set
            // on seb after this call returns.
            vars.damageAffinityType = dmgType;

            // Any ptt other than the positive-health type, including heals passed with another
            // type, fires the on-damage-raw trigger.
            string triggerType = ptt == SimBaseStatUtils.EFFECT_TYPE__POSITIVE_HEALTH ? SimBaseStatUtils.TRIGGER_ON_HEAL_RAW : SimBaseStatUtils.TRIGGER_ON_DAMAGE_RAW;
            string extraParam = seb.parameters.isPassiveSpawn ? SimBaseStatUtils.EFFECT_PASSIVE_SPAWN : seb.instance.sourceAnimationTriggerId.ToString();
            // A barrier zeroes incoming damage, but the on-damage triggers still run with the zero
            // amount.
            if (SimBaseStatUtils.IsNegativeDamageType(dmgType) && HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_BARRIER))
            {
                adjustedAmount = 0;
            }
            
            // Active effects receive the amount both by value, as the original, and by ref, so
            // shields and similar effects can reduce adjustedAmount and change dmgMagnitude before
            // health is touched.
            TriggerEffectEvents(simManager, triggerType, sourceAgent, vars, adjustedAmount, ref adjustedAmount, ref dmgMagnitude, extraParam);

            int prevHealthPoint = healthPoints;
            // Clamped to 0..maxHP. For example, 50 health with -70 damage gives 0, and 90 health
            // with a +30 heal on 100 max gives 100.
            healthPoints = SimUtils.Clamp(healthPoints + adjustedAmount.ToInt(), 0, maxHP);
            DamageTakenThisTurn = DamageTakenThisTurn + adjustedAmount.ToInt();
            // Runs after the clamp, so any hit that would reach 0 leaves the agent at 1 while it
            // is unkillable.
            if (HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_UNKILLABLE) && healthPoints <= 0)
            {	//abilities causing lethal damage leave agent at 1 hp
                healthPoints = 1;
            }

            // Runs after the unkillable check and overrides it: an immortal agent returns to full
            // health after every change, even one that reduces it.
            if (isImmortal)
            {
                healthPoints = maxHP;
            }

            BlackSimEvent hcEvent1 = CreateHealthChangedEvent(sourceAgent, this, dmgType, dmgMagnitude, adjustedAmount.ToInt(), healthPoints, prevHealthPoint, isCrit, seb.id, seb.parameters.parentBehaviourId, seb.parameters.rootBehaviourId, seb.instance.sourceAnimationTriggerId, simManager.ActiveState.matchReferee.teamTurnCounter, agentEffects);
            simManager.AddSimEvent(hcEvent1);

            // Only damage grants special energy. The amount is the post-trigger value, which is
            // negative.
            if (adjustedAmount < 0)
            {
                IncrementSpecialOnDamage(simManager, adjustedAmount.ToInt());
            }
           
            if(isDead)
            {
                // Decided before the team-death check. An agent with a resurrect condition or a
                // pending revive modifier does not end its team's fight.
                isFeigningDeath = HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_RESURRECT) || behaviourComponent.HasActiveEffectsOfType<SimReviveModifier>();

                // The team-wipe rule applies only to primary agents outside PVP. When the
                // challenger has no living members left, every other visible agent of that
                // challenger is killed through DelayedTeamDeath.
                if (isPrimaryAgent && !isFeigningDeath && !simManager.IsAPVPEnabled)
                {
                    SimPlayerChallenger playerChallenger = simManager.GetPlayerChallengerByAgentId(GetObjectId());

                    if (!playerChallenger.IsAlive())
                    {
                        for (int i = 0; i < playerChallenger.playerAgents.Count; i++)
                        {
                            if (playerChallenger.playerAgents[i].isVisible && playerChallenger.playerAgents[i] != this)
                                playerChallenger.playerAgents[i].DelayedTeamDeath(simManager, seb);
                        }
                    }
                }

                // The dying agent's on-death-self triggers run first, then the source's
                // on-death-kill triggers, with this agent as the other party. sourceAgent must be
                // non-null here.
                TriggerEffectEvents(simManager, SimBaseStatUtils.TRIGGER_ON_DEATH_SELF, sourceAgent, vars, adjustedAmount, ref adjustedAmount, ref dmgMagnitude, string.Empty);
                sourceAgent.TriggerEffectEvents(simManager, SimBaseStatUtils.TRIGGER_ON_DEATH_KILL, this, vars, adjustedAmount, ref adjustedAmount, ref dmgMagnitude, string.Empty);
            }
        }
        /// <summary>
        /// Packs a health change into a HealthChangedActions event: damage type and magnitude go in
        /// stringData, and the numbers go in iData. Slots 0 and 1 are not written here.
        /// </summary>
        public BlackSimEvent CreateHealthChangedEvent(SimObject sourceAgent, SimObject targetAgent, string dmgType, string dmgMagnitude, int rawDamage, int newHealthPoint, int prevHealthPoint, bool isCrit, int effectBehaviourId, int parentBehaviourId, int rootBehaviourId, int animTriggerId, int teamTurnCounter, int[] agentEffects = null)
        {
            BlackSimEvent simEvent          = new BlackSimEvent(BlackSimEvent.Type.HealthChangedActions, sourceAgent, targetAgent);
            int effectsCount                = 0;
            if(agentEffects != null)
            {
                effectsCount                = agentEffects.Length;
            }
            // Effect ids start at index 14, and that start index is also stored in slot 11. With
            // three active effects the array has 17 entries, and the ids sit at 14, 15 and 16.
            int offset                      = 14;
            simEvent.stringData             = new string[] { dmgType, dmgMagnitude };
            simEvent.iData                  = new int[offset + effectsCount];
            simEvent.iData[2]               = rawDamage;
            simEvent.iData[3]               = newHealthPoint;
            simEvent.iData[4]               = prevHealthPoint;
            simEvent.iData[5]               = isCrit ? 1 : 0;
            // Slots 6 and 13 are read from this agent, not from targetAgent, whichever target is
            // passed in.
            simEvent.iData[6]               = isAlive ? 1 : 0;
            simEvent.iData[7]               = effectBehaviourId;
            simEvent.iData[8]               = parentBehaviourId;
            simEvent.iData[9]               = animTriggerId;
            simEvent.iData[10]              = teamTurnCounter;
            simEvent.iData[11]              = offset;
            simEvent.iData[12]              = rootBehaviourId;
            simEvent.iData[13]              = isFeigningDeath ? 1 : 0;
            for(int i = 0; i < effectsCount; ++i)
            {
                simEvent.iData[offset + i]  = agentEffects[i];
            }
            return(simEvent);
        }

        /// <summary>
        /// Returns the single primary definition for any time period passed in.
        /// </summary>
        public SimCharacterDefinition GetCurrentCharacterDefinition(SimTimePeriods timePeriod)
        {
            return primaryCharacterDefinition;
        }
        /// <summary>
        /// Used by the sim state copy. It delegates to the copy constructor, which clones the
        /// component and target manager for the new state.
        /// </summary>
        protected override SimObject Clone(SimState simState)
        {
            return new SimPlayerAgent(simState, this);
        }
        /// <summary>
        /// Gives the agent its turn back and counts how many extra turns it has had this team turn.
        /// </summary>
        public void SetExtraTurn()
        {
            hasTurn = true;
            ExtraTurnCount++;
        }

        public bool HasTurn()
        {
            return hasTurn && IsAvailable();
        }
        /// <summary>
        /// An agent is available only while alive, visible, and neither frozen nor stunned. HasTurn
        /// and many callers use this as their precondition.
        /// </summary>
        public bool IsAvailable()
        {
            return isAlive && isVisible && !HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_FREEZE) && !HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN);
        }
        /// <summary>
        /// Besides ending the turn, this marks the agent as having acted and sets
        /// extraTurnLockedByTrigger.
        /// </summary>
        public void LoseTurn()
        {
            hasTurn = false;
            hasActedThisTurn = true;
            extraTurnLockedByTrigger = true;
        }

        /// <summary>
        /// The taunt debuff's conditionValue holds the id of another agent. The taunt counts only
        /// while that agent exists and is alive.
        /// </summary>
        public bool IsTaunted(BlackSimManager bSimManager)
        {
            SimApplyStatusDebuffBehaviour tauntEffect = behaviourComponent.GetConditionStatusDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_TAUNT);
            if (tauntEffect != null)
            {
                int tauntAgentId = tauntEffect.conditionValue;
                SimPlayerAgent tauntedAgent = bSimManager.GetAgentByID(tauntAgentId);
                if (tauntedAgent != null && tauntedAgent.isAlive)
                {
                    return true;
                }
                // The taunt points at a missing or dead agent, so it is expired here and the check
                // reports false.
                RemoveConditionEffectDebuff(bSimManager, SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_TAUNT);
            }

            return false;
        }

        /// <summary>
        /// Kills a living agent outright with no triggers on other agents. Its own on-death-self
        /// triggers run with this agent as both parties. Dead agents are left unchanged.
        /// </summary>
        public void Suicide(BlackSimManager bSimManager, string dmgType = "Physical")
        {
            if (isAlive)
            {
                fpInt32 prevHealthPoint         = healthPoints;
                String dmgMagn                  = SimBaseStatUtils.HEALTH__DEATH;
                healthPoints                    = 0;
                int[] agentEffects              = GetActiveEffectIds().ToArray();

                // The event carries the whole previous health as a negative change, with no
                // behaviour id (-1). The death magnitude string is only passed to the triggers
                // below.
                BlackSimEvent hcEvent           = CreateHealthChangedEvent(this, this, dmgType, SimBaseStatUtils.HEALTH__MINOR, -prevHealthPoint.ToInt(), 0, prevHealthPoint.ToInt(), false, -1, 0, 0, animationTriggerId, bSimManager.ActiveState.matchReferee.teamTurnCounter, agentEffects);
                bSimManager.AddSimEvent(hcEvent);

                SimEffectVariables vars = new SimEffectVariables();
                TriggerEffectEvents(bSimManager, SimBaseStatUtils.TRIGGER_ON_DEATH_SELF, this, vars, prevHealthPoint, ref prevHealthPoint, ref dmgMagn, string.Empty);
            }
        }

        /// <summary>
        /// Used when a team is wiped. It zeroes a living agent's health and records a health event
        /// tied to the effect that caused the wipe. No death triggers run for this agent.
        /// </summary>
        public void DelayedTeamDeath(BlackSimManager bSimManager, SimEffectBehaviour seb)
        {
            if (isAlive)
            {
                fpInt32 prevHealthPoint = healthPoints;
                healthPoints = 0;
                int[] agentEffects = GetActiveEffectIds().ToArray();

                BlackSimEvent hcEvent = CreateHealthChangedEvent(this, this, SimBaseStatUtils.EFFECT_TYPE__NEGATIVE_HEALTH_ACCEPTABLE, SimBaseStatUtils.EFFECT_PASSIVE_BET_WON, -prevHealthPoint.ToInt(), 0, prevHealthPoint.ToInt(), false, seb.id, seb.parameters.parentBehaviourId, seb.parameters.rootBehaviourId, 999, bSimManager.ActiveState.matchReferee.teamTurnCounter, agentEffects);
                SimObject.simManager.AddSimEvent(hcEvent);
            }
        }
 
        /// <summary>
        /// Drops health to exactly 1 whatever it was, and records the snipe secondary-damage
        /// magnitude. With 40 health the event carries a change of -39, new health 1 and previous
        /// 39.
        /// </summary>
        public void Hurt(BlackSimManager bSimManager, string dmgType = "Physical")
        {
            fpInt32 prevHealthPoint = healthPoints - 1;
            healthPoints = 1;
            int[] agentEffects = GetActiveEffectIds().ToArray();

            BlackSimEvent hcEvent                           = CreateHealthChangedEvent(this, this, dmgType, SimBaseStatUtils.SECONDARY_DAMAGE__SNIPE, -prevHealthPoint.ToInt(), 1, prevHealthPoint.ToInt(), false, -1, 0, 0, animationTriggerId, bSimManager.ActiveState.matchReferee.teamTurnCounter, agentEffects);
            bSimManager.AddSimEvent(hcEvent); 
        }

        /// <summary>
        /// Full-health revive that force-expires effects and clears the revive-used flag.
        /// </summary>
        public void Revive(BlackSimManager bSimManager)
        {
            HasUsedReviveThisTurn = false;
            ReviveHelper(bSimManager, maxHP, true);
        }

        /// <summary>
        /// Revive with a chosen health value that keeps effects unexpired. The caller decides
        /// whether it counts as the turn's revive.
        /// </summary>
        public void Revive(BlackSimManager bSimManager, int reviveHP, bool markReviveAsUsed)
        {
            HasUsedReviveThisTurn = markReviveAsUsed;
            ReviveHelper(bSimManager, reviveHP, false);
        }

        /// <summary>
        /// Revive from a buff. It marks the buff as used this team turn and force-expires effects.
        /// </summary>
        public void ReviveBuff(BlackSimManager bSimManager, int reviveHP)
        {
            HasUsedReviveBuffThisTurn = true;
            ReviveHelper(bSimManager, reviveHP, true);
        }

        /// <summary>
        /// Shared revive steps: clamp the health, restore the turn flags, clear the death-related
        /// flags, reset the behaviour component, then record a revive event whose change equals the
        /// new health and whose previous health is 0.
        /// </summary>
        private void ReviveHelper(BlackSimManager bSimManager, int reviveHP, bool forceExpireEffects)
        {
            healthPoints = reviveHP;
            healthPoints = SimBaseStatUtils.Clamp(healthPoints, 0, maxHP);
            // An agent that had not yet acted gets its turn back. One that already acted keeps
            // whatever hasTurn was.
            hasTurn = !hasActedThisTurn || hasTurn;
            isDeathTriggered = false;
            isPermDead = false;
            isChanneling = false;
            isFeigningDeath = false;

            // Passes resetDead as true, because isAlive can still be false at this point and
            // ResetAgent would otherwise skip the reset.
            ResetAgent(bSimManager, true, forceExpireEffects);

            int[] agentEffects = GetActiveEffectIds().ToArray();
            BlackSimEvent hcEvent = CreateHealthChangedEvent(this, this, SimBaseStatUtils.TRIGGER_ON_REVIVE, SimBaseStatUtils.HEALTH__HEAL, healthPoints, healthPoints, 0, false, -1, 0, 0, animationTriggerId, bSimManager.ActiveState.matchReferee.teamTurnCounter, agentEffects);
            bSimManager.AddSimEvent(hcEvent);

            HasUsedSpecialThisTurn = false;
            LastUsedAbilityId = -1;
        }
 
        /// <summary>
        /// The cached copy carries the level data applied by CacheAbilitiesWithLevel, so it is
        /// preferred. Ids not in the cache are created from base data by id.
        /// </summary>
        public void AssignAction(BlackSimManager simManager, int id)
        {
            if (abilityCache.ContainsKey(id))
            {
                currentAction = simManager.CreateActionBehaviour(abilityCache[id]);
            }
            else
            {
                currentAction = simManager.CreateActionBehaviour(id);
            }
            // A null action clears the special flag and stores -1 as the last used ability.
            HasUsedSpecialThisTurn = currentAction != null && currentAction.actionCategory == SimActionCategory.Special;
            LastUsedAbilityId = currentAction != null ? currentAction.id : -1;
        }
        public void AssignAction(BlackSimManager simManager, SimActionBehaviour action)
        {
            currentAction = simManager.CreateActionBehaviour(action);
            HasUsedSpecialThisTurn = currentAction != null && currentAction.actionCategory == SimActionCategory.Special;
            LastUsedAbilityId = currentAction != null ? currentAction.id : -1;
        }
        /// <summary>
        /// Only drops the reference. RemoveActiveAction below also removes the action from the
        /// component.
        /// </summary>
        public void RemoveCurrentAction()
        {
            currentAction = null;
        }
        public void RemoveActiveAction(BlackSimManager simManager)
        {
            if (currentAction != null)
            {
                behaviourComponent.RemoveAction(simManager, currentAction);
                currentAction = null;
            }
        }

        public bool HasNewEffects()
        {
            return behaviourComponent.HasNewEffects();
        }

        /// <summary>
        /// Builds a fresh passive behaviour for the character's passive effect id, tied to this
        /// agent's battle line. It returns null when the id is not positive or the created effect
        /// is not a passive.
        /// </summary>
        public SimPassiveBehaviour GetPassiveBehaviour(BlackSimManager bSimManager)
        {
            if (primaryCharacterDefinition.passiveEffect > 0) 
            {
                return bSimManager.CreateEffectBehaviour(primaryCharacterDefinition.passiveEffect, BattleLineId) as SimPassiveBehaviour;
            }
            return null;
        }
        public void AddPassive(BlackSimManager simManager, SimPassiveBehaviour sPassive, int passiveLvL) 
        {
            if (sPassive != null)
            {
                behaviourComponent.AddPassive(simManager, sPassive, passiveLvL);
            }
        }
        /// <summary>
        /// Registers the character's passive by id with this agent as the source, and only when the
        /// id is positive.
        /// </summary>
        public void AddPassive(BlackSimManager simManager, int passiveLvL)
        {
            if (primaryCharacterDefinition.passiveEffect > 0)
            {
                behaviourComponent.AddPassive(simManager, primaryCharacterDefinition.passiveEffect, passiveLvL, GetObjectId());
            }
        }

        /// <summary>
        /// Initialises the agent from a battle character entry. Base parameters come from the
        /// definition, then scenario modifiers and talisman stats adjust them, health is set to the
        /// resulting maximum, talismans are sorted into families, and every ability slot is cached
        /// with its level.
        /// </summary>
        public void SetCharacter(BlackSimManager simManager, SimScenarioData.BattleCharacterDef characterDef, SimModifierTarget target, SimModifierHelper activeMods)
        {
            BattleLineId = characterDef.battleLineDefId;
            primaryCharacterDefinition = characterDef.characterDefinition;
            // Rebuilds the parameters, so calling SetCharacter twice starts the stats over.
            // _allTalismansList and the talisman family lists keep growing, however.
            playerParams = new SimPlayerParameters(primaryCharacterDefinition);
            
            if(activeMods != null)
            {
                playerParams.AdjustParams(target, activeMods);
                damageModifierAll = activeMods.CalculateFinalValue(target, SimModifierDomain.DAMAGE, damageModifierAll);
                accuracyModifier = activeMods.CalculateFinalValue(target, SimModifierDomain.ACCURACY, accuracyModifier);
            }
            //Add Talismans
            if (characterDef.talismanDefinitionList != null)
            {
                foreach (SimTalismanDefinition talismanDefinition in characterDef.talismanDefinitionList)
                {
                    _allTalismansList.Add(talismanDefinition);
                    playerParams.AdjustParams(talismanDefinition);
                }
            }

            // Set after all stat adjustments, so the agent starts at the adjusted maximum.
            // SetTalismanEffects then writes this value back into playerParams.HP.
            healthPoints = maxHP;
            hasBossImmunity = characterDef.hasImmunity;
            SetTalismanEffects(characterDef.talismanDefinitionList, SimTimePeriods.Present);

            // Eight ability slots are cached, and any slot with id 0 or less is skipped. A
            // duplicate id keeps the version cached first.
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.basicAbilityPast, primaryCharacterDefinition.basicAbilityPastLevel);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.basicAbilityPresent, primaryCharacterDefinition.basicAbilityPresentLevel);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.basicAbilityFuture, primaryCharacterDefinition.basicAbilityFutureLevel);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.energyAbilityPast, primaryCharacterDefinition.energyAbilityPastLevel);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.energyAbilityPresent, primaryCharacterDefinition.energyAbilityPresentLevel);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.energyAbilityFuture, primaryCharacterDefinition.energyAbilityFutureLevel);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.specialAbility_1, primaryCharacterDefinition.specialAbility_1Level);
            CacheAbilitiesWithLevel(simManager, primaryCharacterDefinition.specialAbility_2, primaryCharacterDefinition.specialAbility_2Level);

            attackOrder = characterDef.attackOrder;
            battleLineDefId = characterDef.battleLineDefId;
            locatorPosition = characterDef.locatorPosition;
            costumePartIds = characterDef.costumePartIds;
            if (characterDef.isBoss)
            {
                // This changes agentType on the definition object itself, so every agent or copy
                // holding the same definition also reports Boss.
                primaryCharacterDefinition.agentType = SimAgentTypes.Boss;
            }
        }

        /// <summary>
        /// Counts passive-family talismans per set id across every equipped talisman, without
        /// applying the set-size grouping. TryGetValue leaves the count at 0 for a set seen for the
        /// first time.
        /// </summary>
        public IDictionary<int, int> GetTalismanPassiveCountsBySetId()
        {
            Dictionary<int, int> output = new Dictionary<int, int>(3);

            for (int i = 0; i < _allTalismansList.Count; ++i)
            {
                SimTalismanDefinition definition = _allTalismansList[i];
                if (definition.talismanType != SimBaseStatUtils.TALISMAN_FAMILY_PASSIVE)
                {
                    continue;
                }

                int setId = definition.setEffectId;
                int currCount;
                output.TryGetValue(setId, out currCount);
                output[setId] = currCount + 1;
            }
            return output;
        }

        /// <summary>
        /// Caches the data-manager action for an ability id, with level data applied. Level 1 uses
        /// base data. Higher levels pass abilityLevel - 2 to ApplyAbilityLevelData, so level 3
        /// applies index 1. Nothing is cached when the action or its level definition is missing.
        /// </summary>
        private void CacheAbilitiesWithLevel(BlackSimManager bSimManager, int abilityID, int abilityLevel)
        {
            if (abilityID > 0)
            {
                int levelID = abilityLevel - 1;
                SimActionBehaviour action = bSimManager.dataManager.GetEventBehaviour<SimActionBehaviour>(SimDataTypes.Actions, abilityID);
                SimAbilityLevelDefinition abilityDef = primaryCharacterDefinition.GetAbilityLevelDefinitionByActionID(abilityID);
                if (action != null && abilityDef != null)
                {
                    if (levelID > 0)
                    {
                        int leveledID = levelID - 1;
                        SimBaseStatUtils.ApplyAbilityLevelData(action, abilityDef, leveledID);
                    }
                    if(!abilityCache.ContainsKey(abilityID))
                        abilityCache.Add(abilityID, action);
                }
            }
        }

        /// <summary>
        /// Sorts talismans whose set requirement is met into families. Stat, augment and passive
        /// families apply only for the present period, and any other family is stored per period as
        /// extra abilities. Empty or null lists change nothing, including playerParams.HP.
        /// </summary>
        private void SetTalismanEffects(List<SimTalismanDefinition> talismanList, SimTimePeriods talismanTimePeriod)
        {
            if (talismanList == null || talismanList.Count < 1)
            {
                return;
            }
            // Only talismans that complete a set survive this step, so single pieces of a
            // multi-piece set contribute nothing here.
            List<SimTalismanDefinition> finalTalismans = FindTalismanSubsets(talismanList);
            foreach (SimTalismanDefinition tDef in finalTalismans)
            {
                switch (tDef.talismanType)
                {
                    case SimBaseStatUtils.TALISMAN_FAMILY_STAT:
                        if(talismanTimePeriod == SimTimePeriods.Present)
                        {
                            ApplyTalismanStatToPlayer(tDef);
                        }
                        break;
                    //Augments
                    case SimBaseStatUtils.TALISMAN_FAMILY_AUGMENT:
                        if (talismanTimePeriod == SimTimePeriods.Present)
                        {
                            talismanAugmentsList.Add(tDef);
                        }
                        break;
                    //Passives
                    case SimBaseStatUtils.TALISMAN_FAMILY_PASSIVE:
                        if (talismanTimePeriod == SimTimePeriods.Present)
                        {
                            talismanPassiveList.Add(tDef);
                        }
                        break;
                    default:
                        if (!talismanAbilitiesByTime.ContainsKey(talismanTimePeriod))
                        {
                            talismanAbilitiesByTime.Add(talismanTimePeriod, new List<SimTalismanDefinition>());
                        }
                        talismanAbilitiesByTime[talismanTimePeriod].Add(tDef);
                        break;
                }
            }
            playerParams.HP = healthPoints;
        }
        /// <summary>
        /// Walks the talismans in order and counts each set. When a set's count reaches its
        /// setNumber, that talisman is emitted and the count drops by setNumber. With setNumber 2,
        /// four talismans of one set emit the 2nd and 4th. With setNumber 1, every piece is
        /// emitted. Null entries are skipped.
        /// </summary>
        private List<SimTalismanDefinition> FindTalismanSubsets(List<SimTalismanDefinition> talismanList)
        {
            List<SimTalismanDefinition> finalEffectsIndex = new List<SimTalismanDefinition>();
            Dictionary<int, int> setAppearanceRate = new Dictionary<int, int>();

            foreach (SimTalismanDefinition tDef in talismanList)
            {
                if (tDef != null)
                {
                    if (!setAppearanceRate.ContainsKey(tDef.setEffect))
                    {
                        setAppearanceRate.Add(tDef.setEffect, 1);
                    }
                    else
                    {
                        setAppearanceRate[tDef.setEffect]++;
                    }
                    if (setAppearanceRate[tDef.setEffect] >= tDef.setNumber)
                    {
                        setAppearanceRate[tDef.setEffect] -= tDef.setNumber;
                        finalEffectsIndex.Add(tDef);
                    }
                }
            }
            return finalEffectsIndex;
        }
        /// <summary>
        /// Clears the per-turn special flag and last ability, so each challenger turn starts with
        /// no ability recorded.
        /// </summary>
        public void OnChallengerTurnStart()
        {
            HasUsedSpecialThisTurn = false;
            LastUsedAbilityId = -1;
        }
        /// <summary>
        /// Adds each stat bundle of a stat talisman to the base parameters. The bonus is a
        /// percentage of the referenced core stat: a stat of 200 with modAmountOutHundred 15 adds
        /// 200 * 15 / 100 = 30, truncated.
        /// </summary>
        private void ApplyTalismanStatToPlayer(SimTalismanDefinition talismanDef)
        {
            SimTunableObject tbo = talismanDef.Effect;
            SimTalismanStatStatus stSo = tbo as SimTalismanStatStatus;
            if (stSo == null)
            {
                // A talisman whose effect is not a stat status is logged and skipped. tbo itself
                // must not be null here.
                GARLETORDebug.LogError(SimBaseStatUtils.DEBUG_ERROR__TALISMAN_INVALID + tbo.ToString());
                return;
            }

            if (stSo.statBundles != null)
            {
                foreach (SimTalismanStatBundle tBundle in stSo.statBundles)
                {
                    // The referenced stat is read at the moment each bundle is applied, so earlier
                    // bundles can change the base that later bundles scale from.
                    int statNumber = SimBaseStatUtils.GetAgentCoreStatByType(this, tBundle.modRef);
                    int statMod = (statNumber * tBundle.modAmountOutHundred) / 100;

                    switch (tBundle.modTarget)
                    {
                        //Adjusting Final Base Stats.
                        case SimBaseStatUtils.TALISMAN_KEY__AP:
                            playerParams.AP += statMod;
                            break;
                        case SimBaseStatUtils.TALISMAN_KEY__ATK:
                            playerParams.ATK += statMod;
                            break;
                        case SimBaseStatUtils.TALISMAN_KEY__DEF:
                            playerParams.DEF += statMod;
                            break;
                        case SimBaseStatUtils.TALISMAN_KEY__MR:
                            playerParams.MR += statMod;
                            break;
                        case SimBaseStatUtils.TALISMAN_KEY__SP:
                            playerParams.SP += statMod;
                            break;
                        case SimBaseStatUtils.TALISMAN_KEY__HP:
                        // Both keys add to HP.
                        case SimBaseStatUtils.TALISMAN_KEY__INITIAL_ENERGY:
                            playerParams.HP += statMod;
                            break;
                    }
                }
            }
        }

        public int GetEffectStackCount<T>()
        {
            return behaviourComponent.GetEffectStackCount(typeof(T));
        }

        public List<T> GetActiveEffectsByType<T>() where T : SimEffectBehaviour
        {
            return behaviourComponent.GetActiveEffectsByType<T>();
        }

        public List<int> GetActiveEffectIds()
        {
            return behaviourComponent.GetActiveEffectIds();
        }

        public List<SimEffectBehaviour> GetActiveEffects()
        {
            return behaviourComponent.GetActiveEffects();
        }

        public IEnumerable<SimEffectBehaviour> GetActiveEffectsEnumerable()
        {
            return behaviourComponent.GetActiveEffectsEnumerable();
        }

        /// <summary>
        /// Enumerate the queue of effects waiting to be applied.
        /// Caution: This queue may be invalidated without warning,
        /// so do not hold on to the enumerator across function calls,
        /// this can be dangerous.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SimEffectBehaviour> GetPendingEffectsEnumerable()
        {
            return behaviourComponent.GetPendingEffectsEnumerable();
        }

        /// <summary>
        /// Same collection as GetRemovedEffectIdsThisTurn. ResetOnTeamTurnEnd clears it.
        /// </summary>
        public IEnumerable<int> GetStatusesClearedThisTurn()
        {
            return behaviourComponent.EffectIdsRemovedThisTurn;
        }

        public SimEffectBehaviour GetUninitializedEffect(int newEffectId)
        {
            return behaviourComponent.GetUninitializedEffect(newEffectId);
        }

        public SimApplyExtendedImmunityBuffBehaviour GetExtendedImmunityConditionStatus(string buffType, bool checkPendingEffects)
        {
            return behaviourComponent.GetExtendedImmunityConditionStatus(buffType, checkPendingEffects);
        }

        public void SilenceAugments(bool silenceAugments)
        {
            isSilencedAugments = silenceAugments;
        }

        /// <summary>
        /// Maps effect id to whether it is active, for augment talismans, passive talismans and the
        /// character passive. The first occurrence of an id wins. Augments follow the silence flag,
        /// while passives ask the component whether they are actually held.
        /// </summary>
        public Dictionary<int, bool> GetPassives(BlackSimManager simManager)
        {
            Dictionary<int, bool> talismanPassiveIDList = new Dictionary<int, bool>();
            foreach (SimTalismanDefinition sTD in talismanAugmentsList)
            {
                if (!talismanPassiveIDList.ContainsKey(sTD.Effect.id))
                {
                    talismanPassiveIDList.Add(sTD.Effect.id, !isSilencedAugments);
                }
            }
            foreach (SimTalismanDefinition sTD in talismanPassiveList)
            {
                if (!talismanPassiveIDList.ContainsKey(sTD.Effect.id))
                {
                    bool isPassiveActive = behaviourComponent.HasPassive(sTD.Effect as SimEffectBehaviour);
                    talismanPassiveIDList.Add(sTD.Effect.id, isPassiveActive);
                }
            }
            SimTunableObject charPassive = primaryCharacterDefinition.PassiveEffectObject;
            if (charPassive != null)
            {
                bool isPassiveActive = behaviourComponent.HasPassive(charPassive as SimEffectBehaviour);
                // Added without a duplicate check, so this assumes the character passive's id is
                // not one of the talisman effect ids above.
                talismanPassiveIDList.Add(charPassive.id, isPassiveActive);
            }
            return talismanPassiveIDList;
        }

        public int CountEffect(BlackSimManager simManager, int effectId)
        {
            return behaviourComponent.CountEffect(effectId);
        }

        /// <summary>
        /// Dead agents are reset only when resetDead is true. The reset also clears the damage
        /// taken this turn.
        /// </summary>
        public void ResetAgent(BlackSimManager simManager, bool resetDead, bool forceExpireEffects = true)
        {
            if (resetDead || isAlive)
            {
                behaviourComponent.ResetAgent(simManager, forceExpireEffects);
                DamageTakenThisTurn = 0;
            }
        }

        public void RecoverHealth() 
        {
            if (isAlive) 
            {
                behaviourComponent.RecoverHealth();
            }
        }

        /// <summary>
        /// Routes an effect to the negative or positive application rules by its category. Damage
        /// modifiers and reset-ability effects skip every check, and effects of any other category
        /// are accepted.
        /// </summary>
        public bool CanApplyEffect(BlackSimManager simManager, SimEffectBehaviour effect, bool checkPendingEffects = false)
        {
            //these effects are always allowed, whatever their category.
            if ((effect is SimDamageEffectModifier) || (effect is SimCaseResetAbilityBehaviour))
            {
                return true;
            }
            else if (effect.effectCategory == SimBaseStatUtils.EFFECT_TYPE__NEGATIVE_STATUS || effect.effectCategory == SimBaseStatUtils.EFFECT_TYPE__NEGATIVE_HEALTH)
            {
                return CanApplyNegativeEffect(simManager, effect, checkPendingEffects);
            }
            else if (effect.effectCategory == SimBaseStatUtils.EFFECT_TYPE__POSITIVE_STATUS || effect.effectCategory == SimBaseStatUtils.EFFECT_TYPE__POSITIVE_HEALTH)
            {
                return CanApplyPositiveEffect(effect, checkPendingEffects);
            }

            return true;
        }

        public bool CanApplyEffect(BlackSimManager simManager, int effectId, bool checkPendingEffects = false)
        {
            // Looks up the effect definition by id to test it. No new instance is created for the
            // agent.
            SimEffectBehaviour effectToTest = simManager.dataManager.GetEventBehaviour<SimEffectBehaviour>(SimDataTypes.Effects, effectId, false);
            return CanApplyEffect(simManager, effectToTest, checkPendingEffects);
        }

        /// <summary>
        /// Rules for buffs and heals: a stun blocks all of them, a freeze allows only the buff that
        /// expires debuffs, confusion blocks shields and barriers, and the null-passive debuff
        /// blocks passive spawns that do not come from talismans. checkPendingEffects also counts
        /// debuffs queued but not yet applied.
        /// </summary>
        public bool CanApplyPositiveEffect(SimEffectBehaviour simEffectBehaviour, bool checkPendingEffects = false)
        {
            //we cannot add buffs while stunned or frozen.
            if (HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN, checkPendingEffects)) { return false; }
            SimApplyStatusBuffBehaviour statusEffect = simEffectBehaviour as SimApplyStatusBuffBehaviour;

            if (HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_FREEZE, checkPendingEffects))
            {
                //Freeze effects prevent all but these buffs (so things can be unfrozen).
                return statusEffect != null && statusEffect.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_EXPIRE_DEBUFFS;
            }
            if (HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_CONFUSE, checkPendingEffects) && statusEffect != null)
            {
                //confused effects prevent shields from being applied.
                if (statusEffect.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_SHIELD
                    || statusEffect.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_SHIELD_2
                    || statusEffect.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_BARRIER)
                {
                    return false;
                }
            }

            if (simEffectBehaviour.IsPassiveSpawn() && !simEffectBehaviour.IsTalismanPassiveSpawn() && HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_NULL_PASSIVE))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rules for debuffs and damage, checked in this order. Boss immunity comes first, then the
        /// ignore-blocks debuff overrides every later block. A barrier blocks everything else,
        /// barrier defence or external support lets only stuns through, and finally an extended
        /// immunity can block the specific effect.
        /// </summary>
        public bool CanApplyNegativeEffect(BlackSimManager simManager, SimEffectBehaviour simEffectBehaviour, bool checkPendingEffects = false)
        {
            // Agents with boss immunity ignore effects flagged for it.
            if (hasBossImmunity && simEffectBehaviour.isBossImmune)
            {
                return false;
            }
            SimApplyStatusDebuffBehaviour statusEffect = simEffectBehaviour as SimApplyStatusDebuffBehaviour;

            //if debuff ignores all block effects, allow debuff.
            if (statusEffect != null && statusEffect.debuffStatus == SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_IGNORE_BLOCKS)
            {
                return true;
            }

            //a barrier blocks all negative effects.
            if (HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_BARRIER, checkPendingEffects))
            {
                return false;
            }

            //while these defences are active only stuns get through.
            if (HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_BARRIER_DEFENCE, checkPendingEffects) || HasCondition(SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_EXTERNAL_SUPPORT, checkPendingEffects))
            {
                if (statusEffect != null && statusEffect.debuffStatus == SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN)
                {
                    return true;
                }
                return false;
            }

            //an extended immunity buff may block this effect.
            if (HasExtendedImmunityToEffect(simManager, simEffectBehaviour, checkPendingEffects))
            {
                return false;
            }

            return true;
        }

        private bool AllowDebuffClass<T>(SimEffectBehaviour negativeStatusEffect)
        {
            if (negativeStatusEffect is T)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns false only when the effect's id appears in the immunity's specific list. A null
        /// immunity or an empty list is logged and the effect allowed, null list entries are logged
        /// and skipped, and a null effect is allowed.
        /// </summary>
        private bool AllowDebuffEffect(SimEffectBehaviour negativeStatusEffect, SimApplyExtendedImmunityBuffBehaviour extendedImmunityEffect)
        {
            if (extendedImmunityEffect == null)
            {
                GARLETORDebug.LogError(SimBaseStatUtils.DEBUG_ERROR__IMMUNITY_NULL);
                return true;
            }
            if (extendedImmunityEffect.specificEffectImmunity == null || extendedImmunityEffect.specificEffectImmunity.Count == 0)
            {
                GARLETORDebug.LogError(SimBaseStatUtils.DEBUG_ERROR__IMMUNITY_SPECIAL_EMPTY + extendedImmunityEffect.name + SimBaseStatUtils.DEBUG_ERROR__IMMUNITY_SPECIAL_EMPTY_FINISH);
                return true;
            }
            if (negativeStatusEffect == null)
            {
                return true;
            }
            int ilength = extendedImmunityEffect.specificEffectImmunity.Count;
            for (int i = 0; i < ilength; i += 1)
            {
                SimEffectBundle effectBundle = extendedImmunityEffect.specificEffectImmunity[i];
                if (effectBundle == null)
                {
                    GARLETORDebug.LogError(SimBaseStatUtils.DEBUG_ERROR__IMMUNITY_SPECIAL_INDEX + i + SimBaseStatUtils.DEBUG_ERROR__IMMUNITY_SPECIAL_INDEX_FINISH + name + SimBaseStatUtils.DEBUG_ERROR__IMMUNITY_SPECIAL_INDEX_FINISH_COMPLETE);
                }
                else if (negativeStatusEffect.id == extendedImmunityEffect.specificEffectImmunity[i].statusEffectId)
                {
                    return false;
                }
            }

            return true;
        }

        public bool HasAction<T>()
        {
            return behaviourComponent.HasAction(typeof(T));
        }
        public bool HasAction(int id)
        {
            return behaviourComponent.HasAction(id);
        }
        public bool HasEffect<T>(bool checkNewEffectList = false)
        {
            return behaviourComponent.HasEffect(typeof(T), checkNewEffectList);
        }
        public bool HasEffect(int id, bool checkNewEffectList = false)
        {
            return behaviourComponent.HasEffect(id, checkNewEffectList);
        }

        /// <summary>
        /// helper method used to decide if a given effect (with duration/turn params) should be applied, 
        /// given the agent's state.
        /// </summary>
        /// <param name="blackSimManager"></param>
        /// <param name="parameters"></param>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        private bool CanApplyEffectThisTurn(BlackSimManager blackSimManager, SimEffectVariables parameters, int sourceId)
        {
            if (parameters.ApplyOnTurn == SimBaseStatUtils.ON_TURN__FIRST_TURN && parameters.effectDuration != -1)
            {
                //only applies during the first round of a battle.
                if (blackSimManager.GetRoundCount() > 0)
                {
                    return false;
                }
                if (blackSimManager.IsAPVPEnabled)
                {
                    //if the source is on the team whose turn it is, always allow the effect.
                    SimPlayerAgent sourceAgent = blackSimManager.GetAgentByID(sourceId);
                    SimPlayerChallenger currentChallenger = blackSimManager.GetCurrentTurnChallenger();
                    if (sourceAgent.faction == currentChallenger.faction)
                    {
                        return true;
                    }
                    //passive spawns are blocked when the source excludes first turn bets.
                    if (parameters.isPassiveSpawn)
                    {
                        if (sourceAgent.HasConditionDebuff(SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_EXCLUDE_FIRST_TURN_BETS, false))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Applies an effect after the first-turn and application checks. For a Primary agent it
        /// fans out to every agent in its challenger's eddieAgents list, with a fresh effect
        /// instance and cloned parameters for each. Any other agent only adds the effect to itself.
        /// </summary>
        public void AddEffect(BlackSimManager simManager, int effectId, int sourceId, int targetId, SimEffectVariables parameters, int sourceTargetId)
        {
            if (!CanApplyEffectThisTurn(simManager, parameters, sourceId))
            {
                return;
            }
            if (CanApplyEffect(simManager, effectId))
            {
                SimPlayerAgent sourceAgent = simManager.GetAgentByID(sourceId);
                // Team 1 affecting a Team 2 agent also raises a Team1EffectInvoked event, once per
                // call even when the effect fans out.
                if (sourceAgent.faction == FactionType.Team1 && faction == FactionType.Team2)
                {
                    simManager.AddSimEvent(new BlackSimEvent(BlackSimEvent.Type.Team1EffectInvoked, sourceAgent, this, effectId));
                }
                
                // Only the Primary type fans out here. Boss agents take the else branch, although
                // RemoveEffect fans out for them through isPrimaryAgent.
                if (agentType == SimAgentTypes.Primary)
                {
                    SimPlayerChallenger playerChallenger = simManager.GetPlayerChallengerByAgentId(GetObjectId());
                    if (playerChallenger != null)
                    {
                        for (int i = 0; i < playerChallenger.eddieAgents.Count; i++)
                        {
                            // Created before canApply is decided, because the revive check below
                            // inspects the new instance's type.
                            SimEffectBehaviour seb = simManager.CreateEffectBehaviour(effectId);
                            SimPlayerAgent other = playerChallenger.eddieAgents[i];

                            //always add this effect if is alive (default case).
                            bool canApply = other.isAlive 
                                //always add a revive effect in the special case where agent's controlling player is dead (if revives are available)
                                || (simManager.IsAPVPEnabled && !other.isPermDead && (seb is SimReviveModifier || other.HasEffect<SimReviveModifier>(true)));

                            //passive spawns from a primary teammate only reach agents that are not visible and have not acted.
                            int otherId = other.GetObjectId();
                            if (parameters.isPassiveSpawn && otherId != sourceId)
                            {
                                SimPlayerAgent source = simManager.GetAgentByID(sourceId);
                                if (other.faction == source.faction && source.agentType == SimAgentTypes.Primary)
                                {
                                    // A passive spawn from a primary teammate is kept only for
                                    // teammates that are hidden and have not acted this turn.
                                    canApply &= otherId == sourceId || (!other.isVisible && !other.hasActedThisTurn);
                                }
                             
                            }
                            
                            //talisman passive health spawns never reach hidden agents other than the source.
                            if(otherId != sourceId && parameters.isTalismanPassiveSpawn && !other.isVisible)
                            {
                                // Talisman passive spawns skip hidden agents other than the
                                // source, but only for health effects. Status effects still reach
                                // them.
                                if (seb.effectCategory == SimBaseStatUtils.EFFECT_TYPE__NEGATIVE_HEALTH || 
                                    seb.effectCategory == SimBaseStatUtils.EFFECT_TYPE__POSITIVE_HEALTH)
                                {
                                    canApply = false;
                                }
                            }
                            

                            if (canApply)
                            {
                                SimEffectVariables modParams = parameters.Clone();
                                other.behaviourComponent.AddEffect(simManager, seb, sourceId, targetId, modParams);
                            }
                        }
                    }
                }
                else
                {
                    SimEffectBehaviour seb = simManager.CreateEffectBehaviour(effectId);
                    behaviourComponent.AddEffect(simManager, seb, sourceId, targetId, parameters.Clone());
                }
            }
        }

        /// <summary>
        /// Adds the effect to this agent with itself as the source. It skips every application
        /// check and passes the parameters object through without cloning it.
        /// </summary>
        public void AddEffectToSelf(BlackSimManager simManager, int effectId, int targetId, SimEffectVariables parameters)
        {
            SimEffectBehaviour seb = simManager.CreateEffectBehaviour(effectId);
            behaviourComponent.AddEffect(simManager, seb, GetObjectId(), targetId, parameters);
        }

        public bool ProcessPendingEffects(BlackSimManager simManager, SimPlayerAgent opponent)
        {
            return behaviourComponent.ProcessPendingEffects(simManager, opponent);
        }

        public void RemoveAllEffectsWithId(BlackSimManager blackSimManager, int effectId)
        {
            behaviourComponent.RemoveAllEffectsWithId(blackSimManager, effectId);
        }

        /// <summary>
        /// Matches by id and by category. EFFECT_TYPE__ANY matches any category, and the default
        /// "Instant" only removes effects in that category.
        /// </summary>
        public int RemoveEffect(BlackSimManager simManager, int effectId, bool removeOnlyOne = true, string effectCat = "Instant", bool triggerExpire = true)
        {
            Func<SimEffectBehaviour, bool> filter = (seb) =>
            {
                return seb.id == effectId && (effectCat == SimBaseStatUtils.EFFECT_TYPE__ANY || effectCat == seb.effectCategory);
            };
            return RemoveEffect(simManager, filter, removeOnlyOne, triggerExpire);
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of T are not removed.
        /// </summary>
        public int RemoveEffect<T>(BlackSimManager simManager, bool removeOnlyOne = true, string effectCat = "Instant", bool triggerExpire = true)
        {
            Func<SimEffectBehaviour, bool> filter = (seb) =>
            {
                return seb.GetType() == typeof(T) && (effectCat == SimBaseStatUtils.EFFECT_TYPE__ANY || effectCat == seb.effectCategory);
            };
            return RemoveEffect(simManager, filter, removeOnlyOne, triggerExpire);
        }

        /// <summary>
        /// Primary and Boss agents remove from each living member of their challenger's
        /// eddieAgents. Other agents remove only from themselves. The value returned is the last
        /// count the component reports.
        /// </summary>
        public int RemoveEffect(BlackSimManager simManager, System.Func<SimEffectBehaviour, bool> conditionCall, bool removeOnlyOne = true, bool triggerExpire = true)
        {
            int effectsRemoved = 0;
            if (isPrimaryAgent)
            {
                SimPlayerChallenger playerChallenger = simManager.GetPlayerChallengerByAgentId(GetObjectId());
                if (playerChallenger != null)
                {
                    for (int i = 0; i < playerChallenger.eddieAgents.Count; i++)
                    {
                        if (playerChallenger.eddieAgents[i].isAlive)
                        {
                            effectsRemoved = playerChallenger.eddieAgents[i].behaviourComponent.RemoveEffect(simManager, conditionCall, removeOnlyOne, triggerExpire);
                        }
                    }
                }
            }
            else
            {
                effectsRemoved = behaviourComponent.RemoveEffect(simManager, conditionCall, removeOnlyOne, triggerExpire);
            }

            return effectsRemoved;
        }

        /// <summary>
        /// Same fan-out as RemoveEffect. ignoreActivePrimary skips the member at the challenger's
        /// currentAgentIndex, and dead members are skipped.
        /// </summary>
        public void RemoveEffectsByCategory(BlackSimManager simManager, string category, bool removePassiveSpawn, bool removeFromNewEffects, bool ignoreNonTransferables, bool ignoreActivePrimary)
        {
            if (isPrimaryAgent)
            {
                SimPlayerChallenger playerChallenger = simManager.GetPlayerChallengerByAgentId(GetObjectId());
                if (playerChallenger != null)
                {
                    for (int i = 0; i < playerChallenger.eddieAgents.Count; i++)
                    {
                        if (ignoreActivePrimary && playerChallenger.currentAgentIndex == i)
                        {
                            continue;
                        }

                        if (playerChallenger.eddieAgents[i].isAlive)
                        {
                            playerChallenger.eddieAgents[i].behaviourComponent.RemoveEffectsByCategory(simManager, category, removePassiveSpawn, removeFromNewEffects, ignoreNonTransferables);
                        }
                    }
                }
            }
            else
            {
                behaviourComponent.RemoveEffectsByCategory(simManager, category, removePassiveSpawn, removeFromNewEffects, ignoreNonTransferables);
            }
        }

        /// <summary>
        /// The component runs every active effect listening for triggerType. adjustedAmount and
        /// dmgMagnitude are passed by ref so effects can rewrite them, while originalAmount keeps
        /// the value from before the triggers.
        /// </summary>
        public bool TriggerEffectEvents(BlackSimManager simManager, string triggerType, SimPlayerAgent otherAgent, SimEffectVariables effectVariables, fpInt32 originalAmount, ref fpInt32 adjustedAmount, ref string dmgMagnitude, string extraParam = "")
        {
            return behaviourComponent.TriggerActiveEffects(simManager, triggerType, otherAgent, this, effectVariables, originalAmount, ref adjustedAmount, ref dmgMagnitude, extraParam);
        }

        public void ClearAllActionsAndEffects(BlackSimManager simManager)
        {
            //Call end action (but don't actually execute the action over other agent)
            behaviourComponent.ForceExpireActions(simManager);
            behaviourComponent.ForceExpireEffects(simManager, true);
        }

        public void RemoveExpiredActions(BlackSimManager simManager)
        {
            behaviourComponent.RemoveExpiredActions(simManager);
        }

        public void RemoveExpiredEffects(BlackSimManager simManager)
        {
            behaviourComponent.RemoveExpiredEffects(simManager);
        }

        /// <summary>
        /// Starts a cooldown only when none is running, setting it to CD + 1. With CD 2, cooldown
        /// becomes 3 and three ReduceCooldown calls bring it back to 0.
        /// </summary>
        public void IncrementCooldown()
        {
            if (cooldown == 0)
            {
                cooldown += playerParams.CD + 1;
            }
        }
        /// <summary>
        /// Never goes below 0.
        /// </summary>
        public void ReduceCooldown()
        {
            if (cooldown > 0)
            {
                cooldown -= 1;
            }
        }

        public void IncrementSpecialOnDamage(BlackSimManager simManager, int damage)
        {
            SimBaseStatUtils.GiveSpecialByDamageScaling(simManager, this, damage, SimBaseStatUtils.gbl_specialOnDamageMod);
        }

        /// <summary>
        /// Runs the current action when the agent has its turn, or when the interaction is being
        /// force resolved, provided it is alive and can afford the action. The animation trigger id
        /// is reset before the check on every call.
        /// </summary>
        public bool InvokeActionState(BlackSimManager simManager, SimPlayerAgent opponent)
        {
            animationTriggerId = 0;
            if (currentAction != null)
            {
                //only invoke on our turn or when the interaction is being force resolved.
                if (HasTurn() || (currentAction as SimInteractionBehaviour).isForcedResolving)
                {
                    //InvokeAction is responsible for enqueueing pending effects.
                    if (isAlive && CanAffordAction(simManager, currentAction))
                    {
                        return behaviourComponent.InvokeAction(simManager, opponent);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Dead or hidden agents report true without updating any actions.
        /// </summary>
        public bool UpdateActionState(BlackSimManager simManager)
        {
            if (isAlive && isVisible)
            {
                return behaviourComponent.UpdateActions(simManager);
            }
            else
            {
                return true;
            }
        }

        public bool UpdateEffects(BlackSimManager simManager, string[] updateType, FactionType updateFaction)
        {
            // The component also receives this agent's visibility.
            return behaviourComponent.UpdateEffects(simManager, updateType, updateFaction, isVisible);
        }

        public void TriggerEffectsOnTurnEnd(BlackSimManager simManager)
        {
            behaviourComponent.TriggerEffectsOnTurnEnd(simManager);
        }

        public void TriggerEffectsOnAgentTurnEnd(BlackSimManager simManager)
        {
            behaviourComponent.TriggerEffectsOnAgentTurnEnd(simManager);
        }

        public void ResetActionEnumerator()
        {
            behaviourComponent.ResetActiveActionEnumerator();
        }
        public void ResetEffectEnumerator()
        {
            behaviourComponent.ResetActiveEffectEnumerator();
        }

        public void ResetAugmentUsage()
        {
            behaviourComponent.ResetAugmentUsage();
        }

        public void ResetSingleTargetEffectUsage()
        {
            behaviourComponent.ResetSingleTargetEffectUsage();
        }

        /// <summary>
        /// Closes the team turn for this agent: no turn, marked as acted, per-turn damage cleared,
        /// buff revive made available again, the removed-effects record cleared, and extra turns
        /// reset.
        /// </summary>
        public void ResetOnTeamTurnEnd()
        {
            hasTurn = false;
            hasActedThisTurn = true;
            DamageTakenThisTurn = 0;
            HasUsedReviveBuffThisTurn = false;
            behaviourComponent.EffectIdsRemovedThisTurn.Clear();
            ExtraTurnCount = 0;
        }

        public void ResetExtraTurnCount()
        {
            ExtraTurnCount = 0;
        }

        public void ResetOnAgentTurnEnd()
        {
        }

        public void UseAugment(int augmentId, int targetAgentId)
        {
            behaviourComponent.UseAugment(augmentId, targetAgentId);
        }

        public bool CanUseAugment(int augmentId, int targetAgentId)
        {
            return behaviourComponent.CanUseAugment(augmentId, targetAgentId);
        }

        public void UseSingleTargetEffect(int effectId)
        {
            behaviourComponent.UseSingleTargetEffect(effectId);
        }

        public bool CanUseSingleTargetEffect(int effectId)
        {
            return behaviourComponent.CanUseSingleTargetEffect(effectId);
        }

        public override void Tick()
        {

        }

        /// <summary>
        /// Only Primary agents map abilities to Past or Future, by matching the basic and energy
        /// slots. Specials, unknown ids and every non-Primary agent map to Present.
        /// </summary>
        public SimTimePeriods GetSimTimePeriod(int actionId)
        {
            if (agentType != SimAgentTypes.Primary)
            {
                return SimTimePeriods.Present;
            }

            SimCharacterDefinition cDef = primaryCharacterDefinition;
            if (actionId == cDef.basicAbilityPast || actionId == cDef.energyAbilityPast)
            {
                return SimTimePeriods.Past;
            }
            else if (actionId == cDef.basicAbilityFuture || actionId == cDef.energyAbilityFuture)
            {
                return SimTimePeriods.Future;
            }
            else
            {
                return SimTimePeriods.Present;
            }
        }

        public IEnumerable<int> GetRemovedEffectIdsThisTurn()
        {
            return behaviourComponent.EffectIdsRemovedThisTurn;
        }

        /// <summary>
        /// Resolves an action slot to an ability id, or -1 when the slot is empty. Agents that are
        /// not primary always use the present period.
        /// </summary>
        public int GetActionId(SimActionType actionType, SimTimePeriods timePeriod = SimTimePeriods.Present)
        {
            if (!isPrimaryAgent)
            {
                timePeriod = SimTimePeriods.Present;
            }

            int action = -1;
            SimCharacterDefinition cDef = primaryCharacterDefinition;
            switch (actionType)
            {
                case SimActionType.Basic:
                    action = GetPrimaryActionId(cDef, timePeriod);
                    break;
                case SimActionType.Energy:
                    action = GetSecondaryActionId(cDef, timePeriod);
                    break;
                case SimActionType.Special1:
                    //special abilities are shared between time periods.
                    action = cDef.specialAbility_1;
                    break;
                case SimActionType.Special2:
                    action = cDef.specialAbility_2;
                    break;
                case SimActionType.Extra1:
                    // Extra slots use the setEffect of the first or second non-family talisman
                    // stored for the period, and stay -1 if fewer are stored.
                    if (talismanAbilitiesByTime.ContainsKey(timePeriod) && talismanAbilitiesByTime[timePeriod].Count > 0)
                    {
                        action = talismanAbilitiesByTime[timePeriod][0].setEffect;
                    }
                    break;
                case SimActionType.Extra2:
                    if (talismanAbilitiesByTime.ContainsKey(timePeriod) && talismanAbilitiesByTime[timePeriod].Count > 1)
                    {
                        action = talismanAbilitiesByTime[timePeriod][1].setEffect;
                    }
                    break;
            }
            return action;
        }

        /// <summary>
        /// Prefers the leveled cached copy and falls back to creating the action by id. The result
        /// is null when the action is not an attack effect behaviour.
        /// </summary>
        private SimAttackEffectBehaviour GetAttackEffectBehaviour(BlackSimManager simManager, int actionId)
        {
            if (abilityCache.ContainsKey(actionId))
            {
                return simManager.CreateActionBehaviour(abilityCache[actionId]) as SimAttackEffectBehaviour;
            }
            else
            {
                return simManager.CreateActionBehaviour(actionId) as SimAttackEffectBehaviour;
            }
        }

        public bool IsSecondaryTargeting(BlackSimManager simManager, int actionId)
        {
            SimAttackEffectBehaviour action = GetAttackEffectBehaviour(simManager, actionId);
            if (action != null)
            {
                return action.HasSecondarySelection(simManager, this);
            }
            return false;
        }

        /// <summary>
        /// True when no effect bundle of the attack targets enemies. Only TARGET_TYPE__ENEMIES is
        /// checked, not the extra-enemies target. Returns false when the id does not resolve to an
        /// attack.
        /// </summary>
        public bool ActionTargetIgnoresCaster(BlackSimManager simManager, int actionId)
        {
            SimAttackEffectBehaviour action = GetAttackEffectBehaviour(simManager, actionId);
            if (action != null)
            {
                for (int i = 0; i < action.effectBundles.Count; i +=1)
                {
                    if (action.effectBundles[i].statusTarget == SimBaseStatUtils.TARGET_TYPE__ENEMIES)
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first bundle that targets enemies is checked, and only during autoplay does an
        /// empty target list make the action invalid. Outside autoplay, and for non-attacks, this
        /// returns true.
        /// </summary>
        public bool IsTargetingValid(BlackSimManager blackSimManager, int actionId)
        {
            SimAttackEffectBehaviour action = GetAttackEffectBehaviour(blackSimManager, actionId);
            bool isAutoplay = blackSimManager.ActiveState.IsAutoplay;

            if (action != null)
            {
                for (int i = 0; i < action.effectBundles.Count; i += 1)
                {
                    // When autoplaying, an ability that targets enemies needs at least one target.
                    if (action.effectBundles[i].statusTarget == SimBaseStatUtils.TARGET_TYPE__ENEMIES || action.effectBundles[i].statusTarget == SimBaseStatUtils.TARGET_TYPE__ENEMIES_EXTRA)
                    {
                        // Targeting is resolved from the action instance, so the caster ids are
                        // set on it first.
                        action.instance.sourceId = GetObjectId();
                        action.instance.selfId = GetObjectId();

                        var targetList = SimSystemAgentTargeting.GetTargetsByTargetMethod(blackSimManager, action.instance, action.effectBundles[i].statusTarget);
                        if (isAutoplay)
                        {
                            if (targetList == null || targetList.Count == 0)
                            {
                                return false;
                            }
                        }
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Basic ability for a period. An unlisted period value is logged and gives -1.
        /// </summary>
        public int GetPrimaryActionId(SimCharacterDefinition cd, SimTimePeriods timePeriod)
        {
            switch (timePeriod)
            {
                case SimTimePeriods.Past:
                    return cd.basicAbilityPast;
                case SimTimePeriods.Future:
                    return cd.basicAbilityFuture;
                case SimTimePeriods.Present:
                    return cd.basicAbilityPresent;
            }
            GARLETORDebug.LogError(SimBaseStatUtils.DEBUG_ERROR__TIME_PERIOD_UNKNOWN + timePeriod);
            return -1;
        }

        /// <summary>
        /// Energy ability for a period, with the same fallback as GetPrimaryActionId.
        /// </summary>
        public int GetSecondaryActionId(SimCharacterDefinition cd, SimTimePeriods timePeriod)
        {
            switch (timePeriod)
            {
                case SimTimePeriods.Past:
                    return cd.energyAbilityPast;
                case SimTimePeriods.Future:
                    return cd.energyAbilityFuture;
                case SimTimePeriods.Present:
                    return cd.energyAbilityPresent;
            }
            GARLETORDebug.LogError(SimBaseStatUtils.DEBUG_ERROR__TIME_PERIOD_UNKNOWN + timePeriod);
            return -1;
        }

        /// <summary>
        /// Collects up to nine distinct ability ids, in the order Present, Past, Future. Because
        /// Special1 does not vary by period, it appears at most once.
        /// </summary>
        public List<int> GetPossibleActionIds()
        {
            List<int> list = new List<int>();
			AddActionToList(list, GetActionId(SimActionType.Basic, SimTimePeriods.Present));
			AddActionToList(list, GetActionId(SimActionType.Energy, SimTimePeriods.Present));
			AddActionToList(list, GetActionId(SimActionType.Special1, SimTimePeriods.Present));
			AddActionToList(list, GetActionId(SimActionType.Basic, SimTimePeriods.Past));
			AddActionToList(list, GetActionId(SimActionType.Energy, SimTimePeriods.Past));
			AddActionToList(list, GetActionId(SimActionType.Special1, SimTimePeriods.Past));
			AddActionToList(list, GetActionId(SimActionType.Basic, SimTimePeriods.Future));
			AddActionToList(list, GetActionId(SimActionType.Energy, SimTimePeriods.Future));
			AddActionToList(list, GetActionId(SimActionType.Special1, SimTimePeriods.Future));
			return (list);
        }
        /// <summary>
        /// Present, Past and Future ids for one slot, with duplicates and non-positive ids dropped.
        /// </summary>
        public List<int> GetPossibleActionIds(SimActionType actionType)
        {
            List<int> list = new List<int>();
			AddActionToList(list, GetActionId(actionType, SimTimePeriods.Present));
			AddActionToList(list, GetActionId(actionType, SimTimePeriods.Past));
			AddActionToList(list, GetActionId(actionType, SimTimePeriods.Future));
			return (list);
        }
        /// <summary>
        /// Appends only the periods the active state currently allows. Ids already in output,
        /// including ones the caller put there, are not added again.
        /// </summary>
        public void GetPossibleActionIdsWithTimeshiftRestraint(BlackSimManager bSimManager, SimActionType actionType, IList<int> output)
        {
            if (bSimManager.ActiveState.presentTimePeriodAvailable)
            {
                AddActionToList(output, GetActionId(actionType, SimTimePeriods.Present));
            }
            if (bSimManager.ActiveState.pastTimePeriodAvailable)
            {
                AddActionToList(output, GetActionId(actionType, SimTimePeriods.Past));
            }
            if (bSimManager.ActiveState.futureTimePeriodAvailable)
            {
                AddActionToList(output, GetActionId(actionType, SimTimePeriods.Future));
            }
        }

        /// <summary>
        /// Ignores ids of 0 or less. The linear duplicate check keeps the list in insertion order.
        /// </summary>
        private void AddActionToList(IList<int> actionIds, int actionId)
        {
            if (actionId <= 0)
            {
                return;
            }

            for(int i = 0; i < actionIds.Count; ++i)
            {
                if (actionIds[i] == actionId)
                {
                    return;
                }
            }

            actionIds.Add(actionId);
        }

        /// <summary>
        /// For Primary agents the action's time period must be open. Team 1, and Team 2 outside
        /// PVP, use the player's period flags, while Team 2 in PVP uses the enemy flags. A Primary
        /// agent of any other faction is refused. Energy abilities then need enough challenger
        /// energy and no silence, and specials need a full special bar and no silence.
        /// </summary>
        public bool CanAffordAction(BlackSimManager simManager, SimActionBehaviour action)
        {
            if (agentType == SimAgentTypes.Primary)
            {
                SimTimePeriods timePeriod = GetSimTimePeriod(action.id);
                bool available = false;
                if (faction == FactionType.Team1 || (faction == FactionType.Team2 && !simManager.IsAPVPEnabled))
                {
                    available = (timePeriod == SimTimePeriods.Present && simManager.ActiveState.presentTimePeriodAvailable) ||
                        (timePeriod == SimTimePeriods.Past && simManager.ActiveState.pastTimePeriodAvailable) ||
                        (timePeriod == SimTimePeriods.Future && simManager.ActiveState.futureTimePeriodAvailable);
                }
                else if(faction == FactionType.Team2 && simManager.IsAPVPEnabled)
                {
                    available = (timePeriod == SimTimePeriods.Present && simManager.ActiveState.enemyPresentTimePeriodAvailable) ||
                                (timePeriod == SimTimePeriods.Past && simManager.ActiveState.enemyPastTimePeriodAvailable) ||
                                (timePeriod == SimTimePeriods.Future && simManager.ActiveState.enemyFutureTimePeriodAvailable);
                }
                if (!available)
                {
                    return false;
                }
            }

            if (action.actionCategory == SimActionCategory.Secondary)
            {
                bool enoughPoints = action.energyCost <= simManager.GetPlayerChallengerByFaction(faction).energyPoints;
                bool isSilenced = IsSilenced();
                return (enoughPoints && !isSilenced);
            }
            else if (action.actionCategory == SimActionCategory.Special)
            {
                bool isSilenced = IsSilenced();

                return simManager.GetPlayerChallengerByFaction(faction).IsSpecialFull() && !isSilenced;
            }
            return true;
        }

        /// <summary>
        /// Finds the first cleanse or null-exhaust buff and the first silence debuff among active
        /// effects. With both present, the agent is silenced only if the silence started on or
        /// before the buff's turn. A silence on turn 2 with a buff from turn 4 still silences,
        /// while a silence on turn 3 with a buff from turn 2 does not.
        /// </summary>
        private bool IsSilenced()
        {
            SimApplyStatusBuffBehaviour maskOfClearence = null;
            SimApplyStatusDebuffBehaviour silence = null;

            foreach (SimEffectBehaviour eb in behaviourComponent.GetActiveEffectsEnumerable())
            {
                if (maskOfClearence == null)
                {
                    SimApplyStatusBuffBehaviour temp = eb as SimApplyStatusBuffBehaviour;
                    if (temp != null)
                    {
                        if (temp.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_CLEANSE || temp.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_NULL_EXHAUST)
                        {
                            maskOfClearence = temp;
                            continue;
                        }
                    }
                }

                if (silence == null)
                {
                    SimApplyStatusDebuffBehaviour temp = eb as SimApplyStatusDebuffBehaviour;
                    if (temp != null && temp.debuffStatus == SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_SILENCE)
                    {
                        silence = temp;
                        continue;
                    }
                }
            }

            if (silence == null)
            {
                return false;
            }
            else if (maskOfClearence == null)
            {
                return true;
            }
            else
            {
                return (silence.GetTurnInitializedOn() <= maskOfClearence.GetTurnInitializedOn());
            }
        }

        /// <summary>
        /// Classes the size of a hit by the share of agent.maxHP it represents, using the absolute
        /// value so heals and damage are classed alike. The share is compared against the
        /// GLOBAL_DAMAGEMAG thresholds, and zero damage stays HEALTH__NONE.
        /// </summary>
        public string GetDamageMagnitude(SimPlayerAgent agent, int damage)
        {
            fpInt32 dmg = fpInt32.Abs(damage);
            fpInt32 dmgPercent = dmg / agent.maxHP;
            string dmgMagnitude = SimBaseStatUtils.HEALTH__NONE;

            if (dmgPercent > fpInt32.kZero && dmgPercent <= SimBaseStatUtils.GLOBAL_DAMAGEMAG_MINOR)
            {
                dmgMagnitude = SimBaseStatUtils.HEALTH__MINOR;
            }
            else if (dmgPercent > SimBaseStatUtils.GLOBAL_DAMAGEMAG_SMALL && dmgPercent <= SimBaseStatUtils.GLOBAL_DAMAGEMAG_MED)
            {
                dmgMagnitude = SimBaseStatUtils.HEALTH__SMALL;
            }
            else if (dmgPercent > SimBaseStatUtils.GLOBAL_DAMAGEMAG_MED && dmgPercent <= SimBaseStatUtils.GLOBAL_DAMAGEMAG_LARGE)
            {
                dmgMagnitude = SimBaseStatUtils.HEALTH__MODERATE;
            }
            else if (dmgPercent > SimBaseStatUtils.GLOBAL_DAMAGEMAG_LARGE && dmgPercent <= SimBaseStatUtils.GLOBAL_DAMAGEMAG_MASSIVE)
            {
                dmgMagnitude = SimBaseStatUtils.HEALTH__LARGE;
            }
            else if (dmgPercent >= SimBaseStatUtils.GLOBAL_DAMAGEMAG_MASSIVE)
            {
                dmgMagnitude = SimBaseStatUtils.HEALTH__MASSIVE;
            }

            return dmgMagnitude;
        }

        /// <summary>
        /// Value stored on the active buff of that type, or 0 when the agent has none.
        /// </summary>
        public int GetConditionValue(string buffType)
        {
            SimApplyStatusBuffBehaviour bb = behaviourComponent.GetConditionStatus(buffType);
            if (bb != null)
            {
                return bb.conditionValue;
            }
            return 0;
        }

        public int GetConditionValueDebuff(string debuffType)
        {
            SimApplyStatusDebuffBehaviour bb = behaviourComponent.GetConditionStatusDebuff(debuffType);
            return (bb != null ? bb.conditionValue : 0);
        }

        public IList<SimEffectBehaviour> GetAllActiveEffectsByCategory(string category)
        {
            List<SimEffectBehaviour> effects = new List<SimEffectBehaviour>();
            foreach (var effect in GetActiveEffectsEnumerable())
            {
                if (effect.effectCategory == category)
                {
                    effects.Add(effect);
                }
            }
            return effects;
        }

        /// <summary>
        /// Check if this agent has an extended immunity to an effect.
        /// </summary>
        /// <param name="simManager"></param>
        /// <param name="effectBundles"></param>
        /// <returns></returns>
        public bool HasExtendedImmunityToEffects(BlackSimManager simManager, List<SimEffectBundle> effectBundles, bool checkPendingEffects = false)
        {
            // True as soon as any bundle's status effect id is covered by an extended immunity. A
            // null list gives false.
            if (effectBundles == null)
            {
                return false;
            }
            for (int i = 0; i < effectBundles.Count; ++i)
            {
                SimEffectBundle bundle = effectBundles[i];
                //this API doesn't take into account SimStatusValueType
                if (HasExtendedImmunityToEffect(simManager, bundle.statusEffectId, checkPendingEffects))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check if this agent has an extended immunity to an effect.
        /// </summary>
        /// <param name="simManager"></param>
        /// <param name="effectId"></param>
        /// <returns></returns>
        public bool HasExtendedImmunityToEffect(BlackSimManager simManager, int effectId, bool checkPendingEffects = false)
        {
            //checking for if the status was specified in the immunity list.
            bool hasImmunityExtension = behaviourComponent.HasEffect(delegate (SimEffectBehaviour effect)
            {
                SimApplyExtendedImmunityBuffBehaviour extendedImmunityEffect = effect as SimApplyExtendedImmunityBuffBehaviour;
                if (extendedImmunityEffect == null)
                {
                    return false;
                }
                for (int i = 0; i < extendedImmunityEffect.specificEffectImmunity.Count; ++i)
                {
                    if (effectId == extendedImmunityEffect.specificEffectImmunity[i].statusEffectId)
                    {
                        return true;
                    }
                }
                return false;
            }, checkPendingEffects);

            return hasImmunityExtension;
        }

        public bool HasExtendedImmunityToEffect(BlackSimManager simManager, SimEffectBehaviour simEffectBehaviour, bool checkPendingEffects = false)
        {
            // Two kinds of extended immunity can block an effect: ignore-passives blocks by effect
            // class, and ignore-negative-effects blocks by matching effect id through
            // AllowDebuffEffect.
            bool hasImmunityExtension = behaviourComponent.HasEffect(delegate (SimEffectBehaviour effect)
            {
                SimApplyExtendedImmunityBuffBehaviour extendedImmunityEffect = effect as SimApplyExtendedImmunityBuffBehaviour;
                if (extendedImmunityEffect == null)
                {
                    return false;
                }
                if (extendedImmunityEffect.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_IGNORE_PASSIVES)
                {
                    if (extendedImmunityEffect.HasClassImmunity(simEffectBehaviour))
                    {
                        return true;
                    }
                }
                if (extendedImmunityEffect.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_IGNORE_NEGATIVE_EFFECTS)
                {
                    if (!AllowDebuffEffect(simEffectBehaviour, extendedImmunityEffect))
                    {
                        return true;
                    }
                }
                return false;

            }, checkPendingEffects);

            return hasImmunityExtension;
        }

        /// <summary>
        /// Checks the active buff of the given status first. With checkNewEffects, buffs still
        /// waiting in the pending queue also count.
        /// </summary>
        public bool HasCondition(string status, bool checkNewEffects = false) 
        {
            if (behaviourComponent.GetConditionStatus(status) != null)
            {
                return true;
            }
            else if (checkNewEffects) 
            {
               foreach(var effbehav in behaviourComponent.GetPendingEffectsEnumerable()) 
               {
                    SimApplyStatusBuffBehaviour sbb = effbehav as SimApplyStatusBuffBehaviour;
                    if (sbb != null && sbb.buffStatus == status) 
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same as HasCondition, for debuffs.
        /// </summary>
        public bool HasConditionDebuff(string status, bool checkNewEffects = false)
        {
            if (behaviourComponent.GetConditionStatusDebuff(status) != null)
            {
                return true;
            }
            else if (checkNewEffects)
            {
                foreach (var effbehav in behaviourComponent.GetPendingEffectsEnumerable())
                {
                    SimApplyStatusDebuffBehaviour sbb = effbehav as SimApplyStatusDebuffBehaviour;
                    if (sbb != null && sbb.debuffStatus == status)
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Expires matching active buffs by setting their activation duration to 0, leaving the
        /// actual removal to the component's expiry pass. With checkNewEffects, matching pending
        /// buffs are removed by id right away.
        /// </summary>
        public void RemoveConditionEffect(BlackSimManager simManager, string status, bool checkNewEffects = false)
        {
            if(HasCondition(status))
            {
                // The filter returns false every time, so the call is used to visit active
                // effects, not to test them.
                HasActiveEffectWithParams((effect) => 
                {
                    SimApplyStatusBuffBehaviour statusEffect = effect as SimApplyStatusBuffBehaviour;
                    if (statusEffect != null && statusEffect.buffStatus == status)
                    {
                        statusEffect.activationDuration = 0;
                    }

                    return false;
                });
            }

            if (checkNewEffects)
            {
                // Ids are gathered first and removed afterwards, because removing while
                // enumerating the pending queue would invalidate the enumerator.
                List<int> RemoveList = new List<int>(); 
                foreach (var effbehav in GetPendingEffectsEnumerable())
                {
                    SimApplyStatusBuffBehaviour sbb = effbehav as SimApplyStatusBuffBehaviour;
                    if (sbb != null && sbb.buffStatus == status)
                    {
                        RemoveList.Add(sbb.id); 
                    }
                }
                foreach (var effId in RemoveList)
                {
                    behaviourComponent.RemoveAllEffectsWithId(simManager, effId);
                }
            }
        }

        /// <summary>
        /// Debuff counterpart of RemoveConditionEffect. It only expires active debuffs and has no
        /// pending-queue option.
        /// </summary>
        public void RemoveConditionEffectDebuff(BlackSimManager simManager, string status)
        {
            if (HasConditionDebuff(status))
            {
                HasActiveEffectWithParams((effect) =>
                {
                    SimApplyStatusDebuffBehaviour statusEffect = effect as SimApplyStatusDebuffBehaviour;
                    if (statusEffect != null && statusEffect.debuffStatus == status)
                    {
                        statusEffect.activationDuration = 0;
                    }

                    return false;
                });
            }
        }

		/// <summary>
		/// Returns -1 if the player is silenced but not sealed, and returns the ID of the ability that
		/// they can't use otherwise.
		/// </summary>
		public int FindSealedEnergyAbility()
		{
			// Stays -1 when no seal is active. When several seals are active, the last one visited
			// sets the id.
			int sealedAbilityId = -1;
			
			HasActiveEffectWithParams((effect) =>
			{
				SimSealAbilityBehaviour seal = effect as SimSealAbilityBehaviour;
				if (seal != null)
				{
					sealedAbilityId = seal.mySealedAbilityId;
				}
				return false;
			});
			
			return (sealedAbilityId);
		}
		
        public void RemoveAllEffects(BlackSimManager simManager)
        {
            behaviourComponent.RemoveAllEffects(simManager);
        }

        /// <summary>
        /// True for local and remote player control. Any other control type, such as AI, gives
        /// false.
        /// </summary>
        public bool IsAnyPlayerControl()
        {
            return controlType == ControlType.Player || controlType == ControlType.RemotePlayer;
        }

        public bool HasActiveEffectWithParams(System.Func<SimEffectBehaviour, bool> filter)
        {
            return behaviourComponent.HasActiveEffectWithParams(filter);
        }

        public bool HasPassiveWithDebuff(BlackSimManager simManager, string debuff)
        {
            // Looks up the debuffs that the character's passive applies and reports whether the
            // given one is among them. Characters without a passive behaviour give false.
            SimPassiveBehaviour pb = primaryCharacterDefinition.PassiveEffectObject as SimPassiveBehaviour;
            return pb != null && simManager.GetDebuffsAppliedByEffect(pb.id).Contains(debuff);
        }

        public bool HasPassiveTalismanImmunity(BlackSimManager simManager)
        {
            // Both pending and active effects are scanned, because |= does not short-circuit.
            bool hasImmunity = false;
            // Check all already applied effects as well as ones that are queued to be applied
            hasImmunity |= HasImmunityFromTalismans(GetPendingEffectsEnumerable());
            hasImmunity |= HasImmunityFromTalismans(GetActiveEffectsEnumerable());

            return hasImmunity;
        }

        /// <summary>
        /// Only talisman-spawned buffs with the ignore-talisman-passives status count. Other
        /// effects are skipped.
        /// </summary>
        private bool HasImmunityFromTalismans(IEnumerable<SimEffectBehaviour> effectBehaviours)
        {
            foreach (SimEffectBehaviour effb in effectBehaviours)
            {
                SimApplyStatusBuffBehaviour sbb = effb as SimApplyStatusBuffBehaviour;
                if (sbb == null || !sbb.IsTalismanPassiveSpawn())
                {
                    continue;
                }
                if (sbb.buffStatus == SimBaseStatUtils.CONDITION_STATUS__CONDITION_STATUS_IGNORE_TALISMAN_PASSIVES)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion //Public Methods
    }
}
