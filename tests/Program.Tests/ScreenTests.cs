using System.Collections.Generic;
using System.Reflection;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	[Collection("FrameLoop")]
	public class ScreenTests
	{
		// The EmptyTrooperViewPopup as its prefab would be: a header label and a close
		// button, tagged, under the screen object.
		static GameObject MakeEmptyTrooperViewPopup(out UILabel header, out GameObject closeButton)
		{
			GameObject screen = new GameObject("EmptyTrooperViewPopup");
			screen.transform.SetParent(ScreenManager.Instance.transform, false);

			GameObject headerGo = new GameObject("Header");
			headerGo.transform.SetParent(screen.transform, false);
			header = headerGo.AddComponent<UILabel>();
			RagTag.Add(headerGo, "Header_Label");

			closeButton = new GameObject("Close");
			closeButton.transform.SetParent(screen.transform, false);
			closeButton.AddComponent<UIButton>();
			RagTag.Add(closeButton, "Close_Btn");

			screen.AddComponent<EmptyTrooperViewPopup>();
			return screen;
		}

		static void Reset()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
		}

		static void Set<T>(T target, string field, object value)
		{
			typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		// A dialog box as its prefab would be: its text and name labels, and the speaker's view that it copies.
		static BattleDialogBox MakeDialogBox(GameObject parent, out UILabel text)
		{
			GameObject go = new GameObject("DialogBox");
			go.transform.SetParent(parent.transform, false);
			BattleDialogBox box = go.AddComponent<BattleDialogBox>();
			text = new GameObject("DialogLabel").AddComponent<UILabel>();
			Set(box, "dialogLabel", text);
			Set(box, "characterName", new GameObject("CharacterNameLabel").AddComponent<UILabel>());
			Set(box, "characterViewPrefab", new GameObject("CharacterView").AddComponent<CharacterView>().gameObject);
			Set(box, "characterViewContainer", go);
			return box;
		}

		[Fact]
		public void PushedScreenHasItsTaggedFieldsBound()
		{
			Reset();
			UILabel header;
			GameObject closeButton;
			MakeEmptyTrooperViewPopup(out header, out closeButton);

			EmptyTrooperViewPopup popup = ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>();
			popup.SetUp("sarah");

			Assert.Same(popup, ScreenManager.Instance.GetTopScreen());
			Assert.True(popup.IsPushed);
			Assert.Equal("SARAH", header.text);
		}

		[Fact]
		public void TaggedCloseButtonPopsTheScreenBackToTheOneBelow()
		{
			Reset();
			UILabel header;
			GameObject closeButton;
			MakeEmptyTrooperViewPopup(out header, out closeButton);

			BlockingScreen below = ScreenManager.Instance.PushScreen<BlockingScreen>();
			EmptyTrooperViewPopup popup = ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>();
			Assert.Same(popup, ScreenManager.Instance.GetTopScreen());

			closeButton.SendMessage("OnClick");

			Assert.False(popup.IsPushed);
			Assert.False(popup.gameObject.activeSelf);
			Assert.Same(below, ScreenManager.Instance.GetTopScreen());
			Assert.Single(ScreenManager.Instance.GetScreenStack());
		}

		// A dialog that plays on by itself (a battle on autoplay): each line shows for its time, then the next; a line
		// with a speaker after one without shows the speaker's view again.
		[Fact]
		public void AutoplayDialogGoesOnToItsNextLineAndShowsItsSpeaker()
		{
			Reset();
			GameLoader.DataManager = StandInServer.ServerData.Load();
			GameObject scene = new GameObject("DialogCutScene");
			scene.SetActive(false);
			UILabel text;
			BattleDialogBox left = MakeDialogBox(scene, out text);
			BaseDialogCutScene cutScene = scene.AddComponent<BaseDialogCutScene>();
			Set(cutScene, "leftDialogBox", left);
			Set(cutScene, "rightDialogBox", MakeDialogBox(scene, out _));
			scene.SetActive(true);
			var lines = new List<Dialog> { new Dialog { text = "first" }, new Dialog { text = "second", characterModel = new CharacterViewModel(30000001) } };
			cutScene.SetCutSceneData(new BaseDialogCutScene.DialogCutSceneModel(lines, true));

			cutScene.Play();
			Assert.True(FrameLoop.RunUntil(() => text.text == "second", 150));
			Assert.True(left.GetComponentInChildren<CharacterView>(true).gameObject.activeSelf);
			Assert.Empty(FrameLoop.Exceptions);
		}

		// A group of triggers ended while its first still runs: that one ends too, and the group does not complete.
		[Fact]
		public void EndedTriggerGroupEndsItsRunningTriggerAndDoesNotComplete()
		{
			Reset();
			EventTimedTrigger first = new GameObject("First").AddComponent<EventTimedTrigger>();
			Set(first, "time", 1f);
			EventTriggers group = new GameObject("Triggers").AddComponent<EventTriggers>();
			Set(group, "triggers", new EventTrigger[] { first });
			int completed = 0;
			group.OnComplete += trigger => completed++;

			group.Begin();
			Assert.True(group.IsPlaying);
			group.End();
			FrameLoop.RunFrames(60);
			Assert.False(group.IsPlaying);
			Assert.Equal(0, completed);
		}

		// A character's effect started by its animation emits its particles, and stops at its end.
		[Fact]
		public void CharacterEffectStartsAndStopsItsParticles()
		{
			Reset();
			GameObject model = new GameObject("Model");
			model.AddComponent<VisualObject>();
			CharacterAnimEventReceiver receiver = model.AddComponent<CharacterAnimEventReceiver>();
			GameObject effect = new GameObject("Effect");
			effect.transform.SetParent(model.transform, false);
			ParticleSystem particles = effect.AddComponent<ParticleSystem>();
			effect.AddComponent<GARLETOR.VFXParticleEventListener>();
			FrameLoop.RunFrames(1);
			Assert.False(particles.emission.enabled);

			receiver.StartEffect("");
			Assert.True(particles.emission.enabled);
			receiver.StopEffect("");
			Assert.False(particles.emission.enabled);
		}

		// A continuous shake jitters the camera around its place, frame after frame, and ends back there.
		[Fact]
		public void ContinuousCameraShakeStaysAroundItsPlace()
		{
			Reset();
			GameObject camera = new GameObject("Camera");
			Vector3 place = new Vector3(0f, 2f, -10f);
			camera.transform.localPosition = place;
			Lornetro.CameraShakeGeneric shake = camera.AddComponent<Lornetro.CameraShakeGeneric>();

			shake.ActivateContinuous(0.5f);
			for (int i = 0; i < 60; i++)
			{
				FrameLoop.RunFrames(1);
				Assert.True(Vector3.Distance(place, camera.transform.localPosition) <= 0.501f);
			}
			shake.Reset();
			Assert.Equal(place, camera.transform.localPosition);
		}

		// A list that fills its empty space, loaded with no data: its space is filled with filler cells, which show no data.
		[Fact]
		public void ListWithNoDataFillsItsSpaceWithFillers()
		{
			Reset();
			GameObject view = new GameObject("ScrollView");
			ScrollableList list = view.AddComponent<ScrollableList>();
			Set(list, "scrollViewPanel", view.AddComponent<UIPanel>());
			Set(list, "scrollView", view.AddComponent<UIScrollView>());
			GameObject items = new GameObject("Items");
			items.transform.SetParent(view.transform, false);
			Set(list, "itemContainer", items.transform);
			Set(list, "cellWidth", 200f);
			Set(list, "cellHeight", 200f);
			Set(list, "rowColumnCount", 1);
			Set(list, "fillEmptySpace", true);
			GameObject filler = new GameObject("FillerListElement");
			filler.AddComponent<DropInfoListElement>();
			PathologicalGames.PoolManager.Pools["NoDataListPool"].CreatePrefabPool(new PathologicalGames.PrefabPool(filler.transform));

			list.LoadList(null, "NoDataListPool", "FillerListElement");
			Assert.Equal(Mathf.CeilToInt(Screen.width / 200f), list.GetComponentsInChildren<DropInfoListElement>().Length);
			// Dragged along two cells, it has no cells of data to recycle.
			view.transform.localPosition = new Vector3(-400f, 0f, 0f);
			FrameLoop.RunFrames(1);
			Assert.Empty(FrameLoop.Exceptions);

			// The same on a grid centred on its cells.
			list.DisposeList();
			Set(list, "gridPivotPoint", ScrollableList.GridPivotPoints.MIDDLE_CENTER);
			list.LoadList(null, "NoDataListPool", "FillerListElement");
			Assert.Equal(Mathf.CeilToInt(Screen.width / 200f), list.GetComponentsInChildren<DropInfoListElement>().Length);
		}

		// A swap of a model's shader in battle hands each of its renderer's materials to the arena's shader manager.
		[Fact]
		public void ShaderSwapUpdatesEveryMaterialSlotOfTheModel()
		{
			Reset();
			BattleArena arena = new GameObject("Arena").AddComponent<BattleArena>();
			arena.activeShaderManager = arena.gameObject.AddComponent<BlackShaderManager>();
			arena.activeShaderManager.wildCard = "Swapped";
			arena.activeShaderManager.customParameters.Add(new RalneRio.MaterialParameter { name = "_Tint", type = RalneRio.MaterialParameter.ParameterType.Float, floatValue = 0.5f });
			ScenarioManager scenario = arena.gameObject.AddComponent<ScenarioManager>();
			typeof(ScenarioManager).GetProperty("CurrentBattleArena").SetValue(scenario, arena);
			ServiceLocator.Unregister<ScenarioManager>();
			ServiceLocator.Register(scenario);
			try
			{
				GameObject model = new GameObject("Model");
				Shader outline = Shader.Find("OutlineTintHB");
				MeshRenderer renderer = model.AddComponent<MeshRenderer>();
				renderer.sharedMaterials = new[] { new Material(outline), new Material(outline) };
				Lornetro.ShaderSwap swap = model.AddComponent<Lornetro.ShaderSwap>();
				swap.material = new Material(Shader.Find("SwappedTint"));
				FrameLoop.RunFrames(1);

				foreach (Material material in renderer.materials)
				{
					Assert.Equal("SwappedTint", material.shader.name);
					Assert.True(material.HasProperty("_Tint"));
				}
			}
			finally
			{
				ServiceLocator.Unregister<ScenarioManager>();
			}
		}
	}
}
