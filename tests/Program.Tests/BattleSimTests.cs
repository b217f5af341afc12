using System.Collections.Generic;
using GARLETOR;
using Lornetro;
using Xunit;

namespace Program.Tests
{
	public class BattleSimTests
	{
		const int AttackId = SimDataDefinition.actionBaseValue + 1;
		const int DamageId = SimDataDefinition.effectBaseValue + 1;
		const int HeroId = SimDataDefinition.characterBaseValue + 1;
		const int GruntId = SimDataDefinition.characterBaseValue + 2;

		class Recorder : SimEventListener
		{
			public readonly List<BlackSimEvent> ended = new List<BlackSimEvent>();
			public readonly List<BlackSimEvent> turnsComplete = new List<BlackSimEvent>();

			public override void OnGameEnded(BlackSimEvent simEvent) { ended.Add(simEvent); }
			public override void OnAgentTurnComplete(BlackSimEvent simEvent) { turnsComplete.Add(simEvent); }
		}

		static SimDataManager BuildData()
		{
			SimDataManager data = new SimDataManager();

			SimDamageEffectModifier damage = new SimDamageEffectModifier { id = DamageId, name = "hit", DataManager = data };
			data.UpdateData(damage);

			SimAttackEffectBehaviour attack = new SimAttackEffectBehaviour { id = AttackId, name = "strike", DataManager = data };
			attack.effectBundles.Add(new SimEffectBundle
			{
				statusEffectId = DamageId,
				statusTarget = SimSystemAgentTargeting.EffectTargetingMethods.TargetEnemy,
				// The physical damage type, named as SimBaseStatUtils.CalculateAbilityAmount names it.
				effectAffinity = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 6642),
				effectAmount = 100,
				amountType = SimEffectValueType.Percent,
				secondaryModifiers = new SimStatModifier[0],
			});
			data.UpdateData(attack);

			OneOnOne.Energy(data);
			data.UpdateData(Character(data, HeroId, "hero", 300, 60));
			data.UpdateData(Character(data, GruntId, "grunt", 80, 20));
			return data;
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

		static SimScenarioData Scenario(SimDataManager data)
		{
			SimScenarioData scenario = new SimScenarioData(FactionType.Team1, FactionType.Team2);
			scenario.challengerList.Add(Side(data, FactionType.Team1, HeroId));
			scenario.challengerList.Add(Side(data, FactionType.Team2, GruntId));
			return scenario;
		}

		static SimScenarioData.PlayerChallengerDef Side(SimDataManager data, FactionType faction, int characterId)
		{
			SimScenarioData.PlayerChallengerDef side = new SimScenarioData.PlayerChallengerDef { faction = faction, controlType = ControlType.Player };
			SimScenarioData.BattleFormationDef formation = new SimScenarioData.BattleFormationDef();
			SimCharacterDefinition character = new SimCharacterDefinition(data.GetTunableObjectOfType(SimDataTypes.Characters, characterId) as SimCharacterDefinition);
			formation.characterDefList.Add(new SimScenarioData.BattleCharacterDef { characterDefinition = character, talismanDefinitionList = new List<SimTalismanDefinition>() });
			side.battleFormationList.Add(formation);
			return side;
		}

		[Fact]
		public void StrongerTeamWinsAndTheEndIsPlayedBack()
		{
			BlackSimManager sim = new BlackSimManager(BuildData(), 1234, false, false, null);
			SimSynchroBase synchro = new SimSynchroBase();
			sim.SimSynchro = synchro;
			Recorder recorder = new Recorder();
			sim.OnSimEvents += new SimEventHandler(recorder).OnSimEvents;

			sim.SetupScenario(Scenario(sim.dataManager));
			sim.Tick();
			sim.StartGame();

			SimMatchReferee referee = sim.ActiveState.matchReferee;
			for (int tick = 0; tick < 200 && !referee.IsGameOver; tick++)
			{
				if (referee.IsWaitingForActions)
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

			Assert.True(referee.IsGameOver);
			Assert.True(sim.IsLocalPlayerWin());
			Assert.NotEmpty(recorder.turnsComplete);
			BlackSimEvent end = Assert.Single(recorder.ended);
			Assert.Equal(sim.GetLocalPlayerChallenger().id, end.iData[0]);
			Assert.NotEqual(0UL, sim.ActiveState.Hash);
		}
	}
}
