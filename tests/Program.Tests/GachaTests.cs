/*
 * Tests gacha openings through BlackcombItemTxClient. Inventory builds the item, player and
 * challenge clients over data from ServerData.Load and caches a start response made from its own
 * item definitions and the given instances. A single OpenGacha evaluates the loot table on the
 * client, spends the ticket and its gold, and adds the loot to the cache at once. Between
 * BeginGachaManagement and EndGachaManagement the openings are sent together as one blackcombGacha
 * request, and a refused request restores the cache. The last test drives the loot evaluator over
 * every roll value with FixedRoll to count the picks of each edge.
 */
using System.Collections.Generic;
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.client.services.challenges;
using blackcomb.client.services.inventory;
using blackcomb.common.random;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using blackcomb.common.services.players;
using blackcomb.common.versioning;
using common.x.tinyjson;
using Lornetro;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.itemtx;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	// A player's inventory as the item client holds it after the server's start call, over the shipped data.
	internal sealed class Inventory
	{
		public const long Gold = 3002;
		public readonly SimDataManager data = ServerData.Load();
		public readonly ItemTxClient items;
		public readonly BlackcombPlayerClient player = new BlackcombPlayerClient(null);
		public readonly BlackcombItemTxClient client;
		public readonly IDataVersionProvider versions = new BlackDataVersionProvider("");
		/// <summary>
		/// Gold is defined by default as stackable, so every inventory can pay gold costs without a
		/// Define call.
		/// </summary>
		readonly List<ItemDefDTO> defs = new List<ItemDefDTO> { new ItemDefDTO { id = Gold, isStackable = true, maxQuantity = 999999 } };
		readonly List<ItemDef_itemDefTagDTO> tags = new List<ItemDef_itemDefTagDTO>();

		public Inventory(RequestFactory factory = null)
		{
			// The factory is null unless a test passes one, as the refused-opening test does with
			// OneCall.
			items = new ItemTxClient(factory, null, null);
			BlackcombInGameNotificationsClient notifications = new BlackcombInGameNotificationsClient(items);
			player.Update(new BlackcombPlayerDTO { level = 1, partyDTO = new BlackcombPartyDTO() });
			// SimDataManager is set to the loaded data so OpenGacha finds loot tables such as
			// gacha_key there.
			client = new BlackcombItemTxClient(factory, items, player, notifications, new ChallengesClient(factory, items, notifications)) { SimDataManager = data };
		}

		// The server's definition of one of the shipped items: whether it stacks, and its tag.
		public void Define(long id, bool stackable, long tag)
		{
			defs.Add(new ItemDefDTO { id = id, isStackable = stackable, maxQuantity = 999999 });
			// Each Define adds both an item definition and its tag link.
			tags.Add(new ItemDef_itemDefTagDTO { itemDef_id = id, itemDefTag_id = tag });
		}

		public void Start(params ItemInstanceDTO[] owned)
		{
			// ToArray copies the definitions at this moment, so every Define must come before
			// Start.
			items.CacheItemTxData(new StartItemTxSystemResponse
			{
				itemDefs = defs.ToArray(),
				itemDef_itemDefTags = tags.ToArray(),
				userItemInstances = owned,
			});
		}
	}

	public class GachaTests
	{
		// The bronze key: its loot value (50) at a gold ratio of 2 costs 100 gold, and it opens the table gacha_key.
		const int TicketId = 120000001;
		const int TalismanId = 60000002;
		// The ticket's roll sequence, under the key OpenGacha reads it from.
		const string RollSequenceKey = "d459bcea-128f-4b24-abfb-37ce29ec2629";

		[Fact]
		public void OpeningATicketAwardsItsLootAndSpendsTheTicketAndItsGold()
		{
			Inventory inventory = new Inventory();
			inventory.Define(TicketId, true, 7);
			inventory.Define(TalismanId, false, 3);
			// The ticket stacks (quantity 2), and its meta JSON stores roll sequence "0" under
			// RollSequenceKey.
			ItemInstanceDTO ticket = new ItemInstanceDTO { id = 10, itemDef_id = TicketId, quantity = 2, itemSlot_id = 2001, itemSlotSequence = 10,
				meta = "{\"" + RollSequenceKey + "\":\"0\"}" };
			ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 130, itemSlot_id = 2001, itemSlotSequence = 2 };
			inventory.Start(ticket, gold);

			List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>();
			// The count 1 opens one ticket; results are appended to outputs.
			Assert.True(inventory.client.OpenGacha(ticket, "gacha_key", 1, outputs, inventory.versions));

			LootTableEvaluatorOutput.Item loot = Assert.Single(Assert.Single(outputs).Items);
			Assert.Equal(SimLootType.Talisman, loot.Type);
			Assert.Equal(TalismanId, loot.ReferenceID);
			Assert.Equal(1, ticket.quantity);
			// Worked number: 130 gold minus the 100-gold cost leaves 30, and the ticket goes from
			// 2 to 1.
			Assert.Equal(30, gold.quantity);
			ItemInstanceDTO charm = Assert.Single(inventory.items.userItemInstanceCache.Values, i => i.itemDef_id == TalismanId);
			// The awarded talisman is a new cache instance in item slot 1003.
			Assert.Equal(1003, charm.itemSlot_id);

			// A second opening costs 100 gold more than is left: nothing is taken.
			Assert.False(inventory.client.OpenGacha(ticket, "gacha_key", 1, outputs, inventory.versions));
			Assert.Equal(1, ticket.quantity);
			Assert.Equal(30, gold.quantity);
		}
	
		[Fact]
		public void OpeningTheServerRefusesIsRolledBack()
		{
			// OneCall answers the one request it receives with status 500 and an empty JSON body.
			using (OneCall server = new OneCall(500, "{}"))
			{
				Inventory inventory = new Inventory(server.Factory());
				inventory.Define(TicketId, true, 7);
				inventory.Define(TalismanId, false, 3);
				// The table can also yield 60000001 (see the weight test), so it is defined as a
				// known item as well.
				inventory.Define(60000001, false, 3);
				ItemInstanceDTO ticket = new ItemInstanceDTO { id = 10, itemDef_id = TicketId, quantity = 2, itemSlot_id = 2001, itemSlotSequence = 10,
					meta = "{\"" + RollSequenceKey + "\":\"4\"}" };
				ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 130, itemSlot_id = 2001, itemSlotSequence = 2 };
				inventory.Start(ticket, gold);

				inventory.client.BeginGachaManagement();
				List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>();
				Assert.True(inventory.client.OpenGacha(ticket, "gacha_key", 1, outputs, inventory.versions));
				// Three cache entries: the ticket, the gold and the loot just added.
				Assert.Equal(3, inventory.items.userItemInstanceCache.Count);
				server.Run(inventory.client.EndGachaManagement().Execute(10f));

				Assert.Equal("/blackcomb-backend-service/blackcombGacha", server.path);
				BlackcombGachaRequest sent = JSON.Load(server.body).Make<BlackcombGachaRequest>();
				GachaTicketDTO opened = Assert.Single(sent.tickets);
				Assert.Equal(ticket.id, opened.ItemInstanceId);
				// The roll sequence sent is 4, read from the ticket's meta.
				Assert.Equal(4, opened.RollSequence);

				Assert.NotEmpty(inventory.client.Error);
				Assert.Equal(2, inventory.items.GetItemInstanceByItemId(ticket.id).quantity);
				Assert.Equal(130, inventory.items.GetItemInstanceByItemId(gold.id).quantity);
				// After the 500 answer the ticket is back at 2, the gold at 130, and the loot is
				// removed, leaving two entries.
				Assert.Equal(2, inventory.items.userItemInstanceCache.Count);
			}
		}

		[Fact]
		public void KeyOpenedOnTheClientIsReplayedOnTheServerWithTheSameLoot()
		{
			using (StandInGame game = new StandInGame())
			{
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new online.client.cache.DateTimeProvider() }));
				ItemTxClient items = game.Client.ItemTxClient;
				items.CacheItemTxData(start.startItemTxResponse);
				game.Client.PlayerClient.Update(start.player);
				BlackcombItemTxClient client = game.Client.InventoryClient;
				client.SimDataManager = game.Server.Data;
				// The first key instance of item def keysBaseValue + 1 from the start response.
				ItemInstanceDTO key = items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.keysBaseValue + 1);

				client.BeginGachaManagement();
				List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>();
				Assert.True(client.OpenGacha(key, null, 1, outputs, new BlackDataVersionProvider("")));
				Assert.Equal(BlackcombGachaResponse.EBlackcombGachaResult.SUCCESS, StandInGame.Run(client.EndGachaManagement()).gachaResult);

				long won = Assert.Single(Assert.Single(outputs).Items).ReferenceID;
				Assert.Null(items.GetItemInstanceByItemId(key.id));
				Assert.DoesNotContain(game.Server.Player.Items, i => i.id == key.id);
				// The server's instances of the won item must have the same ids as the client's;
				// when the client holds none, the right side is null and the comparison fails.
				Assert.Equal(game.Server.Player.Items.FindAll(i => i.itemDef_id == won).ConvertAll(i => i.id), items.GetItemInstancesFromItemDefId(won, out List<ItemInstanceDTO> mine) ? mine.ConvertAll(i => i.id) : null);
			}
		}

		[Fact]
		public void TicketWhoseLootNamesAnUnknownItemIsNotSpent()
		{
			Inventory inventory = new Inventory();
			inventory.Define(TicketId, true, 7);
			// All three reference ids of gacha_key are replaced with one id no item uses, so any
			// roll names an unknown item.
			inventory.data.GetLootTable("gacha_key").typeReferenceIds = new[] { TalismanId + 99, TalismanId + 99, TalismanId + 99 };
			ItemInstanceDTO ticket = new ItemInstanceDTO { id = 10, itemDef_id = TicketId, quantity = 1, itemSlot_id = 2001, itemSlotSequence = 10,
				meta = "{\"" + RollSequenceKey + "\":\"3\"}" };
			ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 180, itemSlot_id = 2001, itemSlotSequence = 2 };
			inventory.Start(ticket, gold);

			LootTableEvaluatorOutput output;
			// This overload returns a single output; a false result must leave the ticket, the
			// gold and the cache untouched.
			Assert.False(inventory.client.OpenGacha(ticket, "gacha_key", out output, inventory.versions));

			Assert.Equal(LootTableEvaluationResult.FailureReferenceNotFound, output.Result);
			Assert.Equal(1, ticket.quantity);
			Assert.Equal(180, gold.quantity);
			Assert.Equal(2, inventory.items.userItemInstanceCache.Count);
		}

		// A soul's element on the gacha screen shows its count in the localised format: as it is configured, as a drag takes
		// a copy of one soul off it, and as the copy gives it back.
		[Fact]
		public void SoulElementShowsItsCountInTheLocalisedFormat()
		{
			using (StandInGame game = new StandInGame())
			{
				try
				{
					GameLoader.DataManager = game.Server.Data;
					NotificationService.ResetStaticVariables();
					// As in ChallengeTests, NotificationService gets a SettingsService whose
					// constructor never ran.
					Singleton<NotificationService>.Instance.Initialize((SettingsService)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SettingsService)));
					// A fresh tutorial manager is registered, and it is unregistered again in
					// finally so later tests do not see it.
					ServiceLocator.Unregister<BlackcombTutorialManager>();
					ServiceLocator.Register<BlackcombTutorialManager>(new UnityEngine.GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>());
					// The quantity format registered here is "x{0}", so 3 is shown as "x3".
					TalviNia.LocManager.Instance.RegisterEnglish("INVENTORY_TEXT_QTYLABEL", "x{0}", true);
					game.UsePrefabsOfTheStart();
					GachaListElement element = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("GachaListElement")).GetComponent<GachaListElement>();
					// qtyLabel is a non-public field, read with reflection to check the text
					// shown.
					UILabel label = (UILabel)typeof(GachaListElement).GetField("qtyLabel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(element);
					GachaListElement clone = null;
					element.OnCloneEvent += copy => clone = copy;

					element.Configure(new PlayerSoulViewModel(new ItemInstanceDTO { id = 9, itemDef_id = SimDataDefinition.soulsBaseValue + 1, quantity = 3 }),
						new UnityEngine.GameObject("UseAllToggleButton").AddComponent<UIToggle>(), new UnityEngine.GameObject("UseTenToggleButton").AddComponent<UIToggle>());
					Assert.Equal("x3", label.text);
					// OnDragStart is non-public and invoked with reflection; the drag takes one
					// soul off into the clone, so 3 is shown as "x2".
					typeof(UIDragDropClonedItem).GetMethod("OnDragStart", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(element.GetComponent<UIDragDropClonedItem>(), null);
					Assert.Equal("x2", label.text);
					// Resetting the clone returns its soul, and the count is back at "x3".
					clone.ResetClonedObject();
					Assert.Equal("x3", label.text);
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
				}
			}
		}

		// The gacha screen's leave saves the keys opened on it; where the server can't be reached, the save ends as failed
		// (the error popup shows) and the screen's buttons take taps again.
		[Fact]
		public void LeaveWhoseSaveCannotReachTheServerEndsAndFreesTheButtons()
		{
			using (StandInGame game = new StandInGame())
			{
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new online.client.cache.DateTimeProvider() }));
				game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				game.Client.PlayerClient.Update(start.player);
				game.Client.InventoryClient.SimDataManager = game.Server.Data;
				ScreenManager.ResetStaticVariables();
				ServiceLocator.Unregister<BlackcombTutorialManager>();
				ServiceLocator.Register<BlackcombTutorialManager>(new UnityEngine.GameObject("TutorialManager").AddComponent<BlackcombTutorialManager>());
				try
				{
					GachaScreen screen = new UnityEngine.GameObject("GachaScreen").AddComponent<GachaScreen>();
					game.Client.InventoryClient.BeginGachaManagement();
					Assert.True(game.Client.InventoryClient.OpenGacha(game.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(SimDataDefinition.keysBaseValue + 1), null, 1,
						new List<LootTableEvaluatorOutput>(), new BlackDataVersionProvider("")));
					// Disposing the server before the back button means the save made on leaving
					// cannot reach it.
					game.Server.Dispose();

					screen.OnBackButton();
					StandInGame.RunUntil(() => ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
					Assert.False(screen.IsWaitingForResponse);
					Assert.False(screen.WasUpdateSuccess);
					// One more frame passes before the button-input flag is checked.
					UnityEngine.StandIn.FrameLoop.Step();
					Assert.False(screen.IsHandlingButtonInput);
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
				}
			}
		}

		/// <summary>
		/// Returns the same roll from every Next call, whatever maxValue is, so each evaluation's
		/// pick depends only on the roll set by the test.
		/// </summary>
		class FixedRoll : IRandomNumberProvider
		{
			public int roll;
			public int Next() { return roll; }
			public int Next(int maxValue) { return roll; }
			public double NextDouble() { return 0; }
			public void Reset() { }
		}

		[Fact]
		public void OrTablePicksEachEdgeInProportionToItsWeight()
		{
			SimDataManager data = ServerData.Load();
			SimLootGraphNodeDefinition table = data.GetLootTable("gacha_key");

			Dictionary<long, int> picked = new Dictionary<long, int>();
			// Each roll from 0 up to the table's total weight for version 1, minus one, is tried
			// exactly once.
			for (int roll = 0; roll < table.GetTotalWeightForVersion(1); roll++)
			{
				LootTableEvaluatorInput input = new LootTableEvaluatorInput();
				input.Parameters.Add(new LootTableEvaluatorInput.Parameter { LootTable = table, Value = 1, Version = 1 });
				LootTableEvaluatorOutput output = BlackcombLootEvaluator.Evaluate(input, data, new FixedRoll { roll = roll });
				Assert.Equal(LootTableEvaluationResult.Success, output.Result);
				long id = Assert.Single(output.Items).ReferenceID;
				picked[id] = picked.ContainsKey(id) ? picked[id] + 1 : 1;
			}

			// Worked: with a total weight of 100, each edge is picked as many times as its weight,
			// 50, 40 and 10.
			Assert.Equal(new Dictionary<long, int> { { 60000002, 50 }, { 60000001, 40 }, { 30000005, 10 } }, picked);
		}
	}
}
