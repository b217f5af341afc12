using System.Collections.Generic;
using blackcomb.common.services.inventory;
using common.x.tinyjson;
using Lornetro;
using online.common.services.itemtx;
using online.common.services.itemtx.client;
using Xunit;

namespace Program.Tests
{
	public class TalismanTests
	{
		const int CharacterId = SimDataDefinition.characterBaseValue + 1;
		const int TalismanA = SimDataDefinition.talismanBaseValue + 1;
		const int TalismanB = SimDataDefinition.talismanBaseValue + 2;

		[Fact]
		public void EquipThenSwapMovesTalismansBetweenInventoryAndTheCharactersSlot()
		{
			Inventory inventory = new Inventory();
			inventory.Define(TalismanA, false, 3);
			inventory.Define(TalismanB, false, 3);
			ItemInstanceDTO hero = new ItemInstanceDTO { id = 1, itemDef_id = CharacterId, quantity = 1, itemSlot_id = 1, itemSlotSequence = 4 };
			ItemInstanceDTO a = new ItemInstanceDTO { id = 2, itemDef_id = TalismanA, quantity = 1, itemSlot_id = 1003, itemSlotSequence = 1 };
			ItemInstanceDTO b = new ItemInstanceDTO { id = 3, itemDef_id = TalismanB, quantity = 1, itemSlot_id = 1003, itemSlotSequence = 2 };
			inventory.Start(hero, a, b);

			inventory.client.BeginInventoryManagement();
			Assert.True(inventory.client.EquipTalisman(hero.id, a.id, 101));
			Assert.Equal(101, a.itemSlot_id);
			Assert.Equal(hero.itemSlotSequence, a.itemSlotSequence);

			Assert.True(inventory.client.SwapTalismans(hero.id, a.id, b.id, 101));
			Assert.Equal(101, b.itemSlot_id);
			Assert.Equal(hero.itemSlotSequence, b.itemSlotSequence);
			Assert.Equal(1003, a.itemSlot_id);
			Assert.Same(b, inventory.items.GetItemInstanceFromSlotSequence(101, hero.itemSlotSequence));
			Assert.Equal(new[] { b }, inventory.items.GetItemInstancesFromSlotNo(101));
		}
	
		[Fact]
		public void EquippingIntoAnOccupiedSlotMovesNothing()
		{
			Inventory inventory = new Inventory();
			inventory.Define(TalismanA, false, 3);
			inventory.Define(TalismanB, false, 3);
			ItemInstanceDTO hero = new ItemInstanceDTO { id = 1, itemDef_id = CharacterId, quantity = 1, itemSlot_id = 1, itemSlotSequence = 4 };
			ItemInstanceDTO a = new ItemInstanceDTO { id = 2, itemDef_id = TalismanA, quantity = 1, itemSlot_id = 101, itemSlotSequence = 4 };
			ItemInstanceDTO b = new ItemInstanceDTO { id = 3, itemDef_id = TalismanB, quantity = 1, itemSlot_id = 1003, itemSlotSequence = 2 };
			inventory.Start(hero, a, b);

			inventory.client.BeginInventoryManagement();
			Assert.False(inventory.client.EquipTalisman(hero.id, b.id, 101));

			Assert.Equal(101, a.itemSlot_id);
			Assert.Equal(1003, b.itemSlot_id);
			Assert.Equal(2, b.itemSlotSequence);
		}

		[Fact]
		public void TalismanCallsWithoutBeginningInventoryManagementAreRefused()
		{
			Inventory inventory = new Inventory();
			inventory.Start();

			Assert.Throws<System.InvalidOperationException>(() => inventory.client.EquipTalisman(1, 2, 101));
			Assert.Throws<System.InvalidOperationException>(() => inventory.client.SwapTalismans(1, 2, 3, 101));
		}
	
		[Fact]
		public void TheSwapReachesTheServerAsMovesThatEndInTheSwappedPlaces()
		{
			using (OneCall server = new OneCall(200, "{\"Result\":\"BCC5371D2CA6C6118137F6193AC91721\",\"Output\":{\"txInstanceOutputs\":[]}}"))
			{
				Inventory inventory = new Inventory(server.Factory());
				inventory.Define(TalismanA, false, 3);
				inventory.Define(TalismanB, false, 3);
				ItemInstanceDTO hero = new ItemInstanceDTO { id = 1, itemDef_id = CharacterId, quantity = 1, itemSlot_id = 1, itemSlotSequence = 4 };
				ItemInstanceDTO a = new ItemInstanceDTO { id = 2, itemDef_id = TalismanA, quantity = 1, itemSlot_id = 101, itemSlotSequence = 4 };
				ItemInstanceDTO b = new ItemInstanceDTO { id = 3, itemDef_id = TalismanB, quantity = 1, itemSlot_id = 1003, itemSlotSequence = 2 };
				inventory.Start(hero, a, b);

				inventory.client.BeginInventoryManagement();
				Assert.True(inventory.client.SwapTalismans(hero.id, a.id, b.id, 101));
				server.Run(inventory.client.EndInventoryManagement().Execute(10f));

				Assert.Equal("/blackcomb-backend-service/blackcombItemTxUpdate", server.path);
				BlackcombItemTxUpdateRequest sent = JSON.Load(server.body).Make<BlackcombItemTxUpdateRequest>();
				Dictionary<long, long[]> places = new Dictionary<long, long[]>();
				foreach (ItemTxCommandDTO command in sent.Commands)
				{
					Assert.Equal("MoveItemToSlotAndSequence", command.Type);
					ItemTxCommandMoveItemToSlotAndSequence move = JSON.Load(command.Data).Make<ItemTxCommandMoveItemToSlotAndSequence>();
					places[move.ItemInstanceId] = new[] { move.SlotId, move.SlotSequence };
				}
				Assert.Equal(new long[] { 101, 4 }, places[b.id]);
				Assert.Equal(1003, places[a.id][0]);
				Assert.True(string.IsNullOrEmpty(inventory.client.Error));
				Assert.Same(b, inventory.items.GetItemInstanceFromSlotSequence(101, 4));
			}
		}
	}
}
