/*
 * Holds the numbers and flags an effect carries for one application, maps AI event-type strings to
 * coarse categories, and records which agents an event behaviour instance belongs to.
 * SimEffectVariables is copied through Clone, where only secondaryModifiers goes through a helper
 * and the rest are assigned member by member. SimEventAIType.GetCategory is a plain string switch
 * with no state. EventBehaviourInstance starts with -1 ids, and UpdateEventBehaviourInstance fills
 * the source ids only on its first call.
 */
using System;

namespace Lornetro
{
	[Serializable]
	public partial class SimEffectVariables
	{
		/// <summary>
		/// -1 marks an unset id; parentBehaviourId is sent as iData[0] of the invoke, expire and
		/// refresh events that SimEffectBehaviour posts.
		/// </summary>
		public int rootBehaviourId = -1;
		public int parentBehaviourId = -1;
		public int parentBehaviourPriority;
		public int inheritValue;
		public int inheritPercentage;
		public int effectValue;
		/// <summary>
		/// Copied into SimEffectBehaviour.activationDuration by Initialize, where a negative value
		/// reads as an infinite lifetime and 0 as expired.
		/// </summary>
		public int effectDuration;
		public int effectTriggerChance;
		/// <summary>
		/// SimEffectBehaviour.IsPassiveSpawn is true when this or isTalismanPassiveSpawn is set, so
		/// a talisman spawn also counts as a passive spawn.
		/// </summary>
		public bool isPassiveSpawn;
		public bool isTalismanPassiveSpawn;

		public bool isRedirected;

		public string effectValueType;

		public string damageAffinityType = SimStatModifierTypes.AFFINITY_NONE;

		public string ApplyOnTurn = SimEffectApplyOnTurn.ALL;

		public SimStatModifier[] secondaryModifiers;

		public int interactionValueGood;
		public int interactionValuePerfect;
		public string interactionModifierType;

		public bool IsFromRevenge;
		public bool IsFromReflect;
		public string Target;

		public bool ParentIsDOT;

		public string ExpiryTypeOverride = SimEffectExpire.NONE;
		public string statusRuleTypeOverride;
		public int SourceId = -1;
		public bool DontReflect;//if true, don't reflect on opponent
		public string TriggerTimeOverride;//override the trigger time

		public SimEffectVariables()
		{
		}

		/// <summary>
		/// Values are assigned directly except secondaryModifiers, which goes through
		/// SimStatModifierEx.DeepClone; a field added to the class must also be added to this
		/// initializer, or clones drop it back to its default.
		/// </summary>
		public SimEffectVariables Clone()
		{
			return new SimEffectVariables
			{
				rootBehaviourId = rootBehaviourId,
				parentBehaviourId = parentBehaviourId,
				parentBehaviourPriority = parentBehaviourPriority,
				inheritValue = inheritValue,
				inheritPercentage = inheritPercentage,
				effectValue = effectValue,
				effectDuration = effectDuration,
				effectTriggerChance = effectTriggerChance,
				isPassiveSpawn = isPassiveSpawn,
				isTalismanPassiveSpawn = isTalismanPassiveSpawn,
				isRedirected = isRedirected,

				effectValueType = effectValueType,
				damageAffinityType = damageAffinityType,

				secondaryModifiers = SimStatModifierEx.DeepClone(secondaryModifiers),
				hitQualityResult = hitQualityResult,
				parentActionCategory = parentActionCategory,
				parentTimePeriod = parentTimePeriod,

				interactionValueGood = interactionValueGood,
				interactionValuePerfect = interactionValuePerfect,
				interactionModifierType = interactionModifierType,
				ApplyOnTurn = ApplyOnTurn,
				IsFromRevenge = IsFromRevenge,
				IsFromReflect = IsFromReflect,
				Target = Target,
				ParentIsDOT = ParentIsDOT,

				ExpiryTypeOverride = ExpiryTypeOverride,
				statusRuleTypeOverride = statusRuleTypeOverride,
				SourceId = SourceId,
				DontReflect = DontReflect,
				TriggerTimeOverride = TriggerTimeOverride
			};
		}

		public static void WriteObjectPropertyDelim()
		{

		}
	}

	// Collection of manually specified AI Category for each event type
	public static class SimEventAIType
	{
		public const string None = "None";

		public const string Damage = "Damage";
		public const string Damage_Physical = "Damage_Physical";
		public const string Damage_Magic = "Damage_Magic";
		public const string Energy_Drain = "Energy_Drain";
		public const string HP_Drain = "HP_Drain";
		public const string Doom = "Doom";
		public const string Damage_Heal = "Damage_Heal";
		public const string Damage_Stun = "Damage_Stun";
		public const string True_Damage = "True_Damage";

		public const string Heal = "Heal";
		public const string Revive = "Revive";

		public const string Stun = "Stun";
		public const string Vanish = "Vanish";
		public const string Pillage = "Pillage";
		public const string Corrupt = "Corrupt";
		public const string Special = "Special";

		public const string Buff = "Buff";
		public const string Buff_ATK = "Buff_ATK";
		public const string Buff_AP = "Buff_AP";
		public const string Buff_DEF = "Buff_DEF";
		public const string Buff_MR = "Buff_MR";
		public const string Buff_HP = "Buff_HP";
		public const string Buff_SP = "Buff_SP";
		public const string Buff_Energy = "Buff_Energy";
		public const string Buff_Crit = "Buff_Crit";
		public const string Buff_Heal = "Buff_Heal";

		public const string Debuff = "Debuff";
		public const string Debuff_ATK = "Debuff_ATK";
		public const string Debuff_AP = "Debuff_AP";
		public const string Debuff_DEF = "Debuff_DEF";
		public const string Debuff_MR = "Debuff_MR";
		public const string Debuff_HP = "Debuff_HP";
		public const string Debuff_SP = "Debuff_SP";
		public const string Debuff_Energy = "Debuff_Energy";
		public const string Debuff_Crit = "Debuff_Crit";
		public const string Debuff_Heal = "Debuff_Heal";
		public const string Debuff_Doom = "Debuff_Doom";

		/// <summary>
		/// Ordinal, case-sensitive match of the type string; a null, unknown or differently cased
		/// string falls through to None, e.g. "Debuff_Doom" gives Debuff, "Doom" gives Damage and
		/// "buff" gives None.
		/// </summary>
		public static SimEventAICategory GetCategory(string type)
		{
			switch (type)
			{
				case None:
					return SimEventAICategory.None;

				case Damage:
				case Damage_Physical:
				case Damage_Magic:
				case Energy_Drain:
				case HP_Drain:
				case Doom:
				case Damage_Heal:
				case Damage_Stun:
				case True_Damage:
					return SimEventAICategory.Damage;

				case Heal:
				case Revive:
					return SimEventAICategory.Heal;

				// Stun, Vanish, Pillage and Corrupt report as Special, not as Debuff.
				case Stun:
				case Vanish:
				case Pillage:
				case Corrupt:
				case Special:
					return SimEventAICategory.Special;

				case Buff:
				case Buff_ATK:
				case Buff_AP:
				case Buff_DEF:
				case Buff_MR:
				case Buff_HP:
				case Buff_SP:
				case Buff_Energy:
				case Buff_Crit:
				case Buff_Heal:
					return SimEventAICategory.Buff;

				case Debuff:
				case Debuff_ATK:
				case Debuff_AP:
				case Debuff_DEF:
				case Debuff_MR:
				case Debuff_HP:
				case Debuff_SP:
				case Debuff_Energy:
				case Debuff_Crit:
				case Debuff_Heal:
				case Debuff_Doom:
					return SimEventAICategory.Debuff;
			}
			return SimEventAICategory.None;
		}
	}
	/// <summary>
	/// Records the agents an event behaviour acts on and came from; -1 in an id means it is not yet
	/// set.
	/// </summary>
	public class EventBehaviourInstance
	{
		public int selfId;
		public int selfTargetId;
		public bool isActive;

		public int sourceId;
		public int sourceTargetId;
		public int sourceAnimationTriggerId;

		public int TurnInitialized { get; private set; }

		/// <summary>
		/// sourceAnimationTriggerId is left at 0, not -1.
		/// </summary>
		public EventBehaviourInstance()
		{
			selfId = -1;
			selfTargetId = -1;
			sourceId = -1;
			sourceTargetId = -1;
			isActive = false;
			TurnInitialized = -1;
		}
		/// <summary>
		/// Copies all seven members, including TurnInitialized, which has only a private setter.
		/// </summary>
		public EventBehaviourInstance(EventBehaviourInstance copy)
		{
			selfId = copy.selfId;
			selfTargetId = copy.selfTargetId;
			sourceId = copy.sourceId;
			sourceTargetId = copy.sourceTargetId;
			isActive = copy.isActive;
			sourceAnimationTriggerId = copy.sourceAnimationTriggerId;
			TurnInitialized = copy.TurnInitialized;
		}

		public void UpdateEventBehaviourInstance(int selfId, int selfTargetId, bool isActive, int currentTurn)
		{
			this.selfId = selfId;
			this.selfTargetId = selfTargetId;
			this.isActive = isActive;

			// Source ids are taken from the self ids only while they are still negative, so the
			// first call fixes them: Update(5, 7, true, 3) on a new instance sets sourceId 5 and
			// sourceTargetId 7, and a later Update(8, 9, true, 4) keeps 5 and 7 while the self ids
			// become 8 and 9.
			sourceId = sourceId < 0 ? selfId : sourceId;
			sourceTargetId = sourceTargetId < 0 ? selfTargetId : sourceTargetId;

			// Overwritten on every call, so it holds the turn of the latest update, not the first.
			TurnInitialized = currentTurn;
		}
	}

}
