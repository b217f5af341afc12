using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GARLETOR;
using Lornetro;
using blackcomb.common.services.players;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class BattleSimTests
	{
		// The first quest's battle as the game sets it up from the shipped data and starts it: the new player's team (hero,
		// rabbit and fox) against the quest's battle lines.
		static BlackSimManager FirstQuestsBattle(SimDataManager data, SimSynchroBase synchro)
		{
			PlayerPartyRecord party = new PlayerPartyRecord
			{
				playerLevel = 1,
				assignedEddies = new[] { new EddieBattleCharacter { characterDefId = OneOnOne.HeroId, level = 1, timePeriod = SimTimePeriods.Present } },
				assignedAllies = new[] { new BattleCharacter { characterDefId = 30000002, level = 1 }, new BattleCharacter { characterDefId = 30000003, level = 1 } },
			};
			SimScenarioData scenario = new SimScenarioManager(data).GenerateScenarioData(party, 90000001, null);
			SimBehaviourTreeData trees = new SimBehaviourTreeData(null, "");
			trees.LoadAll(data);
			BlackSimManager sim = new BlackSimManager(data, 1234, false, false, null) { BTreeCollection = trees.BtreeCollection };
			sim.SimSynchro = synchro;
			sim.SetupScenario(scenario);
			sim.Tick();
			// The present is open to the Eddies, as BlackUnitySim opens it at the game's start.
			sim.ActiveState.SetAvailablePeriods(new List<SimTimePeriods> { SimTimePeriods.Present });
			sim.StartGame();
			return sim;
		}

		// Both sides played by their archetypes' trees, the player on autoplay.
		[Fact]
		public void TheNewPlayersTeamWinsTheFirstQuestsBattleOnAutoplay()
		{
			SimSynchroBase synchro = new SimSynchroBase();
			BlackSimManager sim = FirstQuestsBattle(ServerData.Load(), synchro);
			Assert.Equal(new[] { 30000006, 30000007 }, sim.GetLivingCharactersOfFaction(FactionType.Team2).ConvertAll(a => a.primaryCharacterDefinition.id));

			synchro.AddCommand(new SimCommandAutoplaySelectTarget(sim.GetLivingCharactersOfFaction(FactionType.Team2)[0].GetObjectId()));
			synchro.AddCommand(new SimCommandAutoplay(true));
			SimMatchReferee referee = sim.ActiveState.matchReferee;
			for (int tick = 0; tick < 500 && !referee.IsGameOver; tick++)
			{
				synchro.AddCommand(new SimCommandResultInteraction((int)InteractionResultType.GOOD));
				sim.Tick();
			}

			Assert.True(referee.IsGameOver);
			Assert.True(sim.IsLocalPlayerWin());
			// Each enemy killed is reported with the loot table the server rolls for it.
			Assert.Equal(new[] { 3, 3 }, sim.battleReport.killedEnemyIdToReportMap.Values.Select(r => r.killLootTable).ToArray());
		}

		// A character that counter-attacks hits back at a blow but not at a damage-over-time tick: with the guard effect made
		// a DOT, damage it spawns leaves the hero be; the strike's damage (its physical affinity) makes him strike back.
		[Fact]
		public void ACounterAttackAnswersABlowButNotADamageOverTimeTick()
		{
			SimDataManager data = ServerData.Load();
			((SimEffectBehaviour)data.GetTunableObjectOfType(SimDataTypes.Effects, 20000002)).isDOT = true;
			((EffectBundleSummaryIndex)typeof(SimDataManager).GetField("EffectBundleSummaryIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(data)).Load(data);
			BlackSimManager sim = FirstQuestsBattle(data, new SimSynchroBase());
			SimPlayerAgent hero = sim.GetLivingCharactersOfFaction(FactionType.Team1)[0];
			SimPlayerAgent enemy = sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			hero.RemoveActiveAction(sim);
			SimCaseCounterAttackBehaviour counter = new SimCaseCounterAttackBehaviour { parameters = new SimEffectVariables() };
			counter.Initialize(sim, hero.GetObjectId(), hero.GetObjectId());
			fpInt32 amount = -10;
			string magnitude = "";

			counter.OnEventTrigger(sim, "attacked", enemy, hero, new SimEffectVariables { parentBehaviourId = 20000002, damageAffinityType = "#6642" }, amount, ref amount, ref magnitude);
			Assert.Null(hero.currentAction);
			counter.OnEventTrigger(sim, "attacked", enemy, hero, new SimEffectVariables { parentBehaviourId = 10000001, damageAffinityType = "#6642" }, amount, ref amount, ref magnitude);
			Assert.NotNull(hero.currentAction);
		}

		// A trigger on the hero's positive effects that consumes those it finds leaves his one guard be while it needs two and
		// holds back; needing one, it fires and consumes the guard.
		[Fact]
		public void AnEffectTriggerConsumesTheEffectsItFindsOnlyWhenItFires()
		{
			SimDataManager data = ServerData.Load();
			((SimEffectBehaviour)data.GetTunableObjectOfType(SimDataTypes.Effects, 20000002)).effectCategory = "Positive";
			BlackSimManager sim = FirstQuestsBattle(data, new SimSynchroBase());
			SimPlayerAgent hero = sim.GetLivingCharactersOfFaction(FactionType.Team1)[0];
			hero.AddEffect(sim, 20000002, hero.GetObjectId(), hero.GetObjectId(), new SimEffectVariables { effectDuration = 2 }, hero.GetObjectId());
			hero.ProcessPendingEffects(sim, sim.GetLivingCharactersOfFaction(FactionType.Team2)[0]);
			SimEffectBehaviour guard = hero.GetActiveEffects().Single(e => e.id == 20000002);
			SimHasEffectTriggerModifier trigger = new SimHasEffectTriggerModifier { parameters = new SimEffectVariables(), requiredCount = 2, removeTriggerEffect = true };
			trigger.Initialize(sim, hero.GetObjectId(), hero.GetObjectId());

			Assert.False(trigger.TriggerLogic(sim));
			Assert.False(guard.isConsumed);
			trigger.requiredCount = 1;
			Assert.True(trigger.TriggerLogic(sim));
			Assert.True(guard.isConsumed);
		}

		// An if-no-effects trigger on the hero, looking at his turn's end for a guard he doesn't hold, gives him its result: one.
		[Fact]
		public void AnIfNoEffectsTriggerGivesItsResultWhenTheEffectIsMissing()
		{
			BlackSimManager sim = FirstQuestsBattle(ServerData.Load(), new SimSynchroBase());
			SimPlayerAgent hero = sim.GetLivingCharactersOfFaction(FactionType.Team1)[0];
			SimEffectBundle guard = new SimEffectBundle { statusEffectId = 20000002, statusDuration = 2, statusTarget = SimSystemAgentTargeting.EffectTargetingMethods.TargetAffected };
			SimTriggerIfNoEffects trigger = new SimTriggerIfNoEffects { effectsToFind = { guard }, requiredCount = 1, resultEffects = new List<SimEffectBundle> { guard } };
			hero.behaviourComponent.AddEffect(sim, trigger, hero.GetObjectId(), hero.GetObjectId(), new SimEffectVariables { effectDuration = 2, TriggerTimeOverride = EffectTriggerTime.TurnEnd });
			hero.ProcessPendingEffects(sim, sim.GetLivingCharactersOfFaction(FactionType.Team2)[0]);

			trigger.OnUpdate(sim);
			Assert.True(hero.HasEffect(20000002, true));
		}

		// A health trigger that asks all its targets to be low counts each low target once: with one of the quest's two enemies
		// below half health, a trigger on both holds back; with both, it fires.
		[Fact]
		public void AHealthTriggerOnAllEnemiesFiresOnceEachIsLow()
		{
			BlackSimManager sim = FirstQuestsBattle(ServerData.Load(), new SimSynchroBase());
			SimPlayerAgent hero = sim.GetLivingCharactersOfFaction(FactionType.Team1)[0];
			List<SimPlayerAgent> enemies = sim.GetLivingCharactersOfFaction(FactionType.Team2);
			SimTargetHealthTriggerModifier trigger = new SimTargetHealthTriggerModifier { parameters = new SimEffectVariables(), targetingMethod = SimSystemAgentTargeting.EffectTargetingMethods.TargetAllEnemies,
				requirementOperator = SimRuleFunction.LessThan, triggerHealthPercent = 50, requireAllToTrigger = true, targetRequirementCount = 2 };
			trigger.Initialize(sim, hero.GetObjectId(), hero.GetObjectId());
			fpInt32 damage = 0;

			enemies[0].AdjustRawHealthPoint(enemies[0].maxHP / 4);
			Assert.False(trigger.TriggerLogic(sim, "CmdOnPreTakeDamage", ref damage));
			enemies[1].AdjustRawHealthPoint(enemies[1].maxHP / 4);
			Assert.True(trigger.TriggerLogic(sim, "CmdOnPreTakeDamage", ref damage));
		}

		// A character put in a formation without a battle line (the constructor's line is optional) stands with the line's
		// defaults, and the scenario carries it through its save and load, as the battle's command log does.
		[Fact]
		public void ACharacterWithoutABattleLineGoesThroughTheScenariosSaveAndLoad()
		{
			SimDataManager data = ServerData.Load();
			SimScenarioData.BattleFormationDef formation = new SimScenarioData.BattleFormationDef();
			formation.characterDefList.Add(new SimScenarioData.BattleCharacterDef((SimCharacterDefinition)data.GetTunableObjectOfType(SimDataTypes.Characters, 30000003), null));
			SimScenarioData scenario = new SimScenarioData();
			scenario.challengerList.Add(new SimScenarioData.PlayerChallengerDef { battleFormationList = { formation } });
			MemoryStream stream = new MemoryStream();
			scenario.Save(new BinaryWriter(stream));
			stream.Position = 0;

			SimScenarioData.BattleCharacterDef fox = new SimScenarioData(new BinaryReader(stream), data).challengerList[0].battleFormationList[0].characterDefList[0];
			Assert.Equal(30000003, fox.characterDefinition.id);
			Assert.False(fox.isBoss);
		}
	}
}
