using blackcomb.client.services;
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
		const int HeroId = SimDataDefinition.characterBaseValue + 1;

		// The game's start as the login flow takes it: the player's items into the item cache.
		static ItemTxClient Started(StandInGame game)
		{
			BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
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
				SimDataManager data = new SimDataManager();
				data.UpdateData(new SimFragmentDefinition { id = FragmentId, name = "hero fragment", DataManager = data, itemDefId = HeroId, quantityRequired = 10, itemQuantityRedeemed = 1 });
				GameLoader.DataManager = data;
				game.Server.Data = data;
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
				Assert.Equal(2, items.GetItemDefQuantity(HeroId));
				Assert.IsType<GenericPopupOne>(ScreenManager.Instance.GetTopScreen());
			}
		}
	}
}
