using System.Collections.Generic;
using System.Reflection;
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
using Xunit;

namespace Program.Tests
{
	// A player's inventory as the item client holds it after the server's start call, over sim data made here.
	internal sealed class Inventory
	{
		public const long Gold = 3002;
		public readonly SimDataManager data = new SimDataManager();
		public readonly ItemTxClient items;
		public readonly BlackcombPlayerClient player = new BlackcombPlayerClient(null);
		public readonly BlackcombItemTxClient client;
		public readonly IDataVersionProvider versions = new BlackDataVersionProvider("");
		readonly List<ItemDefDTO> defs = new List<ItemDefDTO> { new ItemDefDTO { id = Gold, isStackable = true, maxQuantity = 999999 } };
		readonly List<ItemDef_itemDefTagDTO> tags = new List<ItemDef_itemDefTagDTO>();

		public Inventory(RequestFactory factory = null)
		{
			items = new ItemTxClient(factory, null, null);
			BlackcombInGameNotificationsClient notifications = new BlackcombInGameNotificationsClient(items);
			player.Update(new BlackcombPlayerDTO { level = 1, partyDTO = new BlackcombPartyDTO() });
			client = new BlackcombItemTxClient(factory, items, player, notifications, new ChallengesClient(factory, items, notifications)) { SimDataManager = data };
		}

		public void Define(SimItemDefinition item, bool stackable, long tag)
		{
			data.UpdateData(item);
			defs.Add(new ItemDefDTO { id = item.id, isStackable = stackable, maxQuantity = 999999 });
			tags.Add(new ItemDef_itemDefTagDTO { itemDef_id = item.id, itemDefTag_id = tag });
		}

		// Loot tables are indexed by name once the data files are read, as SimDataManager.LoadAll does.
		public void AddLootTable(SimLootGraphNodeDefinition table)
		{
			table.DataManager = data;
			data.GetAllTunableObjectsOfType(SimDataTypes.LootTable)[table.id] = table;
			typeof(SimDataManager).GetMethod("BuildLootTableIndex", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data, null);
		}

		public void Start(params ItemInstanceDTO[] owned)
		{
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
		const int TicketId = SimDataDefinition.keysBaseValue + 1;
		const int TalismanId = SimDataDefinition.talismanBaseValue + 1;
		// The ticket's roll sequence, under the key OpenGacha reads it from.
		const string RollSequenceKey = "d459bcea-128f-4b24-abfb-37ce29ec2629";

		[Fact]
		public void OpeningATicketAwardsItsLootAndSpendsTheTicketAndItsGold()
		{
			Inventory inventory = new Inventory();
			inventory.Define(new SimKeyDefinition { id = TicketId, name = "ticket", lootValue = 50, goldRatio = 2f, useTable = "gacha" }, true, 7);
			inventory.Define(new SimTalismanDefinition { id = TalismanId, name = "charm", lootValue = 10 }, false, 3);
			inventory.AddLootTable(new SimLootGraphNodeDefinition
			{
				id = 1, name = "gacha", Operator = SimLootTableOperator.Or,
				lootTypes = new[] { SimLootType.Talisman }, typeReferenceIds = new[] { TalismanId }, weights = new[] { 1 }, quantityOverrides = new[] { 1 },
			});
			ItemInstanceDTO ticket = new ItemInstanceDTO { id = 10, itemDef_id = TicketId, quantity = 2, itemSlot_id = 2001, itemSlotSequence = 10,
				meta = "{\"" + RollSequenceKey + "\":\"0\"}" };
			ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 130, itemSlot_id = 2001, itemSlotSequence = 2 };
			inventory.Start(ticket, gold);

			List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>();
			Assert.True(inventory.client.OpenGacha(ticket, "gacha", 1, outputs, inventory.versions));

			LootTableEvaluatorOutput.Item loot = Assert.Single(Assert.Single(outputs).Items);
			Assert.Equal(SimLootType.Talisman, loot.Type);
			Assert.Equal(TalismanId, loot.ReferenceID);
			Assert.Equal(1, ticket.quantity);
			Assert.Equal(30, gold.quantity);
			ItemInstanceDTO charm = Assert.Single(inventory.items.userItemInstanceCache.Values, i => i.itemDef_id == TalismanId);
			Assert.Equal(1003, charm.itemSlot_id);

			// A second opening costs 100 gold more than is left: nothing is taken.
			Assert.False(inventory.client.OpenGacha(ticket, "gacha", 1, outputs, inventory.versions));
			Assert.Equal(1, ticket.quantity);
			Assert.Equal(30, gold.quantity);
		}
	
		[Fact]
		public void OpeningTheServerRefusesIsRolledBack()
		{
			using (OneCall server = new OneCall(500, "{}"))
			{
				Inventory inventory = new Inventory(server.Factory());
				inventory.Define(new SimKeyDefinition { id = TicketId, name = "ticket", lootValue = 50, goldRatio = 2f, useTable = "gacha" }, true, 7);
				inventory.Define(new SimTalismanDefinition { id = TalismanId, name = "charm", lootValue = 10 }, false, 3);
				inventory.AddLootTable(new SimLootGraphNodeDefinition
				{
					id = 1, name = "gacha", Operator = SimLootTableOperator.Or,
					lootTypes = new[] { SimLootType.Talisman }, typeReferenceIds = new[] { TalismanId }, weights = new[] { 1 }, quantityOverrides = new[] { 1 },
				});
				ItemInstanceDTO ticket = new ItemInstanceDTO { id = 10, itemDef_id = TicketId, quantity = 2, itemSlot_id = 2001, itemSlotSequence = 10,
					meta = "{\"" + RollSequenceKey + "\":\"4\"}" };
				ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 130, itemSlot_id = 2001, itemSlotSequence = 2 };
				inventory.Start(ticket, gold);

				inventory.client.BeginGachaManagement();
				List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>();
				Assert.True(inventory.client.OpenGacha(ticket, "gacha", 1, outputs, inventory.versions));
				Assert.Equal(3, inventory.items.userItemInstanceCache.Count);
				server.Run(inventory.client.EndGachaManagement().Execute(10f));

				Assert.Equal("/blackcomb-backend-service/blackcombGacha", server.path);
				BlackcombGachaRequest sent = JSON.Load(server.body).Make<BlackcombGachaRequest>();
				GachaTicketDTO opened = Assert.Single(sent.tickets);
				Assert.Equal(ticket.id, opened.ItemInstanceId);
				Assert.Equal(4, opened.RollSequence);

				Assert.NotEmpty(inventory.client.Error);
				Assert.Equal(2, inventory.items.GetItemInstanceByItemId(ticket.id).quantity);
				Assert.Equal(130, inventory.items.GetItemInstanceByItemId(gold.id).quantity);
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
				ItemInstanceDTO key = items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.keysBaseValue + 1);

				client.BeginGachaManagement();
				List<LootTableEvaluatorOutput> outputs = new List<LootTableEvaluatorOutput>();
				Assert.True(client.OpenGacha(key, null, 1, outputs, new BlackDataVersionProvider("")));
				Assert.Equal(BlackcombGachaResponse.EBlackcombGachaResult.SUCCESS, StandInGame.Run(client.EndGachaManagement()).gachaResult);

				long won = Assert.Single(Assert.Single(outputs).Items).ReferenceID;
				Assert.Null(items.GetItemInstanceByItemId(key.id));
				Assert.DoesNotContain(game.Server.Player.Items, i => i.id == key.id);
				Assert.Equal(game.Server.Player.Items.FindAll(i => i.itemDef_id == won).ConvertAll(i => i.id), items.GetItemInstancesFromItemDefId(won, out List<ItemInstanceDTO> mine) ? mine.ConvertAll(i => i.id) : null);
			}
		}

		[Fact]
		public void TicketWhoseLootNamesAnUnknownItemIsNotSpent()
		{
			Inventory inventory = new Inventory();
			inventory.Define(new SimKeyDefinition { id = TicketId, name = "ticket", lootValue = 50, useTable = "broken" }, true, 7);
			inventory.AddLootTable(new SimLootGraphNodeDefinition
			{
				id = 2, name = "broken", Operator = SimLootTableOperator.Or,
				lootTypes = new[] { SimLootType.Talisman }, typeReferenceIds = new[] { TalismanId + 99 }, weights = new[] { 1 }, quantityOverrides = new[] { 1 },
			});
			ItemInstanceDTO ticket = new ItemInstanceDTO { id = 10, itemDef_id = TicketId, quantity = 1, itemSlot_id = 2001, itemSlotSequence = 10,
				meta = "{\"" + RollSequenceKey + "\":\"3\"}" };
			ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 80, itemSlot_id = 2001, itemSlotSequence = 2 };
			inventory.Start(ticket, gold);

			LootTableEvaluatorOutput output;
			Assert.False(inventory.client.OpenGacha(ticket, "broken", out output, inventory.versions));

			Assert.Equal(LootTableEvaluationResult.FailureReferenceNotFound, output.Result);
			Assert.Equal(1, ticket.quantity);
			Assert.Equal(80, gold.quantity);
			Assert.Equal(2, inventory.items.userItemInstanceCache.Count);
		}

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
			SimDataManager data = new SimDataManager();
			SimLootGraphNodeDefinition table = new SimLootGraphNodeDefinition
			{
				id = 1, name = "gold_or_gems", Operator = SimLootTableOperator.Or, DataManager = data,
				lootTypes = new[] { SimLootType.Gold, SimLootType.Premium }, typeReferenceIds = new[] { 0, 0 },
				weights = new[] { 1, 3 }, quantityOverrides = new[] { 1, 1 },
			};

			long gold = 0, gems = 0;
			for (int roll = 0; roll < 4; roll++)
			{
				LootTableEvaluatorInput input = new LootTableEvaluatorInput();
				input.Parameters.Add(new LootTableEvaluatorInput.Parameter { LootTable = table, Value = 1, Version = 1 });
				LootTableEvaluatorOutput output = BlackcombLootEvaluator.Evaluate(input, data, new FixedRoll { roll = roll });
				Assert.Equal(LootTableEvaluationResult.Success, output.Result);
				gold += output.Gold.Quantity;
				gems += output.Premium.Quantity;
			}

			Assert.Equal(1, gold);
			Assert.Equal(3, gems);
		}
	}
}
