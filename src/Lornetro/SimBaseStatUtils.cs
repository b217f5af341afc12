/*
 * Turns hit-quality results, class affinity, conditions, defence stats and percentage modifiers
 * into fixed-point (fpInt32) damage and healing numbers, and moves special and energy points on a
 * faction's challenger. Stat reads and writes are dispatched by comparing string keys produced by
 * AuthenticatePhotonClientResponse.StopAllConnections, and three of these lookups use lazily built
 * dictionaries shared by every caller. Damage normally flows from CalculateAbilityAmount into one
 * of the Calculate*Damage or CalculateHealing methods, each of which runs BaseDamageCalculation
 * first. Effect bundles flow from ProvokeAllEffects through PassParamInfo and ProvokeEffect into
 * each target's AddEffect, gated per target by ChanceTriggered.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using GARLETOR;
using online.common.services.photon;

namespace Lornetro
{
	public partial class SimBaseStatUtils
	{
		/// <summary>
		/// Final multiplier applied to every damage and healing result below; it starts at one, so
		/// changing it rescales all of them at once.
		/// </summary>
		public static fpInt32 globalMod = fpInt32.kOne;
		/// <summary>
		/// Going by the trailing comments, the two fpInt32 constructor arguments are a whole part
		/// and thousandths, so (1, 500) is 1.5 and (0, 250) is 0.25.
		/// </summary>
		public static fpInt32 gbl_chargeMod = new fpInt32(1, 500); //1.5
		public static fpInt32 gbl_markedDamageBonusMod = new fpInt32(0, 100); //0.1
		/// <summary>
		/// Plain integer, unlike the fpInt32 tuning values around it.
		/// </summary>
		public static int gbl_specialOnDamageTaken = 5;
		public static fpInt32 gbl_specialOnDamageMod = new fpInt32(0, 250); //0.25
		public static fpInt32 gbl_specialOnGuardedDamageMod = new fpInt32(0, 500); //0.5

		//Globals
		public static fpInt32 GLOBAL_DAMAGEMAG_MINOR = new fpInt32 (0, 100);

		//Globals
		public static fpInt32 GLOBAL_DAMAGEMAG_SMALL = new fpInt32 (0, 250);

		//Globals
		public static fpInt32 GLOBAL_DAMAGEMAG_MED = new fpInt32 (0, 400);

		//Globals
		public static fpInt32 GLOBAL_DAMAGEMAG_LARGE = new fpInt32 (0, 700);

		//Globals
		public static fpInt32 GLOBAL_DAMAGEMAG_MASSIVE = new fpInt32 (1, 0);

		/// <summary>
		/// Key-to-index tables for GetAgentStatByType, GetAgentCoreStatByType and
		/// ApplyLevelModifier. Each starts null and is filled on first lookup, then reused for
		/// every later call.
		/// </summary>
		private static Dictionary<string, int> dga;
		private static Dictionary<string, int> dgb;
		private static Dictionary<string, int> dgc;

		public static int CRITIAL_MULTIPLIER = 200;
		/// <summary>
		/// Divisor GiveSpecialByAction applies to the agent's current SP; with 4, an SP of 30 gives
		/// 30 / 4 = 7 in integer division.
		/// </summary>
		public static int SP_DIVISOR_AMOUNT = 4;

		/// <summary>
		/// Fills the affinity table before any static member of the class is first used, so
		/// GetAffinity never reads an unset matrix.
		/// </summary>
		static SimBaseStatUtils()
		{
			// A 6 by 6 table indexed [source class, target class] by GetAffinity. It is not
			// symmetric: entry [1,3] is Negative while [3,1] is Positive. The last row and the
			// last column are all Neutral.
			affinityMatrix = new SimAffinityStrength[,] {
				{ SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Positive, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral },
				{ SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Negative, SimAffinityStrength.Positive, SimAffinityStrength.Neutral },
				{ SimAffinityStrength.Positive, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral },
				{ SimAffinityStrength.Neutral, SimAffinityStrength.Positive, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Negative, SimAffinityStrength.Neutral },
				{ SimAffinityStrength.Neutral, SimAffinityStrength.Negative, SimAffinityStrength.Neutral, SimAffinityStrength.Positive, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral },
				{ SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral, SimAffinityStrength.Neutral }
			};
		}

		/// <summary>
		/// Maps a hit-quality result to a percentage taken from GlobalVars. LATE is scored the same
		/// as OK, and any other result gives 0, which BaseDamageCalculation treats as "do not
		/// scale".
		/// </summary>
		public static int GetModifierForResult(InteractionResultType result)
		{
			switch (result)
			{
				case InteractionResultType.OK:
				case InteractionResultType.LATE:
					return GlobalVars.InteractionOK;
				case InteractionResultType.GOOD:
					return GlobalVars.InteractionGood;
				case InteractionResultType.PERFECT:
					return GlobalVars.InteractionPerfect;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Lets effects on the attacker, on the target and on the target's living, visible
		/// teammates adjust a damage amount. Every call shares eBonusCollector and evType by ref,
		/// so later handlers see what earlier ones added. The result is the damage plus all
		/// bonuses. For example, -100 damage with a +100 bonus returns 0 and sets isFullyBlocked.
		/// </summary>
		public static int CheckForAdditionalEffects(
			BlackSimManager simManager,
			int sourceId,
			int targetId,
			SimEffectVariables effectVariables,
			int damageAmount,
			ref bool isFullyBlocked
			)
		{
			var agent = simManager.GetAgentByID (sourceId);
			var target = simManager.GetAgentByID (targetId);
			var challenger = simManager.GetPlayerChallengerByFaction (target.faction, false);

			// Starting event type handed by ref to every TriggerEffectEvents call; any handler may
			// replace it for the ones that follow.
			var evType = AuthenticatePhotonClientResponse.StopAllConnections("", 7677);

			// Running total of adjustments from all handlers, starting at zero so that with no
			// handlers the damage comes back unchanged.
			var eBonusCollector = (fpInt32)0;

			// The attacker's handlers run first with the target as counterpart, then the target's
			// handlers run with the attacker as counterpart; this order decides what each handler
			// sees in the shared ref values.
			agent.TriggerEffectEvents(simManager, AuthenticatePhotonClientResponse.StopAllConnections("", 7840), target, effectVariables, (fpInt32)damageAmount, ref eBonusCollector, ref evType, string.Empty);

			target.TriggerEffectEvents (simManager, AuthenticatePhotonClientResponse.StopAllConnections("", 8069), agent, effectVariables, (fpInt32)damageAmount, ref eBonusCollector, ref evType, string.Empty);

			// The loop walks the challenger of the target's faction, so it reaches the target's
			// side. The target itself was already handled above and is skipped.
			for (int i = 0; i < challenger.playerAgents.Count; i++)
			{
				var chars = challenger.playerAgents[i];
				// Dead or invisible teammates are skipped, so they contribute nothing to the
				// bonus.
				if (chars != target && chars.isAlive && chars.isVisible)
				{
					chars.TriggerEffectEvents (
						simManager,
						AuthenticatePhotonClientResponse.StopAllConnections("", 7876),
						target,
						effectVariables,
						(fpInt32)damageAmount, ref eBonusCollector, ref evType, string.Empty);
				}
			}

			// Counts as fully blocked only when there was damage to begin with and the bonuses
			// brought it to zero. A zero input is never reported as blocked.
			isFullyBlocked = (damageAmount != 0 && (((fpInt32)damageAmount + eBonusCollector).ToInt () == 0));

			return ((fpInt32)damageAmount + eBonusCollector).ToInt ();
		}

		/// <summary>
		/// Adds each talisman augment's trigger chance (out of a hundred) into output, keyed by its
		/// status effect. Entries already present in the dictionary are increased rather than
		/// replaced, so two augments with the same status and 20 each give 40. A null augment list
		/// leaves output untouched.
		/// </summary>
		public static void GetTriggeredTalismanAugments(
			BlackSimManager simManager,
			SimPlayerAgent talismanOwner,
			IDictionary<SimTalismanAugmentStatus, int> output
			)
		{
			if (talismanOwner.talismanAugmentsList != null)
			{
				foreach (var aug in talismanOwner.talismanAugmentsList)
				{
					var statusEffect = aug.Effect as SimTalismanAugmentStatus;
					// Checking the key first lets the same dictionary be filled across several
					// calls or several owners without a duplicate-key exception.
					if (!output.ContainsKey(statusEffect))
					{
						output.Add(statusEffect, statusEffect.augmentTriggerChanceOutHundred);
					}
					else
					{
						output[statusEffect] += statusEffect.augmentTriggerChanceOutHundred;
					}
				}
			}
		}

		/// <summary>
		/// Grants special points to the challenger of the agent's faction, based on a quarter of
		/// the agent's current SP plus any extra points.
		/// </summary>
		public static void GiveSpecialByAction(BlackSimManager simManager, int targetId, int extraFuryPoints = 0)
		{
			var agent = simManager.GetAgentByID(targetId);
			var addValue = agent.CurrentSP / SP_DIVISOR_AMOUNT + extraFuryPoints;

			// Sets a floor of one percent of the special maximum. Assuming a maximum of 1000, an
			// SP of 20 gives 20 / 4 = 5, which is raised to 10.
			addValue = Math.Max(addValue, GlobalVars.SpecialMaxValue / 100);
			var grantedPlayer = simManager.GetPlayerChallengerByFaction(agent.faction, false);
			grantedPlayer.AddSpecialPoints(addValue);
		}

        /// <summary>
        /// Grants a percentage of the special maximum to whoever owns the agent. Assuming a maximum
        /// of 1000 and 15 percent, 1000 * 15 / 100 = 150 points.
        /// </summary>
        public static void GivePercentSpecial(BlackSimManager simManager, int targetId, int percentAmount)
        {
            var addValue = GlobalVars.SpecialMaxValue * percentAmount / 100;
            var grantedPlayer = simManager.GetPlayerChallengerByAgentId(targetId);
            grantedPlayer.AddSpecialPoints(addValue);
        }

		/// <summary>
		/// Gives special points to the damaged target's side in proportion to the share of its max
		/// HP that was lost, scaled by specialModifier.
		/// </summary>
		public static void GiveSpecialByDamageScaling(BlackSimManager simManager, SimPlayerAgent target, int damageAmount, fpInt32 specialModifier)
		{
			// Math.Abs makes the sign of damageAmount irrelevant, so negative damage values from
			// the calculators below still grant points.
			var damagePercent = new fpInt32(Math.Abs (damageAmount)) / new fpInt32 (target.maxHP);
			var pointsToAdd = (GlobalVars.SpecialMaxValue * damagePercent).ToInt ();
			// The division by 10 is done in integers before scaling. Assuming a maximum of 1000,
			// 200 damage on 1000 max HP gives 0.2, then 200 points, then 20, and with a modifier
			// of 0.25 that is 5.
			var effectiveval = ((fpInt32)(pointsToAdd / 10) * specialModifier).ToInt();

			var challenger = simManager.GetPlayerChallengerByFaction (target.faction, false);
			challenger.AddSpecialPoints(effectiveval);
		}

		/// <summary>
		/// Adds a flat amount plus a percentage of either the challenger's current special points
		/// or the special maximum, and returns the amount actually applied.
		/// </summary>
		public static int ApplySpecial(BlackSimManager simManager, int sourceId, int targetId, int amountFlat, int amountPerc = 0, bool currentAmount = true)
		{
			var agent = simManager.GetAgentByID(targetId);
			var player = simManager.GetPlayerChallengerByFaction(agent.faction, false);

			// currentAmount chooses the base for the percentage: with 500 current points and
			// amountPerc -20, val is -100; with currentAmount false, the maximum is used instead.
			var reference = currentAmount ? player.specialPoints : GlobalVars.SpecialMaxValue;
			var val = amountFlat + reference * amountPerc / 100;

			// When the special bar is full, any reduction is cancelled to zero. The flag is still
			// passed on so AddSpecialPoints knows the reduction was refused.
			var redFVX = player.IsSpecialFull () && (val < 0);

			if (redFVX) {
				val = 0;
			}

			player.AddSpecialPoints(sourceId, targetId, val, redFVX);

			return val;
		}

		/// <summary>
		/// Works like ApplySpecial but for energy, and adds a bonus step for better hit quality,
		/// with resultModOutHundred compared against the GlobalVars percentages.
		/// </summary>
		public static int ApplyEnergy(BlackSimManager simManager, int sourceId, int targetId, fpInt32 resultModOutHundred, int amountFlat, int amountPerc = 0, bool currentAmount = true)
		{
			var agent = simManager.GetAgentByID(targetId);
			var player = simManager.GetPlayerChallengerByFaction(agent.faction, false);

			var reference = currentAmount ? player.energyPoints : GlobalVars.EnergyMaxValue;
			var val = amountFlat + reference * amountPerc / 100;

			// Zero counts as positive here, so a Good result turns 0 into 1.
			var sign = val < 0 ? -1 : 1;

			// Good pushes the value one further from zero and Perfect pushes it two further: -3
			// becomes -4 or -5, and 3 becomes 4 or 5. Any other modifier leaves it unchanged.
			var res = (resultModOutHundred == GlobalVars.InteractionGood) ? val + (sign) : (resultModOutHundred == GlobalVars.InteractionPerfect) ? val + (sign * 2) : val;

			player.AddEnergy(sourceId, targetId, res);

			return res;
		}

		/// <summary>
		/// Shared first step for every damage and healing calculator. It scales by hit quality, and
		/// for damage also by the target's all-damage modifier and by affinity. Healing skips both
		/// of the damage steps.
		/// </summary>
		private static int BaseDamageCalculation(
			SimPlayerAgent sourceAgent,
			SimPlayerAgent targetAgent,
			fpInt32 resultModOutHundred,
			int initialDamage,
			REDUCTION_TYPE reductionType = REDUCTION_TYPE.Damage)
		{
			var finalDamage = (fpInt32)initialDamage; //cast the damage so we have the decimals

			// A zero modifier, which GetModifierForResult returns for unlisted results, means the
			// damage is not scaled at all instead of being wiped out.
			if (resultModOutHundred != fpInt32.kZero)
			{
				finalDamage *= resultModOutHundred;
				finalDamage /= 100;
			}

			if (reductionType == REDUCTION_TYPE.Damage)
			{
				// The minus sign flips the result, so positive input damage comes out negative.
				// With 100 damage, a 120 quality modifier and damageModifierAll 100, the value
				// becomes 120 and then -120.
				finalDamage *= -targetAgent.damageModifierAll;
				finalDamage /= 100;

				// The value is converted to an integer before affinity is applied, so any fraction
				// is dropped at this point.
				finalDamage = CheckAffinity (sourceAgent, targetAgent, finalDamage.ToInt ());
			}

			return (int)finalDamage;
		}

		/// <summary>
		/// Looks up the affinity between two agents' primary classes in the static matrix, using
		/// the class enum values directly as row and column indices.
		/// </summary>
		public static SimAffinityStrength GetAffinity(SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent)
		{
			var sourceClass = sourceAgent.primaryCharacterDefinition.classType;
			var targetClass = targetAgent.primaryCharacterDefinition.classType;

			return SimBaseStatUtils.affinityMatrix[(int)sourceClass, (int)targetClass];
				
		}

		/// <summary>
		/// Scales an integer damage by class matchups, then by a condition checked on both agents.
		/// All the math is integer, so results are truncated toward zero.
		/// </summary>
		private static int CheckAffinity(SimPlayerAgent sourceAgent, SimPlayerAgent targetAgent, int initialValue)
		{
			int finalValue = initialValue;

			var sourceClass = sourceAgent.primaryCharacterDefinition.classType;
			var targetClass = targetAgent.primaryCharacterDefinition.classType;

			if ((sourceClass == SimCharacterClassTypes.Mage && targetClass == SimCharacterClassTypes.Fighter)
				|| (sourceClass == SimCharacterClassTypes.Fighter && targetClass == SimCharacterClassTypes.Tank)
				|| (sourceClass == SimCharacterClassTypes.Tank && targetClass == SimCharacterClassTypes.Mage)
				|| (sourceClass == SimCharacterClassTypes.Assassin && targetClass == SimCharacterClassTypes.Gunner)
				|| (sourceClass == SimCharacterClassTypes.Gunner && targetClass == SimCharacterClassTypes.Assassin))
			{
				// Offensive matchups multiply by the offence percentage. Assuming it were 120,
				// -120 becomes -14400 / 100 = -144.
				finalValue = finalValue * GlobalVars.AffinityOffense /100;
			}
			else if ((sourceClass == SimCharacterClassTypes.Mage && targetClass == SimCharacterClassTypes.Tank)
				|| (sourceClass == SimCharacterClassTypes.Fighter && targetClass == SimCharacterClassTypes.Mage)
				|| (sourceClass == SimCharacterClassTypes.Tank && targetClass == SimCharacterClassTypes.Fighter))
			{
				finalValue = finalValue * GlobalVars.AffinityDefense/100;
			}

			// Both agents are checked for the same named condition. When only one of them has it,
			// the value is recomputed from initialValue, which replaces the class-based result
			// above instead of adding to it.
			bool sourceHasCondition = sourceAgent.HasCondition(AuthenticatePhotonClientResponse.StopAllConnections("", 5466), false); 
			bool targetHasCondition = targetAgent.HasCondition(AuthenticatePhotonClientResponse.StopAllConnections("", 7391), false); 
			if (sourceHasCondition && !targetHasCondition)
			{
				finalValue = (initialValue * GlobalVars.AffinityOffense / 100); 
			}

			if (targetHasCondition && !sourceHasCondition)
			{
				finalValue = (initialValue * GlobalVars.AffinityDefense / 100); 
			}

			return finalValue;
		}

		/// <summary>
		/// Physical damage is the base damage reduced by the target's defence, where part of that
		/// defence can be ignored through a value held on the attacker.
		/// </summary>
		public static int CalculatePhysicalDamage(BlackSimManager simManager, int sourceId, int targetId, InteractionResultType inputResultType, int initialDamage)
		{
			var agent = simManager.GetAgentByID(sourceId);
			var target = simManager.GetAgentByID(targetId);
		
			// The int percentage is cast to fpInt32 so BaseDamageCalculation can scale it without
			// integer truncation.
			var resultModOutHundred = (fpInt32)GetModifierForResult(inputResultType);

			var baseInitialDamage = BaseDamageCalculation(agent, target, resultModOutHundred, initialDamage, REDUCTION_TYPE.Damage);

			// The attacker's condition value is read as a percentage of the target's defence to
			// skip.
			var ignoredDefense = new fpInt32 (agent.GetConditionValue(AuthenticatePhotonClientResponse.StopAllConnections("", 5931)));
			var defenseFactor = (fpInt32)(100) - ignoredDefense;

			// Reads the target's current stat, not its base value. The stat counts only for the
			// share left after the ignored part: with a stat of 200 and 25 ignored, 200 * 75 / 100
			// = 150.
			var addDefense = (fpInt32)GetAgentStatByType (target, AuthenticatePhotonClientResponse.StopAllConnections("", 7186), false) * defenseFactor / (fpInt32)100;
				
			// Diminishing reduction: every 10 points of defence adds one to the divisor. With 150
			// defence, the ratio is 100 / 115, about 0.87.
			var reductionRatio = new fpInt32(100) / ((fpInt32)100 + addDefense/(fpInt32)10);

			// Applies the reduction ratio and then the target's physical modifier as a percentage,
			// all in fpInt32. For example, -120 * 0.87 * 100 / 100 is about -104.3 before
			// globalMod.
			var dmgWithReduction = (fpInt32)baseInitialDamage * reductionRatio * target.damageModifierPhysic / 100;

			return (dmgWithReduction * globalMod).ToInt ();

		}

		/// <summary>
		/// Follows the same steps as CalculatePhysicalDamage, but with its own ignore and defence
		/// stat keys and with the target's magic modifier.
		/// </summary>
		public static int CalculateMagicDamage(BlackSimManager simManager, int sourceId, int targetId, InteractionResultType inputResultType, int initialDamage)
		{
			var agent = simManager.GetAgentByID(sourceId);
			var target = simManager.GetAgentByID(targetId);

			var resultModOutHundred = (fpInt32)GetModifierForResult(inputResultType);

			var baseInitialDamage = BaseDamageCalculation(agent, target, resultModOutHundred, initialDamage, REDUCTION_TYPE.Damage);

			var ignoredDefense = new fpInt32 (agent.GetConditionValue(AuthenticatePhotonClientResponse.StopAllConnections("", 5527)));
			var defenseFactor = (fpInt32)(100) - ignoredDefense;

			var addDefense = (fpInt32)GetAgentStatByType (target, AuthenticatePhotonClientResponse.StopAllConnections("", 6883), false) * defenseFactor / (fpInt32)100;

			var reductionRatio = new fpInt32(100) / ((fpInt32)100 + addDefense/(fpInt32)10);

			var dmgWithReduction = (fpInt32)baseInitialDamage * reductionRatio * target.damageModifierMagic / 100;

			return (dmgWithReduction * globalMod).ToInt ();
		}

		/// <summary>
		/// True damage gets no defence reduction; only the base calculation, the target's
		/// true-damage modifier and globalMod apply.
		/// </summary>
		public static int CalculateTrueDamage(BlackSimManager simManager, int sourceId, int targetId, InteractionResultType inputResultType, int initialDamage)
		{
			var agent = simManager.GetAgentByID(sourceId);
			var target = simManager.GetAgentByID(targetId);
			var resultModOutHundred = (fpInt32)GetModifierForResult(inputResultType);
			var baseInitialDamage = BaseDamageCalculation(agent, target, resultModOutHundred, initialDamage, REDUCTION_TYPE.Damage);

			// The multiply and the divide happen in integer math before the cast, so the fraction
			// is dropped: -104 * 95 / 100 gives -98.
			var finaldmg = (fpInt32)(baseInitialDamage * target.damageModifierTrue / 100);

			finaldmg *= globalMod;

			return finaldmg.ToInt ();

		}

		/// <summary>
		/// Healing uses BaseDamageCalculation in Healing mode, so only hit quality scales it. It is
		/// not negated and affinity is not applied.
		/// </summary>
		public static int CalculateHealing(BlackSimManager simManager, int sourceId, int targetId, InteractionResultType inputResultType, int initialHealing)
		{
			var agent = simManager.GetAgentByID(sourceId);
			var target = simManager.GetAgentByID(targetId);

			var resultModOutHundred = (fpInt32) GetModifierForResult(inputResultType);

			var baseInitialHealing = BaseDamageCalculation(agent, target, resultModOutHundred, initialHealing, REDUCTION_TYPE.Healing);

			// The healing modifier is applied as an integer percentage before the cast, so any
			// fraction is lost here, as in CalculateTrueDamage.
			var newHealing = (fpInt32)(baseInitialHealing * target.healingModifier / 100);

			return (newHealing * globalMod).ToInt();
		}

		/// <summary>
		/// Changes one of the agent's stat modifiers and returns how far the current stat moved,
		/// read before and after. Keys the getter does not know read as 0 both times, so they
		/// return 0.
		/// </summary>
		public static int ApplyStatModifier(BlackSimManager simManager, string statType, int targetId, int modifier, bool isAdditional = true)
		{
			var simAgent = simManager.GetAgentByID(targetId);
			int oldValue = GetAgentStatByType (simAgent, statType); //Base Value
			SetAgentStatModifierByType (simAgent, statType, modifier, isAdditional);
			// Calculate the effective change
			int diff = Math.Abs(oldValue - GetAgentStatByType (simAgent, statType, false));
         // The result is an absolute value, so callers learn the size of the change but not its
         // direction.
         return diff;
		}

		/// <summary>
		/// Changes one of the damage, healing or accuracy modifiers and returns the absolute
		/// change, read back through GetAgentStatByModType before and after.
		/// </summary>
		public static int ApplyDamageModifier(BlackSimManager simManager, string modType, int targetId, int modifier, bool isAdditional = true)
		{
			var simAgent = simManager.GetAgentByID(targetId);
			int oldValue = GetAgentStatByModType (simAgent, modType); //Base Value
			SetAgentDamageModifierByType (simAgent, modType, modifier, isAdditional);
			// Calculate the effective change
			int diff = Math.Abs(oldValue - GetAgentStatByModType (simAgent, modType, false));
			return diff;
		}

		/// <summary>
		/// Returns a stat chosen by key. A null or unknown key gives 0. justBase picks the agent's
		/// base parameters instead of its current values for the stats that have both.
		/// </summary>
		public static int GetAgentStatByType(SimPlayerAgent simAgent, string statType, bool justBase = false)
		{

			if (statType != null) {
				if (dga == null) {
					dga = new Dictionary<string, int> (9) {
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 6659), 0 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7952), 1 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7135), 2 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9440), 3 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 6090), 4 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 6027), 5 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9873), 6 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 8938), 7 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7600), 8 }
					};
				}
				int statIndex;
				if (dga.TryGetValue (statType, out statIndex)) {
					switch (statIndex) {
					case 0:
						return simAgent.CurrentHealthPoints;
					case 1:
						return simAgent.maxHP;
					case 2:
						// Computed as max HP minus current HP, the amount of health still missing.
						return simAgent.maxHP - simAgent.CurrentHealthPoints;
					case 3:
						return (!justBase) ? simAgent.CurrentAP : simAgent.playerParams.AP;
					case 4:
						return (!justBase) ? simAgent.CurrentATK : simAgent.playerParams.ATK;
					case 5:
						return (!justBase) ? simAgent.CurrentDEF : simAgent.playerParams.DEF;
					case 6:
						return (!justBase) ? simAgent.CurrentMR : simAgent.playerParams.MR;
					case 7:
						return (!justBase) ? simAgent.CurrentSP : simAgent.playerParams.SP;
					// Always read from the base parameters, whatever justBase says.
					case 8:
						return simAgent.playerParams.CD;
					}
				}
			} 
			 
			return 0;
 
		}

		/// <summary>
		/// Reads an agent's stat from its primary character definition rather than from its live
		/// state. Three different keys all resolve to hp, and a null or unknown key gives 0.
		/// </summary>
		public static int GetAgentCoreStatByType(SimPlayerAgent simAgent, string statType)
		{

			if (statType != null) {
				if (dgb == null) {
					dgb = new Dictionary<string, int> (9) {
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9098), 0 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 8961), 0 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9732), 0 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7392), 1 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 5743), 2 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9342), 3 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7913), 4 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 8209), 5 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7895), 6 }
					};
				}
				int coreStatIndex;
				if (dgb.TryGetValue (statType, out coreStatIndex)) {
					switch (coreStatIndex) {
					case 0:
						return simAgent.primaryCharacterDefinition.hp;
					case 1:
						return simAgent.primaryCharacterDefinition.ap;
					case 2:
						return simAgent.primaryCharacterDefinition.atk;
					case 3:
						return simAgent.primaryCharacterDefinition.def;
					case 4:
						return simAgent.primaryCharacterDefinition.mr;
					case 5:
						return simAgent.primaryCharacterDefinition.sp;
					case 6:
						return simAgent.primaryCharacterDefinition.coolDown;
					}
				}
			} 
			 
			return 0;
 
		}

		/// <summary>
		/// Returns one of six damage, healing or accuracy modifier fields chosen by key, or 0 when
		/// no key matches.
		/// </summary>
		public static int GetAgentStatByModType(SimPlayerAgent simAgent, string modType, bool justBase = false)
		{
			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 9322))
				return simAgent.damageModifierAll;
			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 6386))
				return simAgent.damageModifierMagic;
			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 7853))
				return simAgent.damageModifierPhysic;
			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 6076))
				return simAgent.damageModifierTrue;
			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 8977))
				return simAgent.healingModifier;
			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 5835))
				return simAgent.accuracyModifier;

			return 0;
		}

		/// <summary>
		/// Sets or adds to one of six base parameters, chosen by key. Unknown keys change nothing.
		/// </summary>
		public static void SetAgentStatByType(SimPlayerAgent simAgent, string statType, int newValue, bool isAdditional = true)
		{

			if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 6202)) {
				simAgent.playerParams.AP = ((!isAdditional) ? newValue : (simAgent.playerParams.AP + newValue));
				// Each branch clamps at zero after the write, so adding -80 to an AP of 50 leaves
				// it at 0, not -30.
				simAgent.playerParams.AP = ClampMin (simAgent.playerParams.AP, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 8587)) {
				simAgent.playerParams.ATK = ((!isAdditional) ? newValue : (simAgent.playerParams.ATK + newValue));
				simAgent.playerParams.ATK = ClampMin (simAgent.playerParams.ATK, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 5782)) {
				simAgent.playerParams.DEF = ((!isAdditional) ? newValue : (simAgent.playerParams.DEF + newValue));
				simAgent.playerParams.DEF = ClampMin (simAgent.playerParams.DEF, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 6512)) {
				simAgent.playerParams.MR = ((!isAdditional) ? newValue : (simAgent.playerParams.MR + newValue));
				simAgent.playerParams.MR = ClampMin (simAgent.playerParams.MR, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 6239)) {
				simAgent.playerParams.SP = ((!isAdditional) ? newValue : (simAgent.playerParams.SP + newValue));
				simAgent.playerParams.SP = ClampMin (simAgent.playerParams.SP, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 6633)) {
				simAgent.playerParams.CD = ((!isAdditional) ? newValue : (simAgent.playerParams.CD + newValue));
				simAgent.playerParams.CD = ClampMin (simAgent.playerParams.CD, 0);
			}
		}

		/// <summary>
		/// Sets or adds to one of five current stat modifiers, clamped at zero. The return value is
		/// 0 in every case, so the effect can only be seen on the agent.
		/// </summary>
		public static int SetAgentStatModifierByType(SimPlayerAgent simAgent, string statType, int newValue, bool isAdditional = true)
		{

			if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 6606)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.currentApModifier + newValue));
				simAgent.currentApModifier = ClampMin (newValue, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 7796)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.currentMagicResistModifier + newValue));
				simAgent.currentMagicResistModifier = ClampMin (newValue, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 7559)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.currentAttackModifier + newValue));
				simAgent.currentAttackModifier = ClampMin (newValue, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 8895)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.currentDefenseModifier + newValue));
				simAgent.currentDefenseModifier = ClampMin (newValue, 0);
			} else if (statType == AuthenticatePhotonClientResponse.StopAllConnections("", 8948)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.currentSpModifier + newValue));
				simAgent.currentSpModifier = ClampMin (newValue, 0);
			}

			return 0;
		}

		/// <summary>
		/// Like SetAgentStatModifierByType, but without clamping, so these modifiers can go
		/// negative, which flips the sign of the scaling they feed into the damage calculators.
		/// </summary>
		public static int SetAgentDamageModifierByType(SimPlayerAgent simAgent, string modType, int newValue, bool isAdditional = true)
		{

			if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 6174)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.damageModifierAll + newValue));
				simAgent.damageModifierAll = newValue;
			} else if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 7430)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.damageModifierMagic + newValue));
				simAgent.damageModifierMagic = newValue;
			} else if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 8317)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.damageModifierPhysic + newValue));
				simAgent.damageModifierPhysic = newValue;
			} else if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 8798)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.damageModifierTrue + newValue));
				simAgent.damageModifierTrue = newValue;
			} else if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 6459)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.healingModifier + newValue));
				simAgent.healingModifier = newValue;
			} else if (modType == AuthenticatePhotonClientResponse.StopAllConnections("", 5998)) {
				newValue = ((!isAdditional) ? newValue : (simAgent.accuracyModifier + newValue));
				simAgent.accuracyModifier = newValue;
			}

			return 0;
		}

		/// <summary>
		/// Totals an effect's value: its own amount, plus a share of an inherited amount, plus any
		/// secondary modifiers, each taken as a percentage of a stat on one of four agents picked
		/// from the behaviour instance.
		/// </summary>
		public static int CalculateEffectTotal(BlackSimManager bSimManager, SimEffectVariables paramVariables, EventBehaviourInstance ebInstance)
		{
			var simAgent = bSimManager.GetAgentByID (ebInstance.selfId);
			var TargetSimAgent = bSimManager.GetAgentByID(ebInstance.selfTargetId);
			var sourceAgent = bSimManager.GetAgentByID(ebInstance.sourceId);
			var targetSource = bSimManager.GetAgentByID(ebInstance.sourceTargetId);

			// Integer math: effect 50, inherit 200 at 30 percent gives 50 + 60 = 110.
			var sumTotal = paramVariables.effectValue + ((paramVariables.inheritValue * paramVariables.inheritPercentage) / 100);

			if (paramVariables.secondaryModifiers != null)
			{
				foreach (var modifier in paramVariables.secondaryModifiers)
				{
					// Defaults to the behaviour's own agent, so a sampleFrom value that matches no
					// key still reads from self.
					var agentSource = simAgent;

					if (modifier.sampleFrom == AuthenticatePhotonClientResponse.StopAllConnections("", 8363))
					{
						agentSource = simAgent; // Self
					}
					else if (modifier.sampleFrom == AuthenticatePhotonClientResponse.StopAllConnections("", 9055))
					{
						agentSource = TargetSimAgent; // Self.TheTarget
					}
					else if (modifier.sampleFrom == AuthenticatePhotonClientResponse.StopAllConnections("", 6294))
					{
						agentSource = sourceAgent; // The Source
					}
					else if (modifier.sampleFrom == AuthenticatePhotonClientResponse.StopAllConnections("", 9930))
					{
						agentSource = targetSource; // The Source.TheTarget
					}


					// Each modifier adds a percentage of the chosen agent's current stat: a stat
					// of 80 at 25 adds 20, with any fraction truncated.
					sumTotal += GetAgentStatByType (agentSource, modifier.modifierType) * modifier.modifierPercentInHundred / 100;
				}
			}

			return sumTotal;
		}

		/// <summary>
		/// Sends a base amount to the calculator chosen by the effect's affinity key and returns
		/// its result.
		/// </summary>
		public static int CalculateAbilityAmount(BlackSimManager bSimManager, 
			int sourceId, 
			int targetId, 
			SimEffectVariables effectParams, 
			int baseAmount)
		{
			//Battle Amount Computation
			var abilityResultValue = 0;

			// Hit quality only counts for effects whose parent category is ActionEffect; every
			// other effect is scored as OK.
			InteractionResultType modifierByType = ((effectParams.parentActionCategory == SimActionCategoryType.ActionEffect) ?
				effectParams.hitQualityResult : InteractionResultType.OK);

			var affinityType = effectParams.damageAffinityType;

			if (affinityType == AuthenticatePhotonClientResponse.StopAllConnections("", 6642))
			{
				abilityResultValue = CalculatePhysicalDamage(bSimManager,
					sourceId, targetId,
					modifierByType, 
					baseAmount);
			}
			else if (affinityType == AuthenticatePhotonClientResponse.StopAllConnections("", 6729))
			{
				abilityResultValue = CalculateMagicDamage(bSimManager,
					sourceId, 
					targetId, 
					modifierByType, 
					baseAmount);
			}
			else if (affinityType == AuthenticatePhotonClientResponse.StopAllConnections("", 6361))
			{
				abilityResultValue = CalculateTrueDamage(bSimManager,
					sourceId,
					targetId, modifierByType,
					baseAmount);
			}
			else if (affinityType == AuthenticatePhotonClientResponse.StopAllConnections("", 9973))
			{
				abilityResultValue = CalculateHealing(bSimManager,
					sourceId, 
					targetId, modifierByType,
					baseAmount);
			}

			// Stays 0 when the affinity key matches none of the four calculators.
			return abilityResultValue;
		}

		/// <summary>
		/// Passes straight through to the targeting system and returns its list of agent IDs.
		/// </summary>
		public static List<int> GetTargetListByName(BlackSimManager simManager, EventBehaviourInstance ebInstance, string targetingMethodName)
		{
			return SimSystemAgentTargeting.GetTargetsByTargetMethod (simManager, ebInstance, targetingMethodName);
		}

		/// <summary>
		/// Swaps three fixed single-target names for their random counterparts; any other name,
		/// including null, is returned unchanged.
		/// </summary>
		public static string ConvertTargetingToRandom(string targetType)
		{
            switch (targetType) {
            case "TargetAlly":
                return "TargetRandomAllie";
            case "TargetEnemy":
                return "TargetRandomEnemy";
            case "TargetAllyNotSelf":
                return "TargetRandomAllyNotSelf";
            default:
                return targetType;
            }
		}

		/// <summary>
		/// Applies each bundle in the list as coming from the behaviour's own agent. A null or
		/// empty list does nothing.
		/// </summary>
		public static void ProvokeAllEffects(BlackSimManager bSimManager, List<SimEffectBundle> effectList, SimEffectBehaviour ebInstance, int inheritAmount = 0)
		{
			//Do not apply if there are no effectBundles
			if (effectList != null)
			{
				if (effectList.Count > 0)
				{
					//Do not apply if the attacker does not exist
					var fSimAgent = bSimManager.GetAgentByID(ebInstance.instance.selfId);
					if (fSimAgent != null)
					{                            
						foreach (var efcBundle in effectList)
						{
							ProvokeEffect(bSimManager, efcBundle, fSimAgent, ebInstance, inheritAmount);
						}
					}
					else
					{
						// When the owning agent is not found, no bundle is applied and an error
						// naming the self ID and behaviour ID is logged.
						GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 5283) + ebInstance.instance.selfId + AuthenticatePhotonClientResponse.StopAllConnections("", 5786) + ebInstance.id);
					}
				}
			}
		}

		public static SimEffectVariables PassParamInfo(SimEffectBundle efcBundle, SimEffectBehaviour ebInstance, int inheritAmount)
		{
			// Builds one fresh parameter set from the behaviour's parameters and the bundle.
			// Secondary modifiers go through SimStatModifierEx.DeepClone instead of sharing the
			// bundle's array.
			return new SimEffectVariables()
			{
				//Behaviour
				parentBehaviourId = ebInstance.id,
				ParentIsDOT = ebInstance.isDOT,
				rootBehaviourId = ebInstance.parameters.rootBehaviourId,
				parentBehaviourPriority = ebInstance.parameters.parentBehaviourPriority,
				parentActionCategory = ebInstance.parameters.parentActionCategory,
				effectTriggerChance = ebInstance.parameters.effectTriggerChance,
				hitQualityResult = ebInstance.parameters.hitQualityResult,

				//Effect
				effectDuration = efcBundle.statusDuration,
				damageAffinityType = efcBundle.effectAffinity,
				inheritValue = inheritAmount,
				inheritPercentage = efcBundle.percentInheritAmount,
				effectValue = efcBundle.effectAmount,
				effectValueType = efcBundle.amountType,
				secondaryModifiers = SimStatModifierEx.DeepClone(efcBundle.secondaryModifiers),
				ApplyOnTurn = efcBundle.ApplyOnTurn,

				//Other
				parentTimePeriod = ebInstance.parameters.parentTimePeriod,
				isRedirected = ebInstance.parameters.isRedirected,

				// From Increased Passives
				isPassiveSpawn = ebInstance.parameters.isPassiveSpawn,
				statusRuleTypeOverride = efcBundle.statusRuleTypeOverride,
				interactionModifierType = ebInstance.parameters.interactionModifierType,
				interactionValuePerfect = ebInstance.parameters.interactionValuePerfect,
				interactionValueGood = ebInstance.parameters.interactionValueGood,
                IsFromRevenge = efcBundle.IsFromRevenge,
                IsFromReflect = efcBundle.IsFromReflect,
                Target = efcBundle.statusTarget,
                ExpiryTypeOverride = efcBundle.ExpiryTypeOverride,
                SourceId = ebInstance.instance.sourceId,
                DontReflect = efcBundle.DontReflect,
                TriggerTimeOverride = efcBundle.TriggerTimeOverride,
                isTalismanPassiveSpawn = IsTalismanEffect(ebInstance)
            };
		}

		/// <summary>
		/// Builds the parameters once, then rolls the bundle's trigger chance separately for each
		/// target and adds the status effect to every target that passes.
		/// </summary>
		public static void ProvokeEffect(BlackSimManager bSimManager, SimEffectBundle efcBundle, SimPlayerAgent triggerAgent, SimEffectBehaviour ebInstance, int inheritAmount)
		{
			// Pass parent parameters
			var efcParams = PassParamInfo (efcBundle, ebInstance, inheritAmount);
			//Buff Target Info
			var targetList = GetTargetListByName(bSimManager, ebInstance.instance, efcBundle.statusTarget.ToString());
			// Apply effects metrics
			foreach (var target in targetList)
			{
				// The roll uses triggerAgent, so accuracy overrides come from the agent that
				// triggered the effect, not from each target.
				if (SimBaseStatUtils.ChanceTriggered (bSimManager, efcBundle.triggerChance, triggerAgent)) {
					var targetAgent = bSimManager.GetAgentByID (target);
					// Every target receives the same efcParams object together with the instance's
					// source and target IDs.
					targetAgent.AddEffect (bSimManager, efcBundle.statusEffectId, ebInstance.instance.sourceId, ebInstance.instance.selfTargetId, efcParams, ebInstance.instance.sourceTargetId);
				}
			}
		}

		/// <summary>
		/// Lengthens or shortens every timed effect on the agent in one category. Effects with no
		/// positive duration are left alone.
		/// </summary>
		public static void AdjustEffectDuration(BlackSimManager bSimManager, SimPlayerAgent simAgent, string category, int adjValue)
		{
			simAgent.HasActiveEffectWithParams (effect => {
			    if (effect.activationDuration > 0 && effect.effectCategory == category)
			    {
			        effect.activationDuration += adjValue;
			        // Refreshes the effect right after its duration changes, before the shield
			        // check below reads the new value.
			        effect.OnRefresh(bSimManager, false, false);

                    // Shields are kept until their duration expires naturally.  Player cannot dispel shields, but some Negative
                    // Effects may expire them early.
			        int effectActivationDuration = effect.activationDuration;
			        bool isShield = effect is SimShieldEffectModifier;
			        if (effectActivationDuration == 0 && isShield)
			        {
			            effect.ignoreExpireEffects = true;
			        }
			    }
			    // Returning false for every effect means the search never reports a match; it is
			    // used only to visit the effects.
			    return false;
			});
		}

		/// <summary>
		/// Overwrites effect bundle values with the entries for one ability level. Every bundle is
		/// paired with every level definition. Effects matched by ID use effectOrder: a negative
		/// order applies to each matching bundle, otherwise only to the bundle at that index.
		/// </summary>
		public static void ApplyAbilityLevelData(SimActionBehaviour newBehaviour, SimAbilityLevelDefinition abilityLevelDef, int abilityLevelIndex)
		{
			if (newBehaviour.effectBundles == null || abilityLevelDef.effects == null) {
				return;
			}

			for (var i = 0; i < newBehaviour.effectBundles.Count; i++) {
				for (int j = 0; j < abilityLevelDef.effects.Count; j++) {
					// A null bundle, a null level effect or a level index past any effect's level
					// array ends the whole method, so later pairs are skipped while earlier
					// changes remain.
					if (newBehaviour.effectBundles [i] == null) {
						return;
					}
					if (abilityLevelDef.effects [j] == null) {
						return;
					}
					if (abilityLevelIndex >= abilityLevelDef.effects [j].levels.Length) {
						return;
					}

					// For example, an effectOrder of 1 changes only effectBundles[1], even if
					// other bundles share the same status effect ID.
					if (newBehaviour.effectBundles [i].statusEffectId == abilityLevelDef.effects [j].effectId) {
						// modifier for all effect
						if (abilityLevelDef.effects [j].effectOrder < 0) {
							ApplyLevelModifier (newBehaviour.effectBundles [i], abilityLevelDef.effects [j], abilityLevelIndex);
						} else {
							//target specific effect
							if (abilityLevelDef.effects [j].effectOrder == i) {
								ApplyLevelModifier (newBehaviour.effectBundles [i], abilityLevelDef.effects [j], abilityLevelIndex);
							}
						}
					}
				}
			} 
		}

		/// <summary>
		/// Writes one level value into the bundle field chosen by the parameter's type key:
		/// duration, amount, trigger chance, or the percentage of secondary modifier slots 0 to 7.
		/// Unknown or null types change nothing.
		/// </summary>
		private static void ApplyLevelModifier(SimEffectBundle effectBundle, SimEffectParameterDefinition levelParams, int abilityLevelIndex)
		{
			if (levelParams.type != null) {
				if (dgc == null) {
					dgc = new Dictionary<string, int> (11) {
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7504), 0 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 8456), 1 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 6679), 2 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 6865), 3 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 8765), 4 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7605), 5 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9704), 6 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 7992), 7 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 9589), 8 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 5144), 9 },
						{ AuthenticatePhotonClientResponse.StopAllConnections ("", 8088), 10 }
					};
				}
				int paramTypeIndex;
				if (dgc.TryGetValue (levelParams.type, out paramTypeIndex)) {
					switch (paramTypeIndex)
					{
						case 0:
							effectBundle.statusDuration = levelParams.levels[abilityLevelIndex];
							break;
						case 1:
							effectBundle.effectAmount = levelParams.levels[abilityLevelIndex];
							break;
						case 2:
							effectBundle.triggerChance = levelParams.levels[abilityLevelIndex];
							break;
						case 3:
							// Cases 3 to 10 map in order to modifier slots 0 to 7.
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 0, abilityLevelIndex);
							break;
						case 4:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 1, abilityLevelIndex);
							break;
						case 5:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 2, abilityLevelIndex);
							break;
						case 6:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 3, abilityLevelIndex);
							break;
						case 7:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 4, abilityLevelIndex);
							break;
						case 8:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 5, abilityLevelIndex);
							break;
						case 9:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 6, abilityLevelIndex);
							break;
						case 10:
							TryLoadAbilityModifier (effectBundle.secondaryModifiers, levelParams.levels, 7, abilityLevelIndex);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Sets one secondary modifier's percentage from the level array. Indices past the end of
		/// either array make this do nothing.
		/// </summary>
		private static void TryLoadAbilityModifier(SimStatModifier[] statMod, int[] abilityLevelMod, int statModIndex, int abilityLvlIndex)
		{
			if (statModIndex >= statMod.Length || abilityLvlIndex >= abilityLevelMod.Length) {
				return;
			}

			statMod [statModIndex].modifierPercentInHundred = abilityLevelMod [abilityLvlIndex];
		}

		/// <summary>
		/// Limits value to the range from min to max, checking min first.
		/// </summary>
		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>
		/// Integer floor used by the stat setters to keep values from going below zero.
		/// </summary>
		public static int ClampMin(int value, int min)
		{
			return value < min ? min : value;
		}

		public static fpInt32 ClampMin(fpInt32 value, fpInt32 min)
		{
			return (value < min) ? min : value;
		}

		/// <summary>
		/// Decides whether an effect fires: either its chance beats a roll from the simulation's
		/// RNG, or perfect accuracy applies. The cheat flag always counts; the agent's tutorial
		/// accuracy counts only when an agent is given.
		/// </summary>
		public static bool ChanceTriggered(BlackSimManager simManager, int triggerChance, SimPlayerAgent sourceAgent)
		{
		    // We need the source agent to know if no source is provided.  Challenger effects with no
		    // source should always fire, regardless of challenger accuracy.
		    var alwaysHit = sourceAgent != null ? (simManager.ActiveState.CheatPerfectAccuracy || sourceAgent.hasTutorialAccuracy) : simManager.ActiveState.CheatPerfectAccuracy;
            // The roll is drawn before alwaysHit is checked, so every call uses up one RNG value
            // whatever the result, and the draw sequence is the same whether or not accuracy
            // overrides are on.
            int roll = simManager.Rng.Next(1, 100);
            // A chance of 40 fires when the roll is 40 or lower.
            return triggerChance >= roll || alwaysHit;
		}

		// get result from bool operator
		public static bool SimRuleFunctionIntEvaluator(SimRuleFunction ruleOperator, int val_a, int val_b)
		{
			bool returnResult = false;

			// Compares val_a against val_b using the operator. Operators without a case give
			// false.
			switch (ruleOperator)
			{
				case SimRuleFunction.Equal:
					returnResult = val_a == val_b;
					break;
				case SimRuleFunction.LessThan:
					returnResult = val_a < val_b;
					break;
				case SimRuleFunction.LessThanEqual:
					returnResult = val_a <= val_b;
					break;
				case SimRuleFunction.GreaterThan:
					returnResult = val_a > val_b;
					break;
				case SimRuleFunction.GreaterThanEqual:
					returnResult = val_a >= val_b;
					break;
				default:
					break;
			}

			return returnResult;
		}

		/// <summary>
		/// fpInt32 version with the same operator cases, so fractional values are compared without
		/// rounding.
		/// </summary>
		public static bool SimRuleFunctionIntEvaluator(SimRuleFunction ruleOperator, fpInt32 val_a, fpInt32 val_b)
		{
			bool returnResult = false;

			switch (ruleOperator)
			{
				case SimRuleFunction.Equal:
					returnResult = val_a == val_b;
					break;
				case SimRuleFunction.LessThan:
					returnResult = val_a < val_b;
					break;
				case SimRuleFunction.LessThanEqual:
					returnResult = val_a <= val_b;
					break;
				case SimRuleFunction.GreaterThan:
					returnResult = val_a > val_b;
					break;
				case SimRuleFunction.GreaterThanEqual:
					returnResult = val_a >= val_b;
					break;
				default:
					break;
			}

			return returnResult;
		}

		/// <summary>
		/// Returns false only for the two damage type keys it checks, and true for everything else,
		/// including null.
		/// </summary>
		public static bool IsNegativeDamageType(string dmgType)
		{
			//We check if the given damage type is not the specified negative damage type.
			if (dmgType == AuthenticatePhotonClientResponse.StopAllConnections("", 9526) || dmgType == AuthenticatePhotonClientResponse.StopAllConnections("", 8703))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A behaviour counts as a talisman effect when it is a talisman passive or a talisman
		/// augment status; null gives false.
		/// </summary>
		public static bool IsTalismanEffect(SimEffectBehaviour effect)
		{
			if (effect != null)
			{
				bool isTalismanEffect = effect is SimTalismanPassive || effect is SimTalismanAugmentStatus;
				return isTalismanEffect;
			}
			return false;
		}

		/// <summary>
		/// Picks one name at random from three damage types, or from five when healing types are
		/// included.
		/// </summary>
		public static string GetRandomDamageType(BlackSimManager simManager, bool includeHeal = false)
		{
		    List<string> validDamageTypes = new List<string>();
		    validDamageTypes.Add("Physical");
		    validDamageTypes.Add("Magical");
		    validDamageTypes.Add("True");
		    if (includeHeal)
		    {
                validDamageTypes.Add("Healing");
                validDamageTypes.Add("DelayedHealing");
            }

            // The index comes from the simulation's RNG, so each call also advances the same
            // sequence that ChanceTriggered draws from.
            int randomIndex = simManager.Rng.Next(0, validDamageTypes.Count);
		    return validDamageTypes[randomIndex];
		}
	}
}
