using System.Collections.Generic;
using System.Linq;
using GARLETOR;
using Lornetro;
using blackcomb.common.services.players;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class BattleSimTests
	{
		// The first quest's battle as the game sets it up from the shipped data: the new player's team (hero, rabbit and
		// fox) against the quest's battle lines, both sides played by their archetypes' trees with the player on autoplay.
		[Fact]
		public void TheNewPlayersTeamWinsTheFirstQuestsBattleOnAutoplay()
		{
			SimDataManager data = ServerData.Load();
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
			SimSynchroBase synchro = new SimSynchroBase();
			sim.SimSynchro = synchro;
			sim.SetupScenario(scenario);
			sim.Tick();
			// The present is open to the Eddies, as BlackUnitySim opens it at the game's start.
			sim.ActiveState.SetAvailablePeriods(new List<SimTimePeriods> { SimTimePeriods.Present });
			sim.StartGame();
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
	}
}
