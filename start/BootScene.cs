using System;
using System.Collections.Generic;
using System.Reflection;
using TalviNia.Tags;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	/// <summary>
	/// Does Unity's part of the boot: makes the boot scene's objects, answers for the project's prefabs and art (the asset
	/// hook), and runs the frame loop on the clock until the landing screen is ready or the boot fails.
	/// </summary>
	public static class BootScene
	{
		// The boot scene's objects, each with its components, in the order their Awake needs them.
		private static readonly string[][] SceneObjects =
		{
			new[] { "GARLETORNativeHelpers", "GARLETORNativeHelpers" },
			// The reset's own object carries a name that the reset keeps (the game's hidden name, not decoded).
			new[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 9887), "DordaLia.DordaLiaReset" },
			new[] { "AudioManager", "PathologicalGames.SpawnPool", "AudioManager" },
			// The multiplayer with the real-time transport it takes (GetComponentInChildren) and the SkyNet manager, which live on
			// with the multiplayer's object (the game keeps it across scenes).
			new[] { "BlackMultiplayer", "BlackMultiplayer", "GARLETOR.SkyNet.SkyNetPhoton", "GARLETOR.SkyNet.SkyNetManager" },
			new[] { "MatchClientManager", "MatchClientManager" },
			new[] { "APVPMatchManager", "APVPMatchManager" },
			new[] { "BlackcombTutorialManager", "BlackcombTutorialManager" },
			new[] { "BlackcombScreenManager", "BlackcombScreenManager" },
			// The screens live under the UI's root, which holds the challenges manager: the challenges screen hooks onto it as it
			// opens, in every scene.
			new[] { "ScreenManager", "UIRoot", "ScreenManager", "ChallengesManager" },
			// The landing screen waits, inactive, under the screen manager until the boot pushes it.
			new[] { "ScreenManager/" + Loading.InitialLoadScreen, "LandingScreen" },
			// The UI's event camera, which the debug console turns off while it is open.
			new[] { "ScreenManager/UICamera", "UnityEngine.Camera", "UICamera" },
			// The debug console: its handler, with the console device it takes from its object (closed), kept in a development
			// build only.
			new[] { "DebugConsole", "UnityEngine.Camera", "GARLETOR.DebugConsole.BlackDebugConsoleHandler" },
			new[] { "GameLoader", "ServerSelector", "GameLoader" },
		};

		// The prefabs the boot loads from Resources, each with its components.
		private static readonly string[][] Prefabs =
		{
			new[] { "Shared/BentoObjects", "BentoObjectLocator" },
		};

		// Prefabs whose class is not the one their name names: the game's own sign-in screen (with its e-mail login)
		// stands on the prefab of Bento's, which BentoSocialUI pushes; nothing else names it; the quest and team selection screens' list elements.
		// The sell list's element is an item element under the name the sell list spawns it by.
		private static readonly Dictionary<string, string> PrefabClasses = new Dictionary<string, string>
		{
			{ "SocialWrapperLoginScreen", "BlackcombSocialWrapperLoginScreen" },
			{ "ScrollableListItemLayout", "QuestListElement" },
			{ "TeamSelectCharacterListElement", "CharacterListElement" }, { "TeamSelectTrooperListElement", "TrooperListElement" },
			{ "이마탁＂", "ItemListElement" },
		};

		// Serialized arrays and lists that the scene or a prefab fills, with as many parts as the code uses: the audio
		// manager cross-fades between two music sources; a list's menu has a button for each sort parameter (three at most);
		// a character's basic info has a star for each star level (five at most) and its talisman panel a slot for each of
		// its six talisman slots and one for each set effect they can make (three sets of two); the evolve panel shows the
		// item and its evolution side by side, with up to three ingredients; a quest's three objectives; the battle's
		// swapper has an avatar for each of the team's three heroes; the sacrifice's confirmation shows the characters of
		// its five slots; an attack in the PvP defense history shows the attacker's three allies.
		private static readonly Dictionary<string, int> Filled = new Dictionary<string, int>
		{
			{ "AudioManager.musicAudioSourceList", 2 },
			{ "ScrollableListMenuWidget.sortingButtons", 3 },
			{ "PlayerBasicInfo.stars", InventoryTools.ITEM_MAX_STAR_LEVEL },
			{ "ObjectivesInfo.objectiveLabels", 3 }, { "ObjectivesInfo.objectiveStars", 3 },
			{ "PlayerSwapper.playerSwapperElements", 3 },
			{ "TalismanPanel.talismanSlots", 6 }, { "TalismanEffectPanel.talismanEffectSlot", 3 },
			{ "ConfirmSacrificePopup.views", 5 }, { "ConfirmSacrificePopup.shardSprites", 5 },
			{ "EvolvePanelWidget.characterViewContainer", 2 }, { "EvolvePanelWidget.talismanViewContainer", 2 }, { "EvolvePanelWidget.plusIcons", 2 },
			{ "EvolvePanelWidget.echoSlots", 3 }, { "EvolvePanelWidget.echoLabel", 3 }, { "EvolvePanelWidget.echoNameLabel", 3 },
			{ "EvolvePanelWidget.runeSlots", 3 }, { "EvolvePanelWidget.runeLabel", 3 }, { "EvolvePanelWidget.runeNameLabel", 3 },
			{ "PvpDefenseListElement.allyViews", 3 },
		};

		// Serialized arrays that a prefab sizes but leaves empty, for the script to fill: the evolve panel's views, which it
		// adds under its containers and slots.
		private static readonly Dictionary<string, int> Sized = new Dictionary<string, int>
		{
			{ "EvolvePanelWidget.characterViews", 2 }, { "EvolvePanelWidget.talismanViews", 2 }, { "EvolvePanelWidget.echoesViews", 3 }, { "EvolvePanelWidget.runeViews", 3 },
		};

		// The components a prefab's object holds that no script names (a panel finds them by what they do), and the values
		// set on them (by the field or the button's tag): a talisman's info panel is made of decorators, one for each part
		// of it; the one of an equipped talisman offers to remove it, the other to equip or swap it; the slot expansion's
		// two price buttons show their prices; the sacrifice's button is on only for a sacrifice worth its lowest tier; a
		// fragment's element shows a fragment's view, a claim's result an item's view (or a character's), and the fragments' claim and convert buttons show their states; the
		// home screen's legendary starter pack button shows the large pack.
		private static readonly Dictionary<string, string[]> Holds = new Dictionary<string, string[]>
		{
			{ "TalismanPanel.equippedTalismanPanel", new[] { "TalismanViewDecorator", "TalismanNameDecorator", "TalismanLevelDecorator", "TalismanStatsDecorator", "TalismanEffectDecorator", "EquippedTalismanButtonDecorator" } },
			{ "TalismanPanel.unEquippedTalismanPanel", new[] { "TalismanViewDecorator", "TalismanNameDecorator", "TalismanLevelDecorator", "TalismanStatsDecorator", "TalismanEffectDecorator", "UnequippedTalismanButtonDecorator" } },
			{ "ExpandSlotScreen.Price_1", new[] { "SlotExpansionPriceButton" } }, { "ExpandSlotScreen.Price_2", new[] { "SlotExpansionPriceButton" } },
			{ "SacrificeScreen.Sacrifice_Btn", new[] { "SetButtonStateFromSacrificeValue" } },
			{ "FragmentListElement.viewPrefab", new[] { "FragmentView" } }, { "FragmentClaimListElement.viewPrefab", new[] { "ItemView", "CharacterView" } },
			{ "FragmentInventoryScreen.claimButton", new[] { "StateCollection" } }, { "FragmentInventoryScreen.convertButton", new[] { "StateCollection" } },
		};
		private static readonly Dictionary<string, object[]> HeldValues = new Dictionary<string, object[]>
		{
			{ "TalismanPanel.equippedTalismanPanel", new object[] { "PanelForEquipped", true } },
			{ "HomeScreenWidgetTable.legendaryStarterPackBtn", new object[] { "offerType", StarterPackOfferButton.OfferType.LARGE_STARTER_PACK } },
		};

		// Serialized references to a part that the prefab's screen holds under that tag (the same object): the power-up
		// panel's list of materials is the screen's, and that list's feeder and sorting menu are the screen's too.
		private static readonly Dictionary<string, string> Shared = new Dictionary<string, string>
		{
			{ "PowerUpPanelWidget.scrollableList", "ScrollView" }, { "MaterialsScrollableList.feederWidget", "FeederCounterWidget" }, { "MaterialsScrollableList.listMenuWidget", "ScrollableMenuWidget" },
		};

		// Parts that a prefab holds on the object of another of the script's fields: a scrollable list's panel is its scroll view's;
		// or on the script's own object (""): a starter pack's timed decorator, on its tile and its screens.
		private static readonly Dictionary<string, string> OnObjectOf = new Dictionary<string, string>
		{
			{ "ScrollableList.scrollViewPanel", "scrollView" }, { "StarterPackOfferButton.timedDecorator", "" },
			{ "MoreInfoStarterPackScreen.timedDecorator", "" }, { "MoreInfoLStarterPackScreen.timedDecorator", "" },
		};

		// Tweens that a prefab's object plays each time the code shows it (its animation): the power-up's lightning, on its trigger.
		private static readonly Dictionary<string, string> PlayedOnShow = new Dictionary<string, string>
		{
			{ "PowerUpPanelWidget.lightningTweenPosition", RagTags.VFX_Trigger },
		};

		private class PlaysOnShow : MonoBehaviour
		{
			public UITweener Tween;

			private void OnEnable()
			{
				Tween.ResetToBeginning();
				Tween.PlayForward();
			}
		}

		// Objects a prefab holds inactive until the code shows them: a character's inventory tabs (none shows at first).
		private static readonly HashSet<string> Inactive = new HashSet<string>
		{
			"InventoryCharacterPanel.characterStatsPanelGO", "InventoryCharacterPanel.skillsPanelGO", "InventoryCharacterPanel.talismanPanelGO", "InventoryCharacterPanel.costumePanelGO",
		};

		// Buttons a prefab saves disabled until the code enables them: the evolve panel's, which its code enables only for an
		// item that can evolve.
		private static readonly HashSet<string> Disabled = new HashSet<string>
		{
			"EvolvePanelWidget.evolveButton",
		};

		// The method of a script that the slider on its object runs when its value changes (the slider's On Value Change
		// list in the prefab, which saves the slider empty): the power-up feeder's count.
		private static readonly Dictionary<string, string> OnSliderChange = new Dictionary<string, string>
		{
			{ "ScrollableFeederCounterWidget", "OnValueChange" },
		};

		private class CallsOnChange : MonoBehaviour
		{
			public MonoBehaviour Script;
			public string Method;

			private void Awake()
			{
				GetComponent<UIProgressBar>().onChange.Add(new EventDelegate(() => Messages.Call(Script, Method)));
			}
		}

		// Serialized values that a prefab sets where the code counts on them: a scrollable list lays out its cells one
		// row (or column) deep, in cells of a size that shows a few of them at once, keeping one cell beyond its view; the
		// level-up overlay hides itself; a sound that the code plays (PlayAudioSource) does not play as it shows.
		private static readonly Dictionary<string, object> Values = new Dictionary<string, object>
		{
			{ "ScrollableList.rowColumnCount", 1 },
			{ "ScrollableList.cellWidth", 200f },
			{ "ScrollableList.cellHeight", 200f },
			{ "ScrollableList.listCacheElements", 1 },
			{ "GameLevelUpScreen.timeToAutoHide", 3f },
			{ "PlayAudioSource.playOnEnable", false },
		};

		// Values a prefab sets on the part a field holds (Class.field.field): the PvP rewards list holds the division rewards;
		// the friends list's tabs and its find-trooper tabs are groups of toggles.
		private static readonly Dictionary<string, object> PartValues = new Dictionary<string, object>
		{
			{ "RewardsPanel.scrollableList.poolName", "UI_Pool" },
			{ "RewardsPanel.scrollableList.prefabName", "PvpRewardsListElement" },
			{ "BlackcombFriendsListScreen.myTrooperToggle.group", 1 }, { "BlackcombFriendsListScreen.findTrooperToggle.group", 1 },
			{ "BlackcombFriendsListScreen.requestsToggle.group", 2 }, { "BlackcombFriendsListScreen.recommendedToggle.group", 2 },
		};

		// The children a script's object holds in its prefab (name, the class of the component it holds or "", and
		// "field=value" set on that component or ""); where the object shows states (a StateCollection), they are its
		// states, inactive until set: the PvP screen's tabs, the PvP lists' elements' states; a PvP team's and a team panel's
		// slots, in the party's order (three eddies, three allies); a PvP reward's item (its second child); the info popup's close button.
		private static readonly Dictionary<string, string[]> PrefabChildren = new Dictionary<string, string[]>
		{
			{ "PvpScreen", new[] { "Matchup", "MatchupPanel", "", "Defense", "DefensePanel", "", "Ranking", "RankingPanel", "", "Rewards", "RewardsPanel", "" } },
			{ "PvpMatchupListElement", new[] { "active", "", "", "nobattles", "", "", "attacked", "", "" } },
			{ "PvpRankingListElement", new[] { "rank_mode_special", "", "", "rank_mode_normal", "", "" } },
			{ "PvpDefenseListElement", new[] { "default", "", "", "win", "", "", "draw", "", "", "loss", "", "", "expired", "", "" } },
			{ "PvpRewardsListElement", new[] { "highlighted", "", "" } },
			{ "PvpRewardViewElement", new[] { "Background", "", "", "ItemView", "ItemView", "" } },
			{ "PvpTeamView", new[] { "Eddie1", "PvpTeamSlot", "slotType=Eddie", "Eddie2", "PvpTeamSlot", "slotType=Eddie", "Eddie3", "PvpTeamSlot", "slotType=Eddie",
				"Ally1", "PvpTeamSlot", "", "Ally2", "PvpTeamSlot", "", "Ally3", "PvpTeamSlot", "" } },
			{ "TeamPanel", new[] { "TeamSlot0", "TeamSlot", "slotType=Eddie", "TeamSlot1", "TeamSlot", "slotType=Eddie", "TeamSlot2", "TeamSlot", "slotType=Eddie",
				"TeamSlot3", "TeamSlot", "", "TeamSlot4", "TeamSlot", "", "TeamSlot5", "TeamSlot", "" } },
			{ "InfoPopup", new[] { "Close_Btn", "HandleInfoPopupClose", "" } },
		};

		// The audio manager's table of the screens' music (its prefab's list): the landing screen's first; the clips are blank
		// placeholders of those names in the music bundle's folder.
		private static readonly string[][] ScreenMusic =
		{
			new[] { Loading.InitialLoadScreen, "Music_Landing" },
			new[] { Loading.HomeScreen, "Music_Home" },
			new[] { "GachaScreen", "Music_Gacha" },
		};

		// Prefabs that a field names and whose scripts the code picks by type (not GetComponent<T>): the store's tiles, each
		// with the standard decorator that shows its item (its decorators) and the tile's script; a starter pack's items,
		// whose decorators (the standard one) show what the pack holds.
		private static readonly Dictionary<string, string[]> PrefabParts = new Dictionary<string, string[]>
		{
			{ "StoreScreenPopulator.storeTileStamina", new[] { "TalviNia.Store.StandardDecorator", "TalviNia.Store.StoreItemStamina" } },
			{ "StoreScreenPopulator.storeTileIAP", new[] { "TalviNia.Store.StandardDecorator", "TalviNia.Store.StoreItemIAP" } },
			{ "StoreScreenPopulator.storeTileVC", new[] { "TalviNia.Store.StandardDecorator", "TalviNia.Store.StoreItemVirtualCurrency" } },
			{ "StoreScreenPopulator.storeTileIAPTimed", new[] { "TalviNia.Store.StandardDecorator", "TalviNia.Store.StoreItemIAPTimed" } },
			{ "MoreInfoStarterPackScreen.bundleItemPrefab", new[] { "DecoratorCollection", "TalviNia.Store.StandardDecorator" } },
			{ "MoreInfoLStarterPackScreen.bundleItemPrefab", new[] { "DecoratorCollection", "TalviNia.Store.StandardDecorator" } },
		};

		// Tab bars whose tabs the prefab holds (TabsItems.UpdateItems reads them), with as many tabs as the screen has
		// panels: the challenges screen's daily challenges, missions and achievements.
		private static readonly Dictionary<string, int> Tabs = new Dictionary<string, int>
		{
			{ "DailyChallengesScreen.tabsItems", Enum.GetValues(typeof(TabTypeIndex)).Length },
		};

		// Tagged parts that a prefab holds under another tagged object, shown and hidden with it: the friends list's panels
		// that find troopers.
		private static readonly Dictionary<string, string> Under = new Dictionary<string, string>
		{
			{ "BlackcombFriendsListScreen.recommendedPanel", "FindTroopers_Panel" }, { "BlackcombFriendsListScreen.requestsPanel", "FindTroopers_Panel" },
			{ "BlackcombFriendsListScreen.searchPanel", "FindTroopers_Panel" }, { "BlackcombFriendsListScreen.socialPanel", "FindTroopers_Panel" },
		};

		// Objects that a prefab holds and that no script of it names (placed there by the prefab's maker), each with the
		// components its children hold: the home screen's widgets for the new player's event calendar (a button with its
		// label and picture) and for the interval reward; the slot expansion's grid of price buttons.
		private static readonly Dictionary<string, string[][]> Placed = new Dictionary<string, string[][]>
		{
			{ "HomeScreenWidgetTable", new[] { new[] { "EventRewardButton", "UILabel", "UITexture" }, new[] { "IntervalRewardButton" } } },
			{ "ExpandSlotScreen", new[] { new[] { "UIGrid" } } },
		};

		// The scene the game starts in, as BlackcombScreenManager names it.
		private const string BootSceneName = "InitialLoadBlackcomb";

		public static Type GameType(string name)
		{
			return Type.GetType(name + ", Assembly-CSharp") ?? Type.GetType(name + ", Stubs");
		}

		/// <summary>Makes the scene's objects; false (with the missing names printed) where a class isn't built.</summary>
		public static bool Load()
		{
			foreach (string[] prefab in Prefabs)
			{
				string[] components = prefab;
				UnityEngine.StandIn.Assets.Register(prefab[0], () => MakePrefab(components[0], Array.ConvertAll(components[1..], GameType)));
			}
			UnityEngine.StandIn.Assets.Unlisted = Unlisted;
			GameplayScene.Register();
			foreach (string[] music in ScreenMusic)
			{
				string clip = music[1];
				UnityEngine.StandIn.Assets.Register("Music_PerFile_AssetBundle/" + clip, () => new AudioClip { name = clip, length = 180f });
			}
			// Each scene the game loads holds its UI's root (NGUI's UIRoot).
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (UIRoot.list.Count == 0)
					new GameObject("UI Root").AddComponent<UIRoot>();
			};
			SceneManager.LoadScene(BootSceneName, LoadSceneMode.Single);
			FrameLoop.Step();
			bool complete = MakeSceneObjects();
			// The game loads its first scene (build index 0) again to start over (DordaLiaReset): its objects are made again.
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == BootSceneName)
					MakeSceneObjects();
			};
			return complete;
		}

		private static bool MakeSceneObjects()
		{
			bool complete = true;
			var loaded = new System.Collections.Generic.List<GameObject>();
			foreach (string[] sceneObject in SceneObjects)
			{
				// As a scene loads: every object is made and set up first, then woken (Awake) in order.
				string[] path = sceneObject[0].Split('/');
				GameObject gameObject = new GameObject(path[path.Length - 1]);
				gameObject.SetActive(false);
				if (path.Length > 1)
					gameObject.transform.SetParent(loaded.Find(o => o.name == path[0]).transform, false);
				else
					loaded.Add(gameObject);
				for (int i = 1; i < sceneObject.Length; i++)
				{
					Type type = GameType(sceneObject[i]);
					if (type == null)
					{
						Debug.LogError("[start] the boot scene's " + sceneObject[i] + " is not built");
						complete = false;
						continue;
					}
					Wire(gameObject.AddComponent(type), 0);
				}
			}
			var table = (System.Collections.IList)typeof(AudioManager).GetField("screenMusic", BindingFlags.Instance | BindingFlags.NonPublic)
				.GetValue(loaded.Find(o => o.name == "AudioManager").GetComponent<AudioManager>());
			Type info = table.GetType().GetGenericArguments()[0];
			foreach (string[] music in ScreenMusic)
			{
				object entry = Activator.CreateInstance(info);
				info.GetField("screenName").SetValue(entry, music[0]);
				info.GetField("musicClip").SetValue(entry, music[1]);
				info.GetField("initial").SetValue(entry, table.Count == 0);
				info.GetField("fadeTime").SetValue(entry, 1f);
				table.Add(entry);
			}
			foreach (GameObject gameObject in loaded)
			{
				gameObject.SetActive(true);
			}
			// The reset's object, the screen manager and the debug console outlive the scenes the game loads after this one: a
			// reset can start from any of them, the screens of every scene go on the one stack whose pushes the audio manager
			// and analytics follow, and the console is there in every scene.
			foreach (GameObject kept in loaded.FindAll(o => o.GetComponent<DordaLia.DordaLiaReset>() != null || o.GetComponent<ScreenManager>() != null
				|| o.GetComponent<GARLETOR.DebugConsole.GARLETORDebugConsoleDevice>() != null))
				UnityEngine.Object.DontDestroyOnLoad(kept);
			return complete;
		}

		/// <summary>
		/// Sets what the scene's or prefab's file would set on a component of the game: its object holds the components
		/// the script takes from it; each [RagTag] field, button and event gets its tagged child, each other serialized
		/// reference a child object (a prefab asset where the field names a prefab) holding that component, set up the same
		/// way a few levels down, or a blank asset. Managers (singletons) live in the scene, out of a prefab's reach.
		/// </summary>
		internal static void Wire(Component component, int depth)
		{
			Assembly game = typeof(GameLoader).Assembly;
			// A compound tween plays its tweens over time: the prefab's holds one (of NGUI's default second).
			CompoundTween compound = component as CompoundTween;
			if (compound != null && compound.segments.Count == 0)
				compound.segments.Add(new CompoundTween.Segment { tweens = new UITweener[] { (UITweener)Part(Child(component, "segment0", false), typeof(TweenPosition), depth) } });
			for (Type t = component.GetType(); t != null && t.Assembly == game; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count;
					if (Filled.TryGetValue(t.Name + "." + field.Name, out count))
						Fill((System.Collections.IList)field.GetValue(component), component, field, count, depth);
					object number;
					if (Values.TryGetValue(t.Name + "." + field.Name, out number))
						field.SetValue(component, Convert.ChangeType(number, field.FieldType));
					if (Sized.TryGetValue(t.Name + "." + field.Name, out count))
						field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), count));
					RagTagAttribute ragTag = field.GetCustomAttribute<RagTagAttribute>();
					if (field.IsInitOnly || !(ragTag != null || field.IsPublic || field.IsDefined(typeof(SerializeField), true)) || field.GetValue(component) != null)
						continue;
					Type type = field.FieldType;
					// An abstract widget or tween of NGUI's is one of its kinds (a sprite, a tween of alpha...).
					if (type.IsAbstract && typeof(Component).IsAssignableFrom(type) && type.Assembly != game)
					{
						Type[] kinds = Array.FindAll(type.Assembly.GetTypes(), kind => type.IsAssignableFrom(kind) && !kind.IsAbstract);
						Array.Sort(kinds, (a, b) => string.CompareOrdinal(a.Name, b.Name));
						type = kinds.Length > 0 ? kinds[0] : type;
					}
					// A screen is the screen manager's to make, not a part of another's prefab.
					if (typeof(UIScreen).IsAssignableFrom(type))
						continue;
					// A reference named a prefab points at a prefab asset, not at a child.
					bool prefab = ragTag == null && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
					string name = ragTag != null ? ragTag.Tag : field.Name;
					object value = null;
					string[] parts;
					string shared, trigger;
					Transform screen = component.transform;
					while (screen != null && screen.GetComponent<UIScreen>() == null)
						screen = screen.parent;
					if (Shared.TryGetValue(t.Name + "." + field.Name, out shared) && screen != null)
						value = Part(Child(screen, shared, true), type, depth);
					else if (OnObjectOf.TryGetValue(t.Name + "." + field.Name, out shared))
						value = Part(shared.Length == 0 ? component.gameObject : Child(component, shared, false), type, depth);
					else if (PlayedOnShow.TryGetValue(t.Name + "." + field.Name, out trigger))
						Child(component, trigger, true).AddComponent<PlaysOnShow>().Tween = (UITweener)(value = Part(Child(component, trigger, true), type, depth));
					else if (type == typeof(GameObject) && PrefabParts.TryGetValue(t.Name + "." + field.Name, out parts))
						value = MakePrefab(name, Array.ConvertAll(parts, GameType));
					else if (type == typeof(GameObject))
						value = prefab ? FieldPrefab(field, name) : Child(component, name, ragTag != null);
					else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !IsSingleton(type))
						value = prefab ? Part(FieldPrefab(field, name), type, -1)
							: Part(Child(Under.TryGetValue(t.Name + "." + field.Name, out string under) ? Child(component, under, true).transform : component, name, ragTag != null), type, depth);
					else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
						value = Activator.CreateInstance(type);
					if (value != null)
						field.SetValue(component, value);
					foreach (KeyValuePair<string, object> preset in PartValues)
						if (value is Component && preset.Key.StartsWith(t.Name + "." + field.Name + "."))
							value.GetType().GetField(preset.Key.Substring(t.Name.Length + field.Name.Length + 2), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(value, preset.Value);
					if (value is GameObject && Inactive.Contains(t.Name + "." + field.Name))
						((GameObject)value).SetActive(false);
					if (value is UIButton && Disabled.Contains(t.Name + "." + field.Name))
						((UIButton)value).isEnabled = false;
					if (value is TabsItems && Tabs.TryGetValue(t.Name + "." + field.Name, out count))
					{
						Component grid = (Component)typeof(TabsItems).GetField("tabGrid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(value);
						for (int i = 0; i < count; i++)
						{
							GameObject tab = Child(grid, "Tab" + i, false);
							tab.AddComponent<UIWidget>();
							Part(tab, typeof(TabItem), depth);
						}
					}
					string[] held;
					if ((value is Component || value is GameObject) && Holds.TryGetValue(t.Name + "." + field.Name, out held))
						foreach (string part in held)
							Part(value is Component ? ((Component)value).gameObject : (GameObject)value, GameType(part), depth);
					object[] set;
					if (value != null && HeldValues.TryGetValue(t.Name + "." + field.Name, out set))
						value.GetType().GetField((string)set[0]).SetValue(value, set[1]);
				}
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					foreach (RagTagButtonAttribute button in method.GetCustomAttributes<RagTagButtonAttribute>())
					{
						GameObject pressed = Part(Child(component, button.Tag, true), typeof(UIButton), depth).gameObject;
						string[] held;
						if (Holds.TryGetValue(t.Name + "." + button.Tag, out held))
							foreach (string part in held)
								Part(pressed, GameType(part), depth);
					}
					foreach (RagTagEventAttribute trigger in method.GetCustomAttributes<RagTagEventAttribute>())
						Part(Child(component, trigger.Tag, true), trigger.ComponentType, depth);
				}
			}
			string[][] placed;
			if (Placed.TryGetValue(component.GetType().Name, out placed))
			{
				foreach (string[] widget in placed)
				{
					GameObject child = Child(component, widget[0], false);
					for (int i = 1; i < widget.Length; i++)
						Part(Child(child.transform, widget[i], false), GameType(widget[i]), depth);
					Part(child, GameType(widget[0]), depth);
				}
			}
			var reader = new Reader
			{
				Take = (holder, type) =>
				{
					// A child the script copies is a list's template item: the prefab holds one.
					if (holder is Copy && ((Copy)holder).Of is Children)
					{
						holder = ((Copy)holder).Of;
						if (((Children)holder).Of.childCount == 0)
							Child(((Children)holder).Of, "Item", false);
					}
					if (holder is Children && Takeable(type))
					{
						foreach (Transform child in ((Children)holder).Of)
							Part(child.gameObject, type, depth);
						return null;
					}
					holder = holder is Copy ? ((Copy)holder).Of : holder;
					GameObject gameObject = holder is Component ? ((Component)holder).gameObject : holder as GameObject;
					// A prefab that a field names is a prefab of its own, set up afresh.
					return gameObject != null && Takeable(type) ? Part(gameObject, type, FieldPrefabs.ContainsValue(gameObject) ? -1 : depth) : null;
				},
				Copied = original =>
				{
					// An object the script copies is a prefab of its own, not a part of this one (where it would show).
					GameObject template = original is Component ? ((Component)original).gameObject : original as GameObject;
					if (template != null && template.transform.parent == component.transform && template.GetComponent<RagTag>() == null)
						UnityEngine.StandIn.Assets.NewPrefab(template);
				},
				Indexed = (list, index) =>
				{
					// A serialized array or list the script reads at a fixed index holds that many (a public one may be the
					// script's own, filled as it runs).
					for (Type owner = component.GetType(); owner != null && owner.Assembly == game; owner = owner.BaseType)
						foreach (FieldInfo field in owner.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (field.GetValue(component) == list && index >= 0 && index < 10 && field.IsDefined(typeof(SerializeField), true)
								&& (list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0]) is Type element
								&& (element == typeof(GameObject) || Takeable(element)))
								Fill((System.Collections.IList)list, component, field, index + 1, depth);
				},
			};
			// Twice: a field one method stores is known to the methods read before it.
			for (int pass = 0; pass < 2; pass++)
				for (Type t = component.GetType(); t != null && t.Assembly == game; t = t.BaseType)
				{
					foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var args = new object[method.GetParameters().Length + 1];
						args[0] = component;
						Walk(method, args, reader, 0);
					}
				}
			AddChildren(component, component.GetType().Name, depth);
			string onChange;
			if (OnSliderChange.TryGetValue(component.GetType().Name, out onChange) && component.GetComponent<UIProgressBar>() != null)
			{
				component.GetComponent<UIProgressBar>().value = 0f;
				CallsOnChange calls = component.gameObject.AddComponent<CallsOnChange>();
				calls.Script = (MonoBehaviour)component;
				calls.Method = onChange;
			}
		}

		private static void AddChildren(Component holder, string key, int depth)
		{
			string[] children;
			if (PrefabChildren.TryGetValue(key, out children))
				for (int i = 0; i < children.Length; i += 3)
				{
					GameObject child = Child(holder, children[i], false);
					StateCollection states = holder.GetComponent<StateCollection>();
					if (states != null)
					{
						child.SetActive(false);
						states.states.Add(child);
					}
					Component part = children[i + 1].Length > 0 ? Part(child, GameType(children[i + 1]), depth) : null;
					string[] set = children[i + 2].Split('=');
					if (set.Length == 2)
					{
						FieldInfo field = part.GetType().GetField(set[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						field.SetValue(part, Enum.Parse(field.FieldType, set[1]));
					}
				}
		}

		// Fills a serialized array or list up to that many children, each holding its element's component.
		private static void Fill(System.Collections.IList list, Component component, FieldInfo field, int count, int depth)
		{
			Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
			int had = list == null ? 0 : list.Count;
			if ((list == null || list.IsFixedSize) && had < count)
			{
				Array grown = Array.CreateInstance(element, count);
				if (list != null)
					((Array)list).CopyTo(grown, 0);
				field.SetValue(component, list = grown);
			}
			for (int i = had; i < count; i++)
			{
				GameObject child = Child(component, field.Name + i, false);
				// Each of an attack's ally portraits in the defense history sits in its slot's widget, hidden when unused.
				if (field.DeclaringType == GameType("PvpDefenseListElement") && child.GetComponent<UIWidget>() == null)
					child.AddComponent<UIWidget>();
				object part = element == typeof(GameObject) ? child : Part(child, element, depth);
				if (list.IsFixedSize)
					list[i] = part;
				else
					list.Add(part);
			}
		}

		// What a walk reports: each part taken (Take hands back the part), each object copied, each serialized list read at a
		// fixed index; and the fields the walked methods store, kept from one method to the next.
		private class Reader
		{
			public Func<object, Type, object> Take;
			public Action<object> Copied = copy => { };
			public Action<object, int> Indexed = (list, index) => { };
			public readonly Dictionary<FieldInfo, object> Stored = new Dictionary<FieldInfo, object>();
		}

		// A delegate made in a method of the game: the object it calls and its method.
		private class Callback
		{
			public object Target;
			public MethodInfo Method;
		}

		// A copy of one of the prefab's objects (Instantiate, NGUITools.AddChild); Spawned: an instance a pool spawns by name.
		private class Copy
		{
			public object Of;
		}

		private static readonly Copy Spawned = new Copy();

		// A component a script takes from the children of one of the prefab's objects: the prefab holds it unless the script
		// checks it for null (a part that may not be there).
		private class Maybe
		{
			public object Holder;
			public Type Type;
			public bool Checked;
		}

		// Any of a transform's children (GetChild, foreach).
		private class Children
		{
			public Transform Of;
		}

		private static readonly Dictionary<short, System.Reflection.Emit.OpCode> OpCodes = new Dictionary<short, System.Reflection.Emit.OpCode>();

		/// <summary>
		/// Follows what a method of the game does with the objects it is handed (args: this and its parameters, null where
		/// unknown) and those their fields refer to: each component it takes (GetComponent&lt;T&gt;()) from one of them, from a
		/// copy of one or from an instance a pool spawns by name (also GetComponentInChildren&lt;T&gt;(): the prefab holds it)
		/// goes to the reader (which hands back the part); a delegate or object it hands to another method of the game is
		/// followed into that method (and a delegate into the call that invokes it). Branches are not taken: the code is read in its order, each value kept where it is stored.
		/// </summary>
		private static void Walk(MethodInfo method, object[] args, Reader reader, int depth)
		{
			MethodBody body = method.GetMethodBody();
			if (body == null || depth > 3)
				return;
			if (OpCodes.Count == 0)
				foreach (FieldInfo code in typeof(System.Reflection.Emit.OpCodes).GetFields())
				{
					var op = (System.Reflection.Emit.OpCode)code.GetValue(null);
					OpCodes[op.Value] = op;
				}
			byte[] il = body.GetILAsByteArray();
			var locals = new object[body.LocalVariables.Count];
			var atBranch = new Dictionary<int, List<object>>();
			var stack = new List<object>();
			Func<object> pop = () =>
			{
				object top = stack.Count > 0 ? stack[stack.Count - 1] : null;
				if (stack.Count > 0)
					stack.RemoveAt(stack.Count - 1);
				return top;
			};
			var maybes = new List<Maybe>();
			for (int at = 0; at < il.Length;)
			{
				System.Reflection.Emit.OpCode op;
				if (!OpCodes.TryGetValue(il[at] == 0xFE ? (short)(0xFE00 | il[at + 1]) : il[at], out op))
					return;
				at += op.Size;
				int operand = op.OperandType == System.Reflection.Emit.OperandType.InlineNone ? 0
					: op.OperandType == System.Reflection.Emit.OperandType.ShortInlineBrTarget || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineI || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineVar ? 1
					: op.OperandType == System.Reflection.Emit.OperandType.InlineVar ? 2
					: op.OperandType == System.Reflection.Emit.OperandType.InlineI8 || op.OperandType == System.Reflection.Emit.OperandType.InlineR ? 8
					: op.OperandType == System.Reflection.Emit.OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, at) : 4;
				int token = operand == 4 ? BitConverter.ToInt32(il, at) : operand == 2 ? BitConverter.ToUInt16(il, at) : operand == 1 ? il[at] : 0;
				int next = at + operand;
				string name = op.Name;
				int index = operand > 0 ? token : name[name.Length - 1] - '0';
				MemberInfo member = null;
				try
				{
					if (op.OperandType == System.Reflection.Emit.OperandType.InlineMethod)
						member = method.Module.ResolveMethod(token, method.DeclaringType.GetGenericArguments(), method.GetGenericArguments());
					else if (op.OperandType == System.Reflection.Emit.OperandType.InlineField)
						member = method.Module.ResolveField(token, method.DeclaringType.GetGenericArguments(), method.GetGenericArguments());
				}
				catch (ArgumentException)
				{
				}
				if (name.StartsWith("ldarg") && !name.StartsWith("ldarga"))
					stack.Add(index < args.Length ? args[index] : null);
				else if (name.StartsWith("ldloc") && !name.StartsWith("ldloca"))
					stack.Add(index < locals.Length ? locals[index] : null);
				else if (name.StartsWith("stloc") && index < locals.Length)
					locals[index] = pop();
				else if (name == "dup")
					stack.Add(stack.Count > 0 ? stack[stack.Count - 1] : null);
				else if (name.StartsWith("ldc.i4"))
					stack.Add(name == "ldc.i4.m1" ? -1 : operand == 1 ? (sbyte)il[at] : index);
				else if (name == "ldelem.ref")
				{
					object position = pop(), list = pop();
					if (list is System.Collections.IList && position is int)
						reader.Indexed(list, (int)position);
					stack.Add(null);
				}
				else if (name == "castclass" || name == "isinst" || name == "nop")
				{
				}
				else if (name == "ldfld" && member is FieldInfo field)
				{
					object holder = pop();
					holder = holder is Copy ? ((Copy)holder).Of : holder;
					object value;
					stack.Add(reader.Stored.TryGetValue(field, out value) ? value : field.DeclaringType.IsInstanceOfType(holder) ? field.GetValue(holder) : null);
				}
				else if (name == "stfld" && member is FieldInfo storedField)
				{
					reader.Stored[storedField] = pop();
					pop();
				}
				else if (name == "ldftn" || name == "ldvirtftn")
				{
					if (name == "ldvirtftn")
						pop();
					stack.Add(new Callback { Method = member as MethodInfo });
				}
				else if (member is MethodBase called && (name == "call" || name == "callvirt" || name == "newobj"))
				{
					ParameterInfo[] parameters = called.GetParameters();
					var given = new object[parameters.Length + (called.IsStatic || name == "newobj" ? 0 : 1)];
					for (int i = given.Length - 1; i >= 0; i--)
						given[i] = pop();
					object result = null;
					MethodInfo calledMethod = called as MethodInfo;
					if (name == "newobj")
					{
						if (typeof(Delegate).IsAssignableFrom(called.DeclaringType) && given.Length == 2 && given[1] is Callback made)
							result = new Callback { Target = given[0], Method = made.Method };
					}
					else if ((called.Name == "GetComponent" || called.Name == "GetComponentInChildren") && calledMethod.IsGenericMethod && given.Length >= 1)
					{
						Type type = calledMethod.GetGenericArguments()[0];
						object of = given[0] is Copy ? ((Copy)given[0]).Of : given[0];
						GameObject gameObject = of is Component ? ((Component)of).gameObject : of as GameObject;
						if (called.Name == "GetComponentInChildren" && gameObject != null)
							result = gameObject.GetComponentInChildren(type, true);
						if (called.Name == "GetComponent" || given[0] is Copy || given[0] is Children)
							result = result ?? reader.Take(given[0], type);
						else if (result == null && gameObject != null)
							maybes.Add((Maybe)(result = new Maybe { Holder = given[0], Type = type }));
					}
					else if ((called.Name == "op_Equality" || called.Name == "op_Inequality" || called.Name == "op_Implicit") && Array.Exists(given, g => g is Maybe))
						Array.ForEach(given, g => { if (g is Maybe) ((Maybe)g).Checked = true; });
					else if (called.Name == "get_Item" && given.Length == 2 && given[0] is System.Collections.IList && given[1] is int)
						reader.Indexed(given[0], (int)given[1]);
					else if ((called.Name == "GetEnumerator" || called.Name == "GetChild") && given[0] is Transform)
						result = new Children { Of = (Transform)given[0] };
					else if ((called.Name == "get_Current" || called.Name == "get_gameObject" || called.Name == "get_transform") && given[0] is Children)
						result = given[0];
					else if (called.Name == "get_gameObject" || called.Name == "get_transform")
					{
						object of = given[0] is Copy ? ((Copy)given[0]).Of : given[0];
						result = of is Component ? (called.Name == "get_gameObject" ? ((Component)of).gameObject : (object)((Component)of).transform)
							: of is GameObject ? (called.Name == "get_gameObject" ? of : ((GameObject)of).transform) : null;
						result = given[0] is Copy && (result != null || given[0] == Spawned) ? (given[0] == Spawned ? Spawned : new Copy { Of = result }) : result;
					}
					else if ((called.Name == "Instantiate" && given.Length > 0) || (called.Name == "AddChild" && called.IsStatic && parameters.Length == 2 && parameters[1].ParameterType == typeof(GameObject)))
					{
						object original = given[called.Name == "Instantiate" ? 0 : 1];
						if (!(original is Copy))
							reader.Copied(original);
						result = original is Copy ? original : new Copy { Of = original };
					}
					else if (called.Name == "Spawn" && called.DeclaringType == typeof(PathologicalGames.SpawnPool) && parameters[0].ParameterType == typeof(string))
						result = Spawned;
					else if (called.Name == "Invoke" && typeof(Delegate).IsAssignableFrom(called.DeclaringType) && given[0] is Callback invoked && invoked.Method != null)
					{
						var passed = new object[invoked.Method.GetParameters().Length + (invoked.Method.IsStatic ? 0 : 1)];
						if (passed.Length > 0)
							passed[0] = invoked.Target;
						Array.Copy(given, 1, passed, passed.Length - (given.Length - 1), Math.Min(given.Length - 1, passed.Length));
						Walk(invoked.Method, passed, reader, depth + 1);
					}
					else if (calledMethod != null && calledMethod.Module == method.Module
						&& Array.FindLastIndex(given, g => g is Callback || g is Component || g is GameObject || g is Copy) >= (called.IsStatic ? 0 : 1))
						Walk(calledMethod, given, reader, depth + 1);
					if (name == "newobj" || (calledMethod != null && calledMethod.ReturnType != typeof(void)))
						stack.Add(result);
				}
				else
				{
					string pops = op.StackBehaviourPop.ToString(), pushes = op.StackBehaviourPush.ToString();
					for (int i = pops == "Pop0" || pops == "Varpop" ? 0 : pops.Split('_').Length; i > 0; i--)
						if (pop() is Maybe tested && op.FlowControl == System.Reflection.Emit.FlowControl.Cond_Branch)
							tested.Checked = true;
					for (int i = pushes == "Push0" || pushes == "Varpush" ? 0 : pushes.Split('_').Length; i > 0; i--)
						stack.Add(null);
				}
				if (op.FlowControl == System.Reflection.Emit.FlowControl.Branch || op.FlowControl == System.Reflection.Emit.FlowControl.Cond_Branch)
				{
					int target = next + (operand == 1 ? (sbyte)il[at] : operand == 4 ? token : 0);
					if (operand != 0 && op.OperandType != System.Reflection.Emit.OperandType.InlineSwitch && !atBranch.ContainsKey(target))
						atBranch[target] = new List<object>(stack);
				}
				if (op.FlowControl == System.Reflection.Emit.FlowControl.Branch || op.FlowControl == System.Reflection.Emit.FlowControl.Return || op.FlowControl == System.Reflection.Emit.FlowControl.Throw)
				{
					List<object> kept;
					stack = atBranch.TryGetValue(next, out kept) ? new List<object>(kept) : new List<object>();
				}
				at = next;
			}
			foreach (Maybe maybe in maybes)
				if (!maybe.Checked)
					reader.Take(maybe.Holder, maybe.Type);
		}

		private static bool Takeable(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters && !IsSingleton(type);
		}

		// The child's component of that type (added and set up if it has none).
		private static Component Part(GameObject child, Type type, int depth)
		{
			Component part = child.GetComponent(type);
			if (part == null)
			{
				// A part with tagged members of its own binds them in its own object, as the assembler of its prefab does.
				if (!typeof(UIScreen).IsAssignableFrom(type) && child.GetComponent<UIScreen>() == null && child.GetComponent<RagTagCollection>() == null && Tagged(type))
					child.AddComponent<RagTagAssembler>();
				Component[] before = child.GetComponents<Component>();
				part = child.AddComponent(type);
				// The components it requires come with it, set up the same way.
				foreach (MonoBehaviour added in child.GetComponents<MonoBehaviour>())
					if (added != part && depth < 5 && Array.IndexOf(before, added) < 0)
						Wire(added, depth + 1);
				if (depth < 5)
					Wire(part, depth + 1);
				// A progress bar (or slider) in a prefab lays its fill sprite on its background sprite; a slider's thumb, dragged, has a collider.
				UIProgressBar bar = part as UIProgressBar;
				if (bar != null)
				{
					bar.foregroundWidget = (UIWidget)Part(Child(bar, "Foreground", false), typeof(UISprite), depth);
					bar.backgroundWidget = (UIWidget)Part(Child(bar, "Background", false), typeof(UISprite), depth);
					if (bar is UISlider)
						bar.thumb = Child(bar, "Thumb", false).AddComponent<BoxCollider>().transform;
				}
			}
			return part;
		}

		private static bool IsSingleton(Type type)
		{
			for (; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Singleton<>))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The project's asset at a path that nothing lists: a prefab of the game's class that the path's last name names,
		/// set up as its file would set it; else art (a model, an effect, a texture, a sound) as a blank placeholder. Data
		/// (text assets, scriptable objects) is not made up.
		/// </summary>
		private static UnityEngine.Object Unlisted(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				string className;
				Type component = GameType(PrefabClasses.TryGetValue(name, out className) ? className : name)
					?? Array.Find(typeof(GameLoader).Assembly.GetTypes(), t => t.Name == name && typeof(UIScreen).IsAssignableFrom(t));
				var components = new List<Type>();
				if (component != null && typeof(MonoBehaviour).IsAssignableFrom(component) && !component.IsAbstract)
					components.Add(component);
				// A prefab that a pool spawns also holds what its spawner takes from the instance.
				foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace().GetFrames())
				{
					if (frame.GetMethod() is MethodInfo spawner && spawner.Module == typeof(GameLoader).Module)
					{
						Walk(spawner, new object[spawner.GetParameters().Length + 1], new Reader
						{
							Take = (holder, taken) =>
							{
								if (holder == Spawned && Takeable(taken) && !components.Exists(taken.IsAssignableFrom))
									components.Add(taken);
								return null;
							}
						}, 0);
						break;
					}
				}
				if (components.Count > 0)
					return MakePrefab(name, components.ToArray());
				GameObject map = WorldMap(name);
				if (map != null)
					return map;
				if (type != typeof(GameObject))
					return null;
				GameObject plain = UnityEngine.StandIn.Assets.NewPrefab(name);
				AddChildren(plain.transform, name, 0);
				return plain;
			}
			if (typeof(TextAsset).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			var blank = (UnityEngine.Object)Activator.CreateInstance(type);
			blank.name = name;
			return blank;
		}

		// A world's map (the world's mapAsset, an engine prefab this project does not hold), as its file would make it: the
		// map controller with its camera, shaders, time of day and location manager over a node for each of the world's locations,
		// numbered by its locator and named as the data names it, which a tap reaches (OnClick).
		private static GameObject WorldMap(string name)
		{
			Lornetro.SimWorldDefinition world = GameLoader.DataManager == null ? null : System.Linq.Enumerable.FirstOrDefault(
				System.Linq.Enumerable.OfType<Lornetro.SimWorldDefinition>(GameLoader.DataManager.GetAllTunableObjectsOfType(Lornetro.SimDataTypes.World).Values), w => w.mapAsset == name);
			if (world == null)
				return null;
			GameObject map = UnityEngine.StandIn.Assets.NewPrefab(name);
			GameObject camera = new GameObject("MapCamera");
			camera.transform.SetParent(map.transform, false);
			camera.AddComponent<UICamera>();
			Part(camera, typeof(MapCamera), 0);
			Part(map, typeof(BlackShaderManager), 0);
			Part(new GameObject("TimePeriod"), typeof(SetVisibleByTimePeriod), 0).transform.SetParent(map.transform, false);
			foreach (Lornetro.SimWorldDifficultyDefinition difficulty in world.Difficulties)
			{
				foreach (Lornetro.SimLocationDefinition location in difficulty.Locations)
				{
					GameObject node = new GameObject(location.name);
					node.transform.SetParent(map.transform, false);
					node.AddComponent<BoxCollider>();
					node.AddComponent<Animator>();
					Part(node, typeof(Location), 0);
					typeof(Location).GetField("locatorNumber", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(node.GetComponent<Location>(), location.locator);
				}
			}
			Part(map, typeof(LocationManager), 0);
			// Its controller finds its camera among the map's objects.
			map.AddComponent<MapController>();
			return map;
		}

		// A prefab: an object outside the scene, set up as its asset file would set it.
		internal static GameObject MakePrefab(string path, params Type[] components)
		{
			GameObject gameObject = UnityEngine.StandIn.Assets.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
			foreach (Type type in components)
				Part(gameObject, type, -1);
			// A script's decorators are those its object holds.
			foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
			{
				FieldInfo decorators = script.GetType().GetField("decorators");
				if (decorators != null && decorators.FieldType == typeof(List<UIDecorator>))
					decorators.SetValue(script, new List<UIDecorator>(gameObject.GetComponents<UIDecorator>()));
			}
			// Its audio sources hold their sounds (blank clips, as the music's), played when the game plays them.
			foreach (AudioSource source in gameObject.GetComponentsInChildren<AudioSource>(true))
			{
				source.clip = new AudioClip { name = source.name, length = 1f };
				source.playOnAwake = false;
			}
			// A prefab's data context (UserDefContext...) shows its data in labels, one for each thing its label setter
			// (SetLabelFromUserDef...) shows.
			foreach (MonoBehaviour context in gameObject.GetComponents<MonoBehaviour>())
			{
				string data = context.GetType().Name;
				Type setter = data.EndsWith("Context") ? GameType("SetLabelFrom" + data.Substring(0, data.Length - "Context".Length)) : null;
				FieldInfo shown = setter == null ? null : Array.Find(setter.GetFields(), f => f.FieldType.IsEnum && f.DeclaringType == setter);
				if (shown != null)
					foreach (object value in Enum.GetValues(shown.FieldType))
					{
						GameObject label = Child(gameObject.transform, data.Substring(0, data.Length - "Context".Length) + "_" + value, false);
						label.AddComponent<UILabel>();
						shown.SetValue(Part(label, setter, 1), value);
					}
			}
			return gameObject;
		}

		// The prefab a field names: one asset for the field (its scripts' prefabs share it), set up as a prefab of its own.
		private static readonly Dictionary<FieldInfo, GameObject> FieldPrefabs = new Dictionary<FieldInfo, GameObject>();

		private static GameObject FieldPrefab(FieldInfo field, string name)
		{
			GameObject prefab;
			if (!FieldPrefabs.TryGetValue(field, out prefab) || prefab == null)
				FieldPrefabs[field] = prefab = UnityEngine.StandIn.Assets.NewPrefab(name);
			return prefab;
		}

		private static bool Tagged(Type type)
		{
			for (; type != null && type.Assembly == typeof(GameLoader).Assembly; type = type.BaseType)
				foreach (MemberInfo member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (member.IsDefined(typeof(RagTagAttribute)) || member.IsDefined(typeof(RagTagButtonAttribute)) || member.IsDefined(typeof(RagTagEventAttribute)))
						return true;
			return false;
		}

		// The component's child of that name (made if it has none), tagged with it where a tag finds it.
		private static GameObject Child(Component parent, string name, bool tagged)
		{
			Transform found = parent.transform.Find(name);
			GameObject child = found != null ? found.gameObject : new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			if (tagged && child.GetComponent<RagTag>() == null)
				RagTag.Add(child, name);
			return child;
		}

		// Frames keep to the clock, as on a device: downloads and calls run on their own threads meanwhile.
		private static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
		private static int frames;

		/// <summary>Runs one frame once its time on the clock has come.</summary>
		public static void Frame()
		{
			clock.Start();
			int ahead = (int)(++frames * FrameLoop.FrameTime * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				System.Threading.Thread.Sleep(ahead);
			FrameLoop.Step();
		}

		/// <summary>Runs frames until the landing screen is ready to start the game, a script fails, or maxFrames pass.</summary>
		public static bool Run(int maxFrames)
		{
			Type landingScreen = GameType("LandingScreen");
			for (int i = 0; i < maxFrames && !FrameLoop.QuitRequested; i++)
			{
				if (FrameLoop.Exceptions.Count > 0 || IsLandingReady(landingScreen))
					break;
				Frame();
			}
			return IsLandingReady(landingScreen) && FrameLoop.Exceptions.Count == 0;
		}

		// Ready when the landing screen shows its start button: the boot, login and start call are done; or when it has
		// started the game itself (a player past the mandatory tutorials goes on without a tap).
		private static bool IsLandingReady(Type landingScreen)
		{
			LandingScreen screen = LandingScreen.Instance;
			GameObject startButton = screen != null
				? (GameObject)typeof(LandingScreen).GetField("startBtnGO", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)
				: null;
			bool started = screen != null && (bool)typeof(LandingScreen).GetField("gameAlreadyStarted", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
			return GameLoader.isComplete && (started || startButton != null && startButton.activeInHierarchy);
		}
	}
}
