using System.IO;
using System.Text;
using BTree;
using Lornetro;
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

		static BehaviourTreeCollection Trees()
		{
			GraphEditor graphEditor = new GraphEditor();
			BehaviourTreeGraph graph = new BehaviourTreeGraph();
			graphEditor.Graph = graph;
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(AutoTreeXml)))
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
			OneOnOne battle = new OneOnOne(300, 60, 80, 20, Archetype(), Trees());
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
	}
}
