/*
 * The string constants for conditions, effect types, health change sizes, talisman families and
 * keys, target types and triggers, plus the attacker-against-defender affinity table. Most are
 * literal strings. A few reuse another type's constant, so the two always compare equal. Callers
 * compare against these constants rather than retyping the text, because any difference in
 * spelling or case makes the string comparison fail.
 */
using System;

namespace Lornetro
{
	// The names the sim data and the playback use for damage, health changes, conditions, triggers and talisman stats.
	public partial class SimBaseStatUtils
	{
		// Attacker affinity (row) against defender affinity (column).
		private static SimAffinityStrength[,] affinityMatrix;

		/// <summary>
		/// Says whether a reduction applies to incoming damage or to incoming healing.
		/// </summary>
		public enum REDUCTION_TYPE
		{
			Damage,
			Healing,
		}

		public const string BEHAVIOUR_KICKER__NEGATIVE_HEAL = "NegativeHeal";
		/// <summary>
		/// These are the debuff conditions. SimApplyStatusDebuffBehaviour compares its debuffStatus
		/// against the taunt name, and on a match it stores the taunting agent's id as
		/// conditionValue instead of a number.
		/// </summary>
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_CONFUSE = "Confuse";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_DEAD = "Dead";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_EXCLUDE_FIRST_TURN_BETS = "ExcludeFirstTurnBets";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_FREEZE = "Freeze";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_HEAL_BLOCK = "HealBlock";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_IGNORE_BLOCKS = "IgnoreBlocks";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_NULL_PASSIVE = "NullPassive";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_SILENCE = "Silence";
		/// <summary>
		/// SimBehaviourComponent also uses stun and freeze as its two out-of-control debuffs.
		/// </summary>
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_STUN = "Stun";
		public const string CONDITION_STATUS_DEBUFF__CONDITION_STATUS_TAUNT = "Taunt";
		/// <summary>
		/// These are the conditions without the debuff prefix. The two shield names are different
		/// strings, so a check for one does not match the other.
		/// </summary>
		public const string CONDITION_STATUS__CONDITION_STATUS_BARRIER = "Barrier";
		public const string CONDITION_STATUS__CONDITION_STATUS_BARRIER_DEFENCE = "BarrierDefence";
		public const string CONDITION_STATUS__CONDITION_STATUS_CLEANSE = "Cleanse";
		public const string CONDITION_STATUS__CONDITION_STATUS_EXPIRE_DEBUFFS = "ExpireDebuffs";
		public const string CONDITION_STATUS__CONDITION_STATUS_EXTERNAL_SUPPORT = "ExternalSupport";
		public const string CONDITION_STATUS__CONDITION_STATUS_IGNORE_NEGATIVE_EFFECTS = "IgnoreNegativeEffects";
		public const string CONDITION_STATUS__CONDITION_STATUS_IGNORE_PASSIVES = "IgnorePassives";
		public const string CONDITION_STATUS__CONDITION_STATUS_IGNORE_TALISMAN_PASSIVES = "IgnoreTalismanPassives";
		public const string CONDITION_STATUS__CONDITION_STATUS_INVINCIBLE = "Invincible";
		public const string CONDITION_STATUS__CONDITION_STATUS_NULL_EXHAUST = "NullExhaust";
		public const string CONDITION_STATUS__CONDITION_STATUS_RESURRECT = "Resurrect";
		public const string CONDITION_STATUS__CONDITION_STATUS_SHIELD = "Shield";
		public const string CONDITION_STATUS__CONDITION_STATUS_SHIELD_2 = "Shield2";
		public const string CONDITION_STATUS__CONDITION_STATUS_UNKILLABLE = "Unkillable";
		/// <summary>
		/// Messages for debug error logs about immunity, talisman and time period handling.
		/// </summary>
		public const string DEBUG_ERROR__IMMUNITY_NULL = "Immunity null";
		public const string DEBUG_ERROR__IMMUNITY_SPECIAL_EMPTY = "Immunity special empty";
		public const string DEBUG_ERROR__IMMUNITY_SPECIAL_EMPTY_FINISH = "Immunity special empty finish";
		public const string DEBUG_ERROR__IMMUNITY_SPECIAL_INDEX = "Immunity special index";
		public const string DEBUG_ERROR__IMMUNITY_SPECIAL_INDEX_FINISH = "Immunity special index finish";
		public const string DEBUG_ERROR__IMMUNITY_SPECIAL_INDEX_FINISH_COMPLETE = "Immunity special index finish complete";
		public const string DEBUG_ERROR__TALISMAN_INVALID = "Talisman invalid";
		public const string DEBUG_ERROR__TIME_PERIOD_UNKNOWN = "Time period unknown";
		public const string EFFECT_PASSIVE_BET_WON = "EffectPassiveBetWon";
		public const string EFFECT_PASSIVE_SPAWN = "EffectPassiveSpawn";
		public const string EFFECT_TYPE__ANY = "Any";
		/// <summary>
		/// The negative and positive health types are the physical and healing damage type strings.
		/// An effect whose type is physical damage therefore matches the negative health group by
		/// plain string equality.
		/// </summary>
		public const string EFFECT_TYPE__NEGATIVE_HEALTH = SimEventDamageTypes.Physical;
		public const string EFFECT_TYPE__NEGATIVE_HEALTH_ACCEPTABLE = "NegativeHealthAcceptable";
		public const string EFFECT_TYPE__NEGATIVE_STATUS = "NegativeStatus";
		public const string EFFECT_TYPE__POSITIVE_HEALTH = SimEventDamageTypes.Healing;
		public const string EFFECT_TYPE__POSITIVE_STATUS = "PositiveStatus";
		/// <summary>
		/// The sizes of a health change, from None up to Massive, plus Heal and Death. They are
		/// listed by name, not by size.
		/// </summary>
		public const string HEALTH__DEATH = "Death";
		public const string HEALTH__HEAL = "Heal";
		public const string HEALTH__LARGE = "Large";
		public const string HEALTH__MASSIVE = "Massive";
		public const string HEALTH__MINOR = "Minor";
		public const string HEALTH__MODERATE = "Moderate";
		public const string HEALTH__NONE = "None";
		public const string HEALTH__SMALL = "Small";
		public const string ON_TURN__FIRST_TURN = "FirstTurn";
		public const string SECONDARY_DAMAGE__SNIPE = "Snipe";
		/// <summary>
		/// The talisman families, followed by the stat keys a stat talisman may name.
		/// </summary>
		public const string TALISMAN_FAMILY_AUGMENT = "Augment";
		public const string TALISMAN_FAMILY_PASSIVE = "Passive";
		public const string TALISMAN_FAMILY_STAT = "Stat";
		public const string TALISMAN_KEY__AP = "AP";
		public const string TALISMAN_KEY__ATK = "ATK";
		public const string TALISMAN_KEY__DEF = "DEF";
		public const string TALISMAN_KEY__HP = "HP";
		public const string TALISMAN_KEY__INITIAL_ENERGY = "INITIAL_ENERGY";
		public const string TALISMAN_KEY__MR = "MR";
		public const string TALISMAN_KEY__SP = "SP";
		/// <summary>
		/// The enemy target types reuse the targeting method names for one enemy and for all
		/// enemies, so they match targeting strings directly.
		/// </summary>
		public const string TARGET_TYPE__ENEMIES = SimSystemAgentTargeting.EffectTargetingMethods.TargetEnemy;
		public const string TARGET_TYPE__ENEMIES_EXTRA = SimSystemAgentTargeting.EffectTargetingMethods.TargetAllEnemies;
		/// <summary>
		/// Trigger names for raw damage and healing, for deaths by a kill or of the agent itself,
		/// and for revival.
		/// </summary>
		public const string TRIGGER_ON_DAMAGE_RAW = "OnDamageRaw";
		public const string TRIGGER_ON_DEATH_KILL = "OnDeathKill";
		public const string TRIGGER_ON_DEATH_SELF = "OnDeathSelf";
		public const string TRIGGER_ON_HEAL_RAW = "OnHealRaw";
		public const string TRIGGER_ON_REVIVE = "OnRevive";
	}
}
