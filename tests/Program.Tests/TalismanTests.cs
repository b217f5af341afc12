/*
 * Checks the inventory client's talisman equip and swap. Two tests run it on a local Inventory,
 * and one runs it on a game whose changes go to the server. Calls are only accepted between
 * BeginInventoryManagement and EndInventoryManagement, and End sends the changes. A talisman's
 * slot holds it for the character whose itemSlotSequence it carries.
 */
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using Lornetro;
using online.client.services.itemtx;
using online.common.services.itemtx;
using Xunit;

namespace Program.Tests
{
	public class TalismanTests
	{
		/// <summary>
		/// The ids sit just above the definition base values: the first character def and the first
		/// two talisman defs.
		/// </summary>
		const int CharacterId = SimDataDefinition.characterBaseValue + 1;
		const int TalismanA = SimDataDefinition.talismanBaseValue + 1;
		const int TalismanB = SimDataDefinition.talismanBaseValue + 2;

		[Fact]
		public void EquippingIntoAnOccupiedSlotMovesNothing()
		{
			Inventory inventory = new Inventory();
			inventory.Define(TalismanA, false, 3);
			inventory.Define(TalismanB, false, 3);
			// The hero's sequence is 4, and a already holds slot 101 at sequence 4, so slot 101 is
			// taken for the hero. b lies in slot 1003 at sequence 2.
			ItemInstanceDTO hero = new ItemInstanceDTO { id = 1, itemDef_id = CharacterId, quantity = 1, itemSlot_id = 1, itemSlotSequence = 4 };
			ItemInstanceDTO a = new ItemInstanceDTO { id = 2, itemDef_id = TalismanA, quantity = 1, itemSlot_id = 101, itemSlotSequence = 4 };
			ItemInstanceDTO b = new ItemInstanceDTO { id = 3, itemDef_id = TalismanB, quantity = 1, itemSlot_id = 1003, itemSlotSequence = 2 };
			inventory.Start(hero, a, b);

			inventory.client.BeginInventoryManagement();
			// The equip is refused, and both talismans keep their slot and sequence exactly as
			// they were.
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

			// Without BeginInventoryManagement, both equip and swap throw
			// InvalidOperationException instead of returning false.
			Assert.Throws<System.InvalidOperationException>(() => inventory.client.EquipTalisman(1, 2, 101));
			Assert.Throws<System.InvalidOperationException>(() => inventory.client.SwapTalismans(1, 2, 3, 101));
		}
	
		[Fact]
		public void EquipAndSwapOnTheNewPlayersRabbitEndOnTheServerInTheSwappedPlaces()
		{
			using (StandInGame game = new StandInGame())
			{
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new online.client.cache.DateTimeProvider() }));
				ItemTxClient items = game.Client.ItemTxClient;
				items.CacheItemTxData(start.startItemTxResponse);
				game.Client.PlayerClient.Update(start.player);
				ItemInstanceDTO rabbit = items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.characterBaseValue + 2);
				ItemInstanceDTO sword = items.GetFirstItemInstanceFromItemDefId(TalismanA), shield = items.GetFirstItemInstanceFromItemDefId(TalismanB);

				// The server's data is given to the client before management begins.
				game.Client.InventoryClient.SimDataManager = game.Server.Data;
				game.Client.InventoryClient.BeginInventoryManagement();
				Assert.True(game.Client.InventoryClient.EquipTalisman(rabbit.id, sword.id, 101));
				Assert.True(game.Client.InventoryClient.SwapTalismans(rabbit.id, sword.id, shield.id, 101));
				// End sends the equip and the swap to the server, which must answer OK.
				Assert.Equal(ItemTxResultCodes.OK, StandInGame.Run(game.Client.InventoryClient.EndInventoryManagement()).Result);

				ItemInstanceDTO kept = game.Server.Player.Items.Find(i => i.id == shield.id), back = game.Server.Player.Items.Find(i => i.id == sword.id);
				// On the server, the shield ends in slot 101 with the rabbit's sequence, and the
				// sword is back in slot 1003.
				Assert.Equal(new long[] { 101, rabbit.itemSlotSequence }, new[] { kept.itemSlot_id.Value, kept.itemSlotSequence });
				Assert.Equal(1003, back.itemSlot_id);
				// The client's cache agrees with the server: looking up slot 101 at the rabbit's
				// sequence returns the shield's instance.
				Assert.Same(items.GetItemInstanceByItemId(shield.id), items.GetItemInstanceFromSlotSequence(101, rabbit.itemSlotSequence));
			}
		}
	}
}
