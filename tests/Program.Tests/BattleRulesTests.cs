using System.Collections.Generic;
using GARLETOR;
using Lornetro;
using Xunit;

namespace Program.Tests
{
	// A one-on-one battle made of the sim's own definitions: each side's character strikes with one basic attack.
	internal sealed class OneOnOne
	{
		public const int AttackId = SimDataDefinition.actionBaseValue + 1;
		public const int DamageId = SimDataDefinition.effectBaseValue + 1;
		public const int HeroId = SimDataDefinition.characterBaseValue + 1;
		public const int GruntId = SimDataDefinition.characterBaseValue + 2;

		public readonly BlackSimManager sim;
		public readonly SimSynchroBase synchro = new SimSynchroBase();
		public readonly List<BlackSimEvent> events = new List<BlackSimEvent>();

		class Recorder : SimEventListener
		{
			public List<BlackSimEvent> events;
			public override void OnGameEnded(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnAgentTurnComplete(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnAutoplayStateChanged(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnHealthChangedActions(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnInteractionResulted(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnActionInvoke(BlackSimEvent simEvent) { events.Add(simEvent); }
		}

		public OneOnOne(int heroHp, int heroAtk, int gruntHp, int gruntAtk, SimAIArchitypeDefinition archetype = null, BehaviourTreeCollection trees = null)
		{
			SimDataManager data = new SimDataManager();
			data.UpdateData(new SimDamageEffectModifier { id = DamageId, name = "hit", DataManager = data });
			SimAttackEffectBehaviour attack = new SimAttackEffectBehaviour { id = AttackId, name = "strike", aiType = SimEventAIType.Damage_Physical, DataManager = data };
			attack.effectBundles.Add(new SimEffectBundle
			{
				statusEffectId = DamageId,
				statusTarget = SimSystemAgentTargeting.EffectTargetingMethods.TargetEnemy,
				effectAffinity = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6642),
				effectAmount = 100,
				amountType = SimEffectValueType.Percent,
				secondaryModifiers = new SimStatModifier[0],
			});
			data.UpdateData(attack);
			// Ability levels are keyed by the action's id, as the data files hold them.
			data.GetAllTunableObjectsOfType(SimDataTypes.CharacterAbilityLevels)[AttackId] =
				new SimAbilityLevelDefinition { id = AttackId, abilityId = AttackId, maxLevel = 1, DataManager = data };
			data.UpdateData(Character(data, HeroId, "hero", heroHp, heroAtk));
			data.UpdateData(Character(data, GruntId, "grunt", gruntHp, gruntAtk));

			sim = new BlackSimManager(data, 1234, false, false, null);
			sim.BTreeCollection = trees;
			sim.SimSynchro = synchro;
			sim.OnSimEvents += new SimEventHandler(new Recorder { events = events }).OnSimEvents;

			SimScenarioData scenario = new SimScenarioData(FactionType.Team1, FactionType.Team2);
			scenario.challengerList.Add(Side(data, FactionType.Team1, HeroId, archetype));
			scenario.challengerList.Add(Side(data, FactionType.Team2, GruntId, archetype));
			sim.SetupScenario(scenario);
			sim.Tick();
			sim.StartGame();
		}

		static SimCharacterDefinition Character(SimDataManager data, int id, string name, int hp, int atk)
		{
			return new SimCharacterDefinition
			{
				id = id, name = name, DataManager = data, agentType = SimAgentTypes.Regular,
				hp = hp, atk = atk, def = 10, ap = 10, mr = 10, sp = 10,
				basicAbilityPresent = AttackId,
			};
		}

		static SimScenarioData.PlayerChallengerDef Side(SimDataManager data, FactionType faction, int characterId, SimAIArchitypeDefinition archetype)
		{
			SimScenarioData.PlayerChallengerDef side = new SimScenarioData.PlayerChallengerDef { faction = faction, controlType = ControlType.Player };
			SimScenarioData.BattleFormationDef formation = new SimScenarioData.BattleFormationDef();
			SimCharacterDefinition character = new SimCharacterDefinition(data.GetTunableObjectOfType(SimDataTypes.Characters, characterId) as SimCharacterDefinition);
			formation.characterDefList.Add(new SimScenarioData.BattleCharacterDef { characterDefinition = character, talismanDefinitionList = new List<SimTalismanDefinition>(), aiArchetype = archetype });
			side.battleFormationList.Add(formation);
			return side;
		}

		public SimMatchReferee Referee { get { return sim.ActiveState.matchReferee; } }

		// Plays like a player: the acting character strikes the first living enemy, every interaction perfect.
		public void PlayOut(int maxTicks = 200)
		{
			for (int tick = 0; tick < maxTicks && !Referee.IsGameOver; tick++)
			{
				if (Referee.IsWaitingForActions)
				{
					SimPlayerChallenger side = sim.GetCurrentTurnChallenger();
					SimPlayerAgent actor = side.playerAgents.Find(a => a.isAlive && a.HasTurn());
					SimPlayerAgent target = sim.GetLivingCharactersOfOtherFaction(side.faction)[0];
					synchro.AddCommand(new SimCommandChooseAction(actor.GetObjectId(), target.GetObjectId(), AttackId));
				}
				else
				{
					synchro.AddCommand(new SimCommandResultInteraction((int)InteractionResultType.PERFECT));
				}
				sim.Tick();
			}
		}
	}

	public class BattleRulesTests
	{
	}
}
