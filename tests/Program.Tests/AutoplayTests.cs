using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lornetro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class AutoplayTests
	{
		// The archetype's tree: pick a basic ability, then a target.
		const string AutoTreeXml =
			"<Graph><Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"SequenceNode\" />" +
			"<Node Id=\"1\" Type=\"Lornetro.SelectActionBasicNode\"><Field Name=\"eventAiType\" Value=\"Damage\" /><Field Name=\"excludeAiType\" Value=\"Heal\" /></Node>" +
			"<Node Id=\"2\" Type=\"Lornetro.SelectAutoplayManualEnemyTargetNode\" />" +
			"<Connection ParentId=\"0\" ChildId=\"1\" /><Connection ParentId=\"0\" ChildId=\"2\" />" +
			"</Data></Graph>";

		// The archetype's tree with energy: an energy attack when the team can pay for it, else a basic one.
		const string EnergyTreeXml =
			"<Graph><Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"SequenceNode\" />" +
			"<Node Id=\"1\" Type=\"SelectorNode\" />" +
			"<Node Id=\"2\" Type=\"SequenceNode\" />" +
			"<Node Id=\"3\" Type=\"Lornetro.CheckEnergyActionResourcesNode\"><Field Name=\"eventAiType\" Value=\"Damage\" /></Node>" +
			"<Node Id=\"4\" Type=\"Lornetro.SelectActionEnergyNode\"><Field Name=\"eventAiType\" Value=\"Damage\" /><Field Name=\"excludeAiType\" Value=\"Heal\" /></Node>" +
			"<Node Id=\"5\" Type=\"Lornetro.SelectActionBasicNode\"><Field Name=\"eventAiType\" Value=\"Damage\" /><Field Name=\"excludeAiType\" Value=\"Heal\" /></Node>" +
			"<Node Id=\"6\" Type=\"Lornetro.SelectAutoplayManualEnemyTargetNode\" />" +
			"<Connection ParentId=\"0\" ChildId=\"1\" /><Connection ParentId=\"0\" ChildId=\"6\" />" +
			"<Connection ParentId=\"1\" ChildId=\"2\" /><Connection ParentId=\"1\" ChildId=\"5\" />" +
			"<Connection ParentId=\"2\" ChildId=\"3\" /><Connection ParentId=\"2\" ChildId=\"4\" />" +
			"</Data></Graph>";

		static BehaviourTreeCollection Trees()
		{
			return Trees(AutoTreeXml);
		}

		static BehaviourTreeCollection Trees(string xml)
		{
			GraphEditor graphEditor = new GraphEditor();
			BehaviourTreeGraph graph = new BehaviourTreeGraph();
			graphEditor.Graph = graph;
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				new BehaviourTreeCodecXml().Decode(graphEditor, stream);
			}
			BehaviourTreeCollection trees = new BehaviourTreeCollection();
			trees.AddTree("auto", graph.BehaviourTree);
			return trees;
		}

		static SimAIArchitypeDefinition Archetype()
		{
			return new SimAIArchitypeDefinition { id = 1, name = "auto", behaviourTree = "auto",
				interactionChances = new[] { 0, 0, 0, 0, 1 }, energyInteractionChances = new[] { 0, 0, 0, 0, 1 } };
		}

		[Fact]
		public void AutoplayFightsTheBattleWithoutThePlayersCommands()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId, Archetype(), Trees());
			// The target picker selects the first enemy for the player, as at the battle's start.
			SimPlayerAgent grunt = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			battle.synchro.AddCommand(new SimCommandAutoplaySelectTarget(grunt.GetObjectId()));
			battle.synchro.AddCommand(new SimCommandAutoplay(true));

			// No action is chosen for either side; each interaction the screen plays back is answered
			// with a miss, which the sim replaces by the archetype's roll (always perfect here).
			for (int tick = 0; tick < 200 && !battle.Referee.IsGameOver; tick++)
			{
				Assert.False(battle.Referee.IsWaitingForActions);
				battle.synchro.AddCommand(new SimCommandResultInteraction((int)InteractionResultType.MISS));
				battle.sim.Tick();
			}

			Assert.True(battle.sim.ActiveState.IsAutoplay);
			Assert.True(battle.Referee.IsGameOver);
			Assert.True(battle.sim.IsLocalPlayerWin());
			BlackSimEvent result = battle.events.Find(e => e.type == (int)BlackSimEvent.Type.InteractionResulted);
			Assert.Equal((int)InteractionResultType.PERFECT, result.iData[0]);
		}
	
		[Fact]
		public void TurningAutoplayOffHandsTheNextTurnBackToThePlayer()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.BossId, Archetype(), Trees());
			SimPlayerAgent grunt = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			battle.synchro.AddCommand(new SimCommandAutoplaySelectTarget(grunt.GetObjectId()));
			battle.synchro.AddCommand(new SimCommandAutoplay(true));
			battle.sim.Tick();
			battle.synchro.AddCommand(new SimCommandAutoplay(false));

			for (int tick = 0; tick < 200 && !battle.Referee.IsWaitingForActions; tick++)
			{
				battle.synchro.AddCommand(new SimCommandResultInteraction((int)InteractionResultType.GOOD));
				battle.sim.Tick();
			}

			Assert.False(battle.sim.ActiveState.IsAutoplay);
			Assert.True(battle.Referee.IsWaitingForActions);
			Assert.Same(battle.sim.GetLocalPlayerChallenger(), battle.sim.GetCurrentTurnChallenger());
			BlackSimEvent off = battle.events.FindLast(e => e.type == (int)BlackSimEvent.Type.AutoplayStateChanged);
			Assert.Equal(0, off.iData[0]);
		}
	
		// In a real-time match the switch reaches the other device as the room carries it (the command's bytes, read back as
		// the room's synchro reads them): turned off, autoplay is off there too.
		[Fact]
		public void AutoplayTurnedOffIsOffOnTheOtherDeviceOfARealTimeMatch()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.BossId, Archetype(), Trees());
			battle.synchro.AddCommand(new SimCommandAutoplay(true));
			battle.sim.Tick();
			BlackSimCommandLogEntry received = new BlackSimCommandLogEntry();
			Assert.True(received.Load(new BinaryReader(new MemoryStream(new SimCommandAutoplay(false).ToBytes())), false));
			battle.synchro.AddCommand(received.command);
			battle.sim.Tick();

			Assert.False(battle.sim.ActiveState.IsAutoplay);
		}
	
		// The HUD's switch goes through the game's command preprocessor: turned off while autoplay plays, the command goes
		// to the sim at once, and the player's next action, which ticks the sim, goes alone: the switch is not sent (to the
		// match's command log, to a real-time room) a second time.
		[Fact]
		public void AutoplayTurnedOffFromTheHudIsSentOnce()
		{
			FrameLoop.Reset();
			OneOnOne battle = new OneOnOne(OneOnOne.BossId, Archetype(), Trees());
			SimPlayerAgent boss = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			battle.synchro.AddCommand(new SimCommandAutoplaySelectTarget(boss.GetObjectId()));
			battle.synchro.AddCommand(new SimCommandAutoplay(true));
			battle.sim.Tick();
			BlackUnitySim unitySim = new GameObject("BlackUnitySim").AddComponent<BlackUnitySim>();
			typeof(BlackUnitySim).GetProperty("SimManager").SetValue(unitySim, battle.sim);
			CommandPreprocessor commands = unitySim.gameObject.AddComponent<CommandPreprocessor>();
			commands.Initialize(unitySim, battle.synchro);

			commands.InsertCommand(new SimCommandAutoplay(false));
			Run(battle, () => battle.Referee.IsWaitingForActions);
			SimPlayerAgent hero = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			commands.InsertCommand(new SimCommandChooseAction(hero.GetObjectId(), boss.GetObjectId(), OneOnOne.AttackId));
			FrameLoop.RunFrames(2);

			Assert.IsType<SimCommandChooseAction>(Assert.Single(battle.synchro.FetchCommands()));
			Assert.Empty(FrameLoop.Exceptions);
		}

		[Fact]
		public void AutoplaySpendsTheTeamsEnergyOnTheEnergyAttackOnceItCanPay()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.BossId, Archetype(), Trees(EnergyTreeXml));
			SimPlayerChallenger team = battle.sim.GetLocalPlayerChallenger();
			SimPlayerAgent hero = team.playerAgents[0];
			SimPlayerAgent grunt = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			battle.synchro.AddCommand(new SimCommandAutoplaySelectTarget(grunt.GetObjectId()));
			battle.synchro.AddCommand(new SimCommandAutoplay(true));
			Func<List<int>> heroActions = () => battle.events
				.FindAll(e => e.type == (int)BlackSimEvent.Type.InteractionResulted && e.source == hero)
				.ConvertAll(e => e.payload.id);

			// With no energy the hero strikes; then the team is given energy for one blast.
			Run(battle, () => heroActions().Count == 1);
			Assert.Equal(new[] { OneOnOne.AttackId }, heroActions());
			team.SetEnergy(3);
			Run(battle, () => heroActions().Count == 2);
			Assert.Equal(OneOnOne.BlastId, heroActions()[1]);
			Run(battle, () => heroActions().Count == 3);
			Assert.Equal(OneOnOne.AttackId, heroActions()[2]);
		}

		static void Run(OneOnOne battle, Func<bool> until)
		{
			for (int tick = 0; tick < 200 && !until(); tick++)
			{
				battle.synchro.AddCommand(new SimCommandResultInteraction((int)InteractionResultType.GOOD));
				battle.sim.Tick();
			}
		}
	}
}
