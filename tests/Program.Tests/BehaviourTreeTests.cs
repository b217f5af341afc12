using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using BTree;
using BTree.json;
using GARLETOR;
using JsonFx.Json;
using Lornetro;
using blackcomb.common.services.players;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class BehaviourTreeTests
	{
		// Sequence( lives == 3, Not(lives == 0), Count(3, set done) ) with lives = 3 on the blackboard.
		const string TreeXml =
			"<Graph>" +
			"<Parameters Key=\"lives\" TypeName=\"System.Int32\" Value=\"3\" />" +
			"<Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"SequenceNode\" />" +
			"<Node Id=\"1\" Type=\"WorldStateTestIntNode\"><Field Name=\"m_TestValue\" Value=\"lives\" /><Field Name=\"testAgainst\" Value=\"3\" /></Node>" +
			"<Node Id=\"2\" Type=\"NegationDecorator\" />" +
			"<Node Id=\"3\" Type=\"WorldStateTestIntNode\"><Field Name=\"m_TestValue\" Value=\"lives\" /><Field Name=\"testAgainst\" Value=\"0\" /></Node>" +
			"<Node Id=\"4\" Type=\"CountDecoratorNode\"><Field Name=\"m_Threshold\" Value=\"3\" /></Node>" +
			"<Node Id=\"5\" Type=\"SetWorldStateBoolNode\"><Field Name=\"m_EntryKey\" Value=\"done\" /><Field Name=\"m_IsTrue\" Value=\"true\" /></Node>" +
			"<Connection ParentId=\"0\" ChildId=\"1\" />" +
			"<Connection ParentId=\"0\" ChildId=\"2\" />" +
			"<Connection ParentId=\"2\" ChildId=\"3\" />" +
			"<Connection ParentId=\"0\" ChildId=\"4\" />" +
			"<Connection ParentId=\"4\" ChildId=\"5\" />" +
			"</Data>" +
			"</Graph>";

		static BehaviourTree Decode(string xml)
		{
			GraphEditor graphEditor = new GraphEditor();
			BehaviourTreeGraph graph = new BehaviourTreeGraph();
			graphEditor.Graph = graph;
			using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				new BehaviourTreeCodecXml().Decode(graphEditor, stream);
			}
			return graph.BehaviourTree;
		}

		[Fact]
		public void DecodedTreeTicksItsNodesInOrderOverTheBlackboard()
		{
			BehaviourTree tree = Decode(TreeXml);
			BlackboardKey lives = new BlackboardKey("lives");
			BlackboardKey done = new BlackboardKey("done");

			Assert.IsType<SequenceNode>(tree.Root);
			Assert.Equal(3, tree.GetBlackboardValue<int>(lives));

			// The count decorator runs until its child has completed three times.
			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
			Assert.True(tree.GetBlackboardValue<bool>(done));
			tree.SetBlackboardEntry(done, false);
			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
			Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, tree.Tick());
			Assert.True(tree.GetBlackboardValue<bool>(done));

			// A copy has its own blackboard.
			BehaviourTree copy = tree.Clone();
			copy.SetBlackboardEntryByType(lives, 0);
			Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, copy.Tick());
			Assert.Equal(3, tree.GetBlackboardValue<int>(lives));

			// lives == 3 fails the first child; the sequence stops there.
			tree.SetBlackboardEntryByType(lives, 2);
			tree.SetBlackboardEntry(done, false);
			Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, tree.Tick());
			Assert.False(tree.GetBlackboardValue<bool>(done));

			// Set back, the count decorator counts its child's three completions from the start again.
			tree.SetBlackboardEntryByType(lives, 3);
			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
		}

		// A node whose type the game does not know becomes a placeholder, which fails, in a tree made from JSON.
		[Fact]
		public void JsonTreeWithANodeOfAnUnknownTypeHasAPlaceholderInItsPlace()
		{
			GraphData resource = new JsonReader("{\"RootId\":0,\"Nodes\":[{\"Id\":0,\"TypeName\":\"NoSuchNode\"}]}").Deserialize<GraphData>();
			BehaviourTree tree = new BehaviourTreeCodecJson().CreateBehaviourTree(resource, false);

			Assert.IsType<PlaceholderNode>(tree.Root);
			Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, tree.Tick());
		}

		// A tag search whose source entry holds no object finds nothing: it waits, or fails where told to.
		[Fact]
		public void RagTagSearchWithoutASourceObjectReportsNotFound()
		{
			FindGenericRagTagInGameObjectNode find = new FindGenericRagTagInGameObjectNode { m_GameObjectTag = "Start_Btn" };
			BehaviourTree tree = new BehaviourTree { Root = find };

			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
			find.m_WaitUntilNotFound = false;
			find.m_FailOnNotFound = true;
			Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, tree.Tick());
		}

		static BehaviourTree.STATUS TickWithinASecond(BehaviourTree tree)
		{
			Task<BehaviourTree.STATUS> tick = Task.Run(() => tree.Tick());
			Assert.True(tick.Wait(1000), "the tick does not end");
			return tick.Result;
		}

		// A loop goes once through its children a tick at most; until a child succeeds, if told so.
		[Fact]
		public void LoopTicksEachChildOnceATickAtMost()
		{
			ReturnStateNode first = new ReturnStateNode();
			ReturnStateNode second = new ReturnStateNode();
			LoopNode loop = new LoopNode { m_UntilSuccess = true };
			loop.AddChild(first);
			loop.AddChild(second);
			BehaviourTree tree = new BehaviourTree { Root = loop };

			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, TickWithinASecond(tree));
			first.m_IsSuccess = true;
			Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, TickWithinASecond(tree));

			loop.m_UntilSuccess = false;
			second.m_IsSuccess = true;
			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, TickWithinASecond(tree));
		}

		static void AddSequence(GraphEditor editor, int id)
		{
			editor.AddNode(new BehaviourTreeGraphNode { GraphEditor = editor, Id = id, Node = new SequenceNode() });
		}

		// In the editor a node is inserted into the chosen connection, once: a node added after it is only added.
		[Fact]
		public void EditorInsertsANodeIntoAConnectionOnce()
		{
			GraphEditor editor = new GraphEditor { Graph = new BehaviourTreeGraph { BehaviourTree = new BehaviourTree() } };
			AddSequence(editor, 0);
			AddSequence(editor, 1);
			editor.SelectGraphNodeChildHandle(0, 0);
			editor.SelectGraphNode(1);

			editor.SelectGraphNodeChildHandle(0, 0);
			editor.InsertConnection();
			AddSequence(editor, 2);
			AddSequence(editor, 3);

			Assert.True(editor.HasConnection(0, 2) && editor.HasConnection(0, 1));
			Assert.False(editor.HasConnectionChild(3));
		}

		// Nodes of the battle AI, run for the characters of the first quest's battle: the hero (a fighter) and the
		// turtle (a tank) against the boar and the mushroom (a mage).
		[Fact]
		public void BattleNodesChooseAmongTheBattlesCharacters()
		{
			SimDataManager data = ServerData.Load();
			PlayerPartyRecord party = new PlayerPartyRecord
			{
				playerLevel = 1,
				assignedEddies = new[] { new EddieBattleCharacter { characterDefId = OneOnOne.HeroId, level = 1, timePeriod = SimTimePeriods.Present } },
				assignedAllies = new[] { new BattleCharacter { characterDefId = 30000004, level = 1 } },
			};
			BlackSimManager sim = new BlackSimManager(data, 1234, false, false, null) { SimSynchro = new SimSynchroBase() };
			sim.SetupScenario(new SimScenarioManager(data).GenerateScenarioData(party, 90000001, null));
			sim.Tick();
			SimPlayerAgent hero = sim.GetLivingCharactersOfFaction(FactionType.Team1)[0];
			SimPlayerAgent turtle = sim.GetLivingCharactersOfFaction(FactionType.Team1)[1];
			SimPlayerAgent mushroom = sim.GetLivingCharactersOfFaction(FactionType.Team2)[1];
			BlackboardKey agentId = new BlackboardKey(BlackSimManager.STRING_KEY__BEHAVIOUR_AGENT_ID);
			BlackBehaviourTree tree = new BlackBehaviourTree(sim);

			// The mushroom targets the hero, over the tank that it is weak against.
			tree.SetBlackboardEntryByType(agentId, mushroom.GetObjectId());
			tree.Root = new SelectAffinityEnemyTargetNode();
			Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, tree.Tick());
			Assert.Equal(hero.GetObjectId(), mushroom.targetManager.currentEnemyTargetId);

			// A copy of a check for an ally under 300 health that counts the character itself finds the turtle itself.
			tree.SetBlackboardEntryByType(agentId, turtle.GetObjectId());
			tree.Root = new CheckLowestAllyHealthNode { excludeSelf = false, threshold = 300 }.Clone();
			Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, tree.Tick());
		}

		// An outer tree (JSON) whose only node runs the tree "inner" (XML) of the collection on the outer blackboard.
		const string OuterJson =
			"{\"RootId\":0," +
			"\"Parameters\":{\"Keys\":[\"lives\"],\"TypeNames\":[\"System.Int32\"],\"Values\":[\"3\"]}," +
			"\"Nodes\":[{\"Id\":0,\"TypeName\":\"SubtreeNode\",\"FieldNames\":[\"subTreeName\",\"cascadeContext\",\"mergeBlackboards\"],\"FieldValues\":[\"inner\",\"true\",\"true\"]}]}";

		const string InnerXml =
			"<Graph><Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"SequenceNode\" />" +
			"<Node Id=\"1\" Type=\"WorldStateTestIntNode\"><Field Name=\"m_TestValue\" Value=\"lives\" /><Field Name=\"testAgainst\" Value=\"3\" /></Node>" +
			"<Node Id=\"2\" Type=\"SetWorldStateBoolNode\"><Field Name=\"m_EntryKey\" Value=\"done\" /><Field Name=\"m_IsTrue\" Value=\"true\" /></Node>" +
			"<Connection ParentId=\"0\" ChildId=\"1\" /><Connection ParentId=\"0\" ChildId=\"2\" />" +
			"</Data></Graph>";

		class TextLoader : BehaviourTreeLoader
		{
			public Dictionary<string, string> Files = new Dictionary<string, string>();

			public override void LoadTree(string path, Action<BehaviourTree> onLoaded)
			{
				string text;
				onLoaded(Files.TryGetValue(path, out text) ? Decode(text) : null);
			}
		}

		[Fact]
		public void SubtreeNodeRunsATreeOfTheCollection()
		{
			TextLoader loader = new TextLoader();
			loader.Files["Trees/outer.json"] = OuterJson;
			loader.Files["Trees/inner.xml"] = InnerXml;
			BehaviourTreeCollection collection = BehaviourTreeCollection.Instance;
			collection.SetTreeLoader(loader);

			bool? loaded = null;
			collection.LoadTrees(new[] { "Trees/outer.json", "Trees/inner.xml" }, true, success => loaded = success);
			Assert.True(loaded);

			try
			{
				BehaviourTree outer = collection.GetTree("outer", true);
				Assert.IsType<SubtreeNode>(outer.Root);
				Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, outer.Tick());
				Assert.True(outer.GetBlackboardValue<bool>(new BlackboardKey("done")));

				collection.UnloadTree("Trees/inner.xml");
				Assert.Null(collection.GetTree("inner", false));
			}
			finally
			{
				BehaviourTreeCollection.ResetStaticVariables();
			}
		}

		// A parallel node fails once every child has failed, also within its failure threshold; else it runs on, or
		// completes with a child that completed.
		[Fact]
		public void ParallelFailsOnceEveryChildHasFailed()
		{
			ParallelNode parallel = new ParallelNode();
			parallel.AddChild(new ReturnStateNode());
			BehaviourTree tree = new BehaviourTree { Root = parallel };

			Assert.Equal(BehaviourTree.STATUS.STATE_FAILED, tree.Tick());
			ReturnStateNode second = new ReturnStateNode { m_IsRunning = true };
			parallel.AddChild(second);
			Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
			second.m_IsSuccess = true;
			Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, tree.Tick());
		}

		// A copy of a wait node made while it waits ends once its wait is over.
		[Fact]
		public void WaitNodeCopiedWhileWaitingEndsAfterItsWait()
		{
			foreach (BehaviourTreeNode wait in new BehaviourTreeNode[] { new ResettableWaitNode { m_WaitMilliseconds = 20 }, new WaitNode { m_WaitMilliseconds = 20 } })
			{
				BehaviourTree tree = new BehaviourTree { Root = wait };
				Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());

				tree.Root = wait.Clone();
				Assert.Equal(BehaviourTree.STATUS.STATE_RUNNING, tree.Tick());
				System.Threading.Thread.Sleep(50);
				Assert.Equal(BehaviourTree.STATUS.STATE_COMPLETE, tree.Tick());
			}
		}
	}
}
