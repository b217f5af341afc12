using System.Collections.Generic;
using blackcomb.client.services;
using blackcomb.client.services.inventory;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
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
				SimDataManager data = new SimDataManager();
				data.SlotExpansionIndex = new Dictionary<long, List<SimSlotExpansionDefinition>>
				{
					{ Backpack, new List<SimSlotExpansionDefinition>
						{
							new SimSlotExpansionDefinition { id = 1, slotType = (int)Backpack, limitExpansion = 10, item1 = Gold, cost1 = 100 },
							new SimSlotExpansionDefinition { id = 2, slotType = (int)Backpack, limitExpansion = 20, item1 = Gold, cost1 = 150 },
						}
					}
				};
				game.Server.Data = data;
				game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity = 300;
				ItemTxClient items = Started(game);
				BlackcombItemTxClient inventory = game.Client.InventoryClient;
				inventory.SimDataManager = data;

				inventory.BeginInventoryManagement();
				Assert.True(inventory.ExpandSlot(Backpack, Gold));
				Assert.Equal(200, items.GetItemDefQuantity(Gold));
				BlackcombItemTxUpdateResponse saved = StandInGame.Run(inventory.EndInventoryManagement());
				Assert.Equal(ItemTxResultCodes.OK, saved.Result);
				Assert.Equal(200, game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity);
				Assert.Equal(10, inventory.GetAddedSlotExpansionLimit(Backpack));
				Assert.Equal(60, items.GetExpandedSequenceLimit(Backpack));

				game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity = 120;
				inventory.BeginInventoryManagement();
				Assert.True(inventory.ExpandSlot(Backpack, Gold));
				Assert.Equal(20, inventory.GetAddedSlotExpansionLimit(Backpack));
				BlackcombItemTxUpdateResponse refused = StandInGame.Run(inventory.EndInventoryManagement());
				Assert.Equal(ItemTxResultCodes.FAILED_INV__NO_ITEMS, refused.Result);
				Assert.Contains(ItemTxResultCodes.FAILED_INV__NO_ITEMS, inventory.Error);
				Assert.Equal(200, items.GetItemDefQuantity(Gold));
				Assert.Equal(10, inventory.GetAddedSlotExpansionLimit(Backpack));
				Assert.Equal(120, game.Server.Player.Items.Find(i => i.itemDef_id == Gold).quantity);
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
	}
}
