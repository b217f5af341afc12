using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Text;
using blackcomb.common.services.players;
using BTree;
using Lornetro;
using online.client.bootstrap;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	[Collection("FrameLoop")]
	public class TutorialTests
	{
		// A tutorial's tree: wait until the player has the given screen on top.
		const string WaitForScreenXml =
			"<Graph><Data RootId=\"0\">" +
			"<Node Id=\"0\" Type=\"SequenceNode\" />" +
			"<Node Id=\"1\" Type=\"TutorialWaitForScreenNode\"><Field Name=\"screenName\" Value=\"{0}\" /></Node>" +
			"<Connection ParentId=\"0\" ChildId=\"1\" />" +
			"</Data></Graph>";

		// The tree files as the asset bundles would hand them over.
		class TextLoader : BehaviourTreeLoader
		{
			public override void LoadTree(string path, Action<BehaviourTree> onLoaded)
			{
				string screen = path.EndsWith("tut_trooper") ? "EmptyTrooperViewPopup" : "InventoryScreen";
				GraphEditor graphEditor = new GraphEditor();
				BehaviourTreeGraph graph = new BehaviourTreeGraph();
				graphEditor.Graph = graph;
				using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(string.Format(WaitForScreenXml, screen))))
				{
					new BehaviourTreeCodecXml().Decode(graphEditor, stream);
				}
				onLoaded(graph.BehaviourTree);
			}
		}

		// The tutorials' rows, placed as the data files' loader places them (tutorial ids have no id range that
		// UpdateData would accept).
		static SimDataManager TutorialData()
		{
			SimDataManager data = new SimDataManager();
			const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;
			IDictionary wrappers = (IDictionary)typeof(SimDataManager).GetProperty("simTunableObjectDictionaryBySDTByVersion", Fields).GetValue(data);
			object wrapper = wrappers[SimDataTypes.Tutorial];
			IDictionary versions = (IDictionary)wrapper.GetType().GetField("SimData", Fields).GetValue(wrapper);
			Dictionary<int, SimTunableObject> tutorials = (Dictionary<int, SimTunableObject>)versions[1];
			tutorials[4] = new SimTutorialDefinition { id = 4, name = "trooper", behaviourName = "tut_trooper", appState = "HOME", triggerName = "HOME", isEnabled = true, nextId = 5, DataManager = data };
			tutorials[5] = new SimTutorialDefinition { id = 5, name = "after", behaviourName = "tut_after", appState = "HOME", triggerName = "HOME", isEnabled = true, requireCompletionId = 4, DataManager = data };
			return data;
		}

		// The player's session and the tutorial manager, set up as GameLoader does it.
		static BlackcombTutorialManager Launch(string savedProgress)
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			ServiceLocator.Clear();
			BlackcombTutorialManager.ResetStaticVariables();
			BehaviourTreeCollection.ResetStaticVariables();
			BlackcombOnlineManager.ResetStaticVariables();
			BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>()).Initialize();
			BlackcombOnlineManager.Instance.Client.PlayerClient.Update(new BlackcombPlayerDTO { progress = savedProgress, canCollectDailyRewards = true });
			ServiceLocator.Register<BlackcombInputManager>(new BlackcombInputManager());

			BlackcombTutorialManager tutorials = new GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>();
			ServiceLocator.Register<BlackcombTutorialManager>(tutorials);
			tutorials.DailyRewardsManager = new BlackcombDailyRewardsManager();
			tutorials.Initialize(TutorialData());
			BehaviourTreeCollection.Instance.SetTreeLoader(new TextLoader());
			return tutorials;
		}

		static void MakeTrooperPopup()
		{
			GameObject screen = new GameObject("EmptyTrooperViewPopup");
			screen.transform.SetParent(ScreenManager.Instance.transform, false);
			GameObject header = new GameObject("Header");
			header.transform.SetParent(screen.transform, false);
			header.AddComponent<UILabel>();
			RagTag.Add(header, "Header_Label");
			screen.AddComponent<EmptyTrooperViewPopup>();
		}

		[Fact]
		public void TutorialOfTheAppStateRunsItsTreeUntilDoneAndIsRecordedAsCompleted()
		{
			PlayerPrefs.DeleteAll();
			BlackcombTutorialManager tutorials = Launch("");
			MakeTrooperPopup();
			ScreenManager.Instance.PushScreen<BlockingScreen>();

			tutorials.OnAppStateChange("HOME");
			FrameLoop.RunFrames(5);
			Assert.True(tutorials.IsTutorialActive);
			Assert.Equal(4, tutorials.ActiveTutorial.Data.Id);

			ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>();
			FrameLoop.RunUntil(() => tutorials.IsTutorialCompleted(4), 10);
			Assert.Empty(FrameLoop.Exceptions);
			Assert.True(tutorials.IsTutorialCompleted(4));
			// The tutorial that needed it done starts in its place.
			Assert.Equal(5, tutorials.ActiveTutorial.Data.Id);
			Assert.Equal("4", BlackcombOnlineManager.Instance.Client.PlayerClient.Player.progress);
			Assert.Equal(new[] { 4 }, tutorials.GetUnsentCompletedTutorials(false));

			// Next launch: the server has not heard of it yet; the unsent id still counts, and the next tutorial is due.
			tutorials = Launch("");
			Assert.True(tutorials.IsTutorialCompleted(4));
			Assert.Equal(5, tutorials.Progress.uncompletedTutorialId);
		}
	}
}
