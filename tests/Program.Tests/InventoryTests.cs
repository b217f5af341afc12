using blackcomb.client.services;
using blackcomb.client.services.inventory;
using blackcomb.client.services.match;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using blackcomb.common.versioning;
using Lornetro;
using online.client.cache;
using online.client.services.itemtx;
using online.common.services.itemtx;
using Xunit;

namespace Program.Tests
{
	public class InventoryTests
	{
		const int FragmentId = SimDataDefinition.fragmentBaseValue + 1;
		const int ChickenId = SimDataDefinition.characterBaseValue + 5;

		// The game's start as the login flow takes it: the player's items into the item cache.
		static ItemTxClient Started(StandInGame game)
		{
			BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
			game.Client.PlayerClient.Update(start.player);
			game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
			return game.Client.ItemTxClient;
		}

		[Fact]
		public void FragmentsAreClaimedIntoTheirCharacterUntilTooFewAreLeft()
		{
			using (StandInGame game = new StandInGame())
			{
				ScreenManager.ResetStaticVariables();
				Singleton<FragmentsManager>.Destroy();
				GameLoader.DataManager = game.Server.Data;
				game.Server.Player.Items.Find(i => i.itemDef_id == FragmentId).quantity = 25;
				ItemTxClient items = Started(game);
				Assert.Equal(25, items.GetItemDefQuantity(FragmentId));

				int claimed = 0, refused = 0;
				for (int i = 0; i < 3; i++)
				{
					FragmentViewModel model = new FragmentViewModel(items.GetFirstItemInstanceFromItemDefId(FragmentId));
					Singleton<FragmentsManager>.Instance.ClaimItemFromFragments(model, model.ItemDTO.quantity, 10, (resp, m) => claimed++, () => refused++);
					StandInGame.RunUntil(() => claimed + refused == i + 1);
				}

				Assert.Equal(2, claimed);
				Assert.Equal(1, refused);
				Assert.Equal(5, items.GetItemDefQuantity(FragmentId));
				Assert.Equal(2, items.GetItemDefQuantity(ChickenId));
				Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen());
			}
		}

		const long Gold = 3002;
		const long Backpack = 1;

		[Fact]
		public void SlotExpansionIsPaidOnTheServerAndUndoneWhenTheServerRefusesIt()
		{
			using (StandInGame game = new StandInGame())
			{
				ItemTxClient items = Started(game);
				BlackcombItemTxClient inventory = game.Client.InventoryClient;
				inventory.SimDataManager = game.Server.Data;
				int limit = items.GetExpandedSequenceLimit(Backpack);

				// The data's first expansion of the characters' slot: five more for 500 gold.
				inventory.BeginInventoryManagement();
				Assert.True(inventory.ExpandSlot(Backpack, Gold));
				Assert.Equal(1500, items.GetItemDefQuantity(Gold));
				BlackcombItemTxUpdateResponse saved = StandInGame.Run(inventory.EndInventoryManagement());
				Assert.Equal(ItemTxResultCodes.OK, saved.Result);
				Assert.Equal(1500, game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity);
				Assert.Equal(5, inventory.GetAddedSlotExpansionLimit(Backpack));
				Assert.Equal(limit + 5, items.GetExpandedSequenceLimit(Backpack));

				// The second (to ten, for 1000 gold) with too little gold on the server.
				game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity = 900;
				inventory.BeginInventoryManagement();
				Assert.True(inventory.ExpandSlot(Backpack, Gold));
				Assert.Equal(10, inventory.GetAddedSlotExpansionLimit(Backpack));
				BlackcombItemTxUpdateResponse refused = StandInGame.Run(inventory.EndInventoryManagement());
				Assert.Equal(ItemTxResultCodes.FAILED_INV__NO_ITEMS, refused.Result);
				Assert.Contains(ItemTxResultCodes.FAILED_INV__NO_ITEMS, inventory.Error);
				Assert.Equal(1500, items.GetItemDefQuantity(Gold));
				Assert.Equal(5, inventory.GetAddedSlotExpansionLimit(Backpack));
				Assert.Equal(900, game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity);

				// Leaving with nothing to send is answered OK without the server.
				inventory.BeginInventoryManagement();
				Assert.Equal(ItemTxResultCodes.OK, StandInGame.Run(inventory.EndInventoryManagement()).Result);
			}
		}

		const int RabbitId = SimDataDefinition.characterBaseValue + 2;
		const int EchoXpId = 110000001, EchoEvolveId = 110000002;

		[Fact]
		public void RabbitFedToItsTiersTopLevelEvolvesIntoItsRecipesResultOnTheServerAsOnTheClient()
		{
			using (StandInGame game = new StandInGame())
			{
				ItemTxClient items = Started(game);
				BlackcombItemTxClient inventory = game.Client.InventoryClient;
				inventory.SimDataManager = game.Server.Data;
				BlackDataVersionProvider versions = new BlackDataVersionProvider("");
				ItemInstanceDTO rabbit = items.GetFirstItemInstanceFromItemDefId(RabbitId);
				ItemTxCommandPowerUp.ItemReference[] echoes = { new ItemTxCommandPowerUp.ItemReference { ReferenceID = EchoXpId, Quantity = 2, ItemInstanceId = items.GetFirstItemInstanceFromItemDefId(EchoXpId).id } };

				// Two echoes of experience are worth 200 xp: the rabbit reaches its tier's top level (4, at 180 xp) and evolves in
				// the same visit.
				inventory.BeginInventoryManagement();
				Assert.True(inventory.PowerUpCharacter(rabbit.id, 1, echoes, new System.Collections.Generic.Dictionary<SimAbilityIndex, int>(), versions));
				Assert.Equal(4, items.GetItemInstanceByItemId(rabbit.id).level);
				ItemInstanceDTO evolved;
				Assert.True(inventory.EvolveItem(rabbit.id, out evolved));
				Assert.Equal(ItemTxResultCodes.OK, StandInGame.Run(inventory.EndInventoryManagement()).Result);
				Assert.Equal(1, game.Server.Player.Items.Find(i => i.itemDef_id == EchoXpId).quantity);

				// The evolved rabbit starts its new tier at level 1, with no experience, on the server as on the client.
				foreach (ItemInstanceDTO side in new[] { items.GetItemInstanceByItemId(rabbit.id), game.Server.Player.Items.Find(i => i.id == rabbit.id) })
				{
					Assert.Equal(SimDataDefinition.characterBaseValue + 9, side.itemDef_id);
					Assert.Equal(1, side.level);
					Assert.Equal("0", MetaHelper.ReadMetaValue(MetaHelper.GetMetaMap(side), ExperienceMetaTags.LEVEL_META_CLAZZ));
				}
				Assert.Equal(0, items.GetItemDefQuantity(EchoEvolveId));
				Assert.DoesNotContain(game.Server.Player.Items, i => i.itemDef_id == EchoEvolveId);
				Assert.Equal(items.GetItemDefQuantity(Gold), game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity);
			}
		}

		[Fact]
		public void SoldCharacterLeavesAndPaysItsSellLootOnTheServerAsOnTheClient()
		{
			using (StandInGame game = new StandInGame())
			{
				ItemTxClient items = Started(game);
				BlackcombItemTxClient inventory = game.Client.InventoryClient;
				inventory.SimDataManager = game.Server.Data;
				long turtle = items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.characterBaseValue + 4).id;
				int gold = items.GetItemDefQuantity(Gold);

				inventory.BeginInventoryManagement();
				Assert.True(inventory.SellItem(turtle, 1, new blackcomb.common.versioning.BlackDataVersionProvider("")));
				Assert.Equal(ItemTxResultCodes.OK, StandInGame.Run(inventory.EndInventoryManagement()).Result);

				Assert.Null(items.GetItemInstanceByItemId(turtle));
				Assert.DoesNotContain(game.Server.Player.Items, i => i.id == turtle);
				Assert.True(items.GetItemDefQuantity(Gold) > gold);
				Assert.Equal(items.GetItemDefQuantity(Gold), game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity);
			}
		}

		// A sacrifice slot (the inventory's sacrifice) that is emptied gives its character's view back to the UI pool,
		// which shows the next character chosen in the same view.
		[Fact]
		public void EmptiedSacrificeSlotGivesItsCharacterViewBackToThePoolForTheNext()
		{
			using (StandInGame game = new StandInGame())
			{
				ItemTxClient items = Started(game);
				GameLoader.DataManager = game.Server.Data;
				// The asset loading as GameLoader starts it, and the prefabs as the start makes them.
				Lornetro.BlackLoadingAirLocks.Instance.Initialize();
				Lornetro.BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
				game.UsePrefabsOfTheStart();
				CharacterSlot slot = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("CharacterSlot")).GetComponent<CharacterSlot>();
				PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["Ui"];
				int spawned = pool.Count;

				slot.Model = new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(items.GetFirstItemInstanceFromItemDefId(RabbitId)));
				UnityEngine.Transform rabbitView = pool[spawned];
				slot.Reset();
				UnityEngine.StandIn.FrameLoop.Step();
				slot.Model = new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.characterBaseValue + 4)));

				Assert.Equal(spawned + 1, pool.Count);
				Assert.Same(rabbitView, pool[spawned]);
				Assert.Same(slot.transform, rabbitView.parent);
			}
		}

		// An ally's costume tab shows the costume panel, and the next tab or character chosen hides it again.
		[Fact]
		public void CostumePanelShowsOnItsTabAloneAndHidesWhenAnotherIsChosen()
		{
			using (StandInGame game = new StandInGame())
			{
				try
				{
					ItemTxClient items = Started(game);
					GameLoader.DataManager = game.Server.Data;
					ServiceLocator.Unregister<BlackcombTutorialManager>();
					ServiceLocator.Register(new UnityEngine.GameObject("tutorial").AddComponent<BlackcombTutorialManager>());
					game.UsePrefabsOfTheStart();
					InventoryCharacterPanel panel = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("InventoryCharacterPanel")).GetComponent<InventoryCharacterPanel>();
					UnityEngine.GameObject costumes = panel.GetComponentInChildren<CostumePanel>(true).gameObject;

					panel.Configure(new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(items.GetFirstItemInstanceFromItemDefId(RabbitId))));
					panel.OnClickCostumes();
					Assert.True(costumes.activeSelf);
					panel.OnClickStats();
					Assert.False(costumes.activeSelf);

					// The hero, who wears no costume, chosen while the costume tab shows: the stats tab shows instead.
					panel.OnClickCostumes();
					panel.Configure(new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.characterBaseValue + 1))));
					Assert.Equal(InventoryCharacterPanel.State.STATS, panel.CurrentState);
					Assert.False(costumes.activeSelf);
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
				}
			}
		}

		// The power-up's feeder counts from the lowest value it is given: its slider's ends are that value and the highest,
		// and each step of it, a tap on its buttons, is one.
		[Fact]
		public void FeederCountsFromItsLowestValueToItsHighest()
		{
			using (StandInGame game = new StandInGame())
			{
				game.UsePrefabsOfTheStart();
				ScrollableFeederCounterWidget feeder = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("ScrollableFeederCounterWidget")).GetComponent<ScrollableFeederCounterWidget>();
				long count = -1;
				feeder.OnValueChanged += value => count = value;

				feeder.Configure("Echo", 5, 2, 4);
				Assert.Equal(4, count);
				feeder.OnAdd();
				Assert.Equal(5, count);
				feeder.OnSubstract();
				feeder.OnSubstract();
				feeder.OnSubstract();
				Assert.Equal(2, count);
			}
		}

		// The battle's damage kicker as the start makes it, its counting label set to begin from a tenth of its value: the
		// kickers give it 1000 and it counts up from 900.
		[Fact]
		public void DamageKickerCountingFromAFractionOfItsValueBeginsAtTheValueLessThatFraction()
		{
			UnityEngine.StandIn.FrameLoop.Reset();
			UnityEngine.Transform prefab = (UnityEngine.Transform)typeof(Start.GameplayScene).GetMethod("Kicker", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { "damageLabelPrefab", true });
			prefab.GetComponentInChildren<BlackCountingLabel>(true).countBeginFromFractionOfValue = 0.1f;
			BlackCountingLabel counter = UnityEngine.Object.Instantiate(prefab).GetComponentInChildren<BlackCountingLabel>();

			counter.SetCountLabelPrefixSuffix("", "");
			counter.targetLabel.text = "1000";
			UnityEngine.StandIn.FrameLoop.Step();

			Assert.Equal("900", counter.GetComponent<UILabel>().text);
		}

		// The views of a character the player does not own (an instance no longer in the inventory, a character never won)
		// show it as not maxed and with no experience.
		[Fact]
		public void CharacterViewsShowACharacterNotOwnedAsNotMaxedAndWithNoXp()
		{
			using (StandInGame game = new StandInGame())
			{
				Started(game);
				GameLoader.DataManager = game.Server.Data;
				UnityEngine.GameObject cell = new UnityEngine.GameObject("Cell");
				CharacterInstContext context = cell.AddComponent<CharacterInstContext>();
				UnityEngine.GameObject maxedStars = new UnityEngine.GameObject("MaxedStars"), stars = new UnityEngine.GameObject("Stars");
				UnityEngine.GameObject view = new UnityEngine.GameObject("View");
				view.SetActive(false);
				view.transform.SetParent(cell.transform, false);
				SetActiveFromCharacterMaxLevelStars maxed = view.AddComponent<SetActiveFromCharacterMaxLevelStars>();
				maxed.activeIfMaxed.Add(maxedStars);
				maxed.inactiveIfMaxed.Add(stars);
				view.SetActive(true);
				maxedStars.SetActive(true);
				stars.SetActive(false);

				context.InstanceDTO = new ItemInstanceDTO { id = -1, itemDef_id = RabbitId, level = 1 };
				context.Data = game.Server.Data.GetTunableObjectOfType(SimDataTypes.Characters, RabbitId) as SimCharacterDefinition;
				Assert.False(maxedStars.activeSelf);
				Assert.True(stars.activeSelf);

				// The chicken, which a new player has not won yet.
				CharacterDefContext defContext = new UnityEngine.GameObject("DefCell").AddComponent<CharacterDefContext>();
				UIProgressBar bar = XpBar(defContext);
				bar.value = 1f;
				defContext.Data = game.Server.Data.GetTunableObjectOfType(SimDataTypes.Characters, ChickenId) as SimCharacterDefinition;
				Assert.Equal(0f, bar.value);
			}
		}

		// A character's xp bar in a cell that holds the character's data.
		static UIProgressBar XpBar(CharacterDefContext context)
		{
			UnityEngine.GameObject view = new UnityEngine.GameObject("Bar");
			view.SetActive(false);
			view.transform.SetParent(context.transform, false);
			UIProgressBar bar = view.AddComponent<UIProgressBar>();
			view.AddComponent<SetProgressFromCharacterXp>();
			view.SetActive(true);
			return bar;
		}

		// The xp bar of a character the player owns shows how far its experience (as the power-up and the matches keep it)
		// has come from its level's start to the next level's.
		[Fact]
		public void XpBarShowsTheCharactersXpWithinItsLevel()
		{
			using (StandInGame game = new StandInGame())
			{
				GameLoader.DataManager = game.Server.Data;
				System.Func<SimCharacterDefinition, int[]> curveOf = character => ((SimGrowthCurveDefinition)game.Server.Data.GetAllTunableObjectsOfType(SimDataTypes.CharacterRankData, 1)[character.starLevel]).Data;
				System.Action<ItemInstanceDTO, int> setXp = (item, xp) =>
				{
					System.Collections.Generic.Dictionary<string, string> meta = MetaHelper.GetMetaMap(item);
					meta[blackcomb.client.services.match.ExperienceMetaTags.LEVEL_META_CLAZZ] = xp.ToString();
					item.meta = common.x.tinyjson.JSON.Dump(meta, common.x.tinyjson.EncodeOptions.NoTypeHints);
				};
				SimCharacterDefinition rabbit = game.Server.Data.GetTunableObjectOfType(SimDataTypes.Characters, RabbitId) as SimCharacterDefinition;
				int[] curve = curveOf(rabbit);
				ItemInstanceDTO owned = game.Server.Player.Items.Find(i => i.itemDef_id == RabbitId);
				setXp(owned, curve[owned.level - 1] + (curve[owned.level] - curve[owned.level - 1]) / 4);
				SimCharacterDefinition turtle = game.Server.Data.GetTunableObjectOfType(SimDataTypes.Characters, SimDataDefinition.characterBaseValue + 4) as SimCharacterDefinition;
				ItemInstanceDTO maxed = game.Server.Player.Items.Find(i => i.itemDef_id == turtle.id);
				maxed.level = turtle.MaxLevel;
				setXp(maxed, curveOf(turtle)[turtle.MaxLevel - 1]);
				Started(game);
				CharacterDefContext context = new UnityEngine.GameObject("Cell").AddComponent<CharacterDefContext>();
				UIProgressBar bar = XpBar(context);

				context.Data = rabbit;
				Assert.Equal(0.25f, bar.value, 2);

				// The turtle, at its tier's top level, where its experience stops: the bar is full.
				context.Data = turtle;
				Assert.Equal(1f, bar.value);
			}
		}

		// The secret location's map, a loot reward, reads its own description as it reads its own name.
		[Fact]
		public void SecretLocationItemReadsItsOwnDescription()
		{
			ItemViewModel map = new ItemViewModel(new SimItemDefinition(SimDataTypes.ResourceType) { id = -5, name = "ProgressionItemSecretLocation" }, SimLootType.ProgressionItemSecretLocation);

			Assert.Equal(TalviNia.LocManager.Instance.GetLocString("UIText_SecretLocationItemDescription"), map.Description);
		}
	}
}
