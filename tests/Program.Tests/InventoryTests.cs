using System.Collections.Generic;
using blackcomb.client.services;
using blackcomb.client.services.inventory;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using Lornetro;
using online.client.cache;
using online.client.services.itemtx;
using online.common.services.itemtx;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class InventoryTests
	{
		// The shipped chicken fragment: ten of them make a chicken.
		const int FragmentId = 150000001;
		const int ChickenId = 30000005;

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
				GameLoader.DataManager = ServerData.Load();
				game.Server.Player.Items.Add(new long[] { 2, FragmentId, 25 });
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

		// The characters slot and its expansion item; the shipped expansions of the slot: to 5 for 500 gold, then to 10 for 1000.
		const long Gold = 3002;
		const long Characters = 1;
		const long CharactersExpansion = 4001;

		[Fact]
		public void SlotExpansionIsPaidOnTheServerAndUndoneWhenTheServerRefusesIt()
		{
			using (StandInGame game = new StandInGame())
			{
				game.Server.Slots.Add(new ItemSlotDTO { id = Characters, sequenceLimit = 30, expansionItemDef_id = CharactersExpansion });
				game.Server.Player.Items.Add(new long[] { 2, Gold, 1500 });
				game.Server.Player.Items.Add(new long[] { 3, CharactersExpansion, 1 });
				ItemTxClient items = Started(game);
				BlackcombItemTxClient inventory = game.Client.InventoryClient;
				inventory.SimDataManager = ServerData.Load();

				inventory.BeginInventoryManagement();
				Assert.True(inventory.ExpandSlot(Characters, Gold));
				Assert.Equal(1000, items.GetItemDefQuantity(Gold));
				BlackcombItemTxUpdateResponse saved = StandInGame.Run(inventory.EndInventoryManagement());
				Assert.Equal(ItemTxResultCodes.OK, saved.Result);
				Assert.Equal(1000, game.Server.Player.Items.Find(i => i[1] == Gold)[2]);
				Assert.Equal(5, inventory.GetAddedSlotExpansionLimit(Characters));

				game.Server.Player.Items.Find(i => i[1] == Gold)[2] = 600;
				inventory.BeginInventoryManagement();
				Assert.True(inventory.ExpandSlot(Characters, Gold));
				Assert.Equal(10, inventory.GetAddedSlotExpansionLimit(Characters));
				BlackcombItemTxUpdateResponse refused = StandInGame.Run(inventory.EndInventoryManagement());
				Assert.Equal(ItemTxResultCodes.FAILED_INV__NO_ITEMS, refused.Result);
				Assert.Contains(ItemTxResultCodes.FAILED_INV__NO_ITEMS, inventory.Error);
				Assert.Equal(1000, items.GetItemDefQuantity(Gold));
				Assert.Equal(5, inventory.GetAddedSlotExpansionLimit(Characters));
				Assert.Equal(600, game.Server.Player.Items.Find(i => i[1] == Gold)[2]);
			}
		}
	}
}
