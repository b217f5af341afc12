using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using Lornetro;
using online.client.bootstrap;
using online.common;
using online.client.services.itemtx;
using online.common.services.itemtx;
using online.common.services.photon;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// One call answered on a free port of 127.0.0.1, the way the game's server would; the client's path and body are kept.
	internal sealed class OneCall : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Task served;
		public readonly int port;
		public string path, body;

		public OneCall(int status, string json)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			served = Task.Run(() =>
			{
				HttpListenerContext context = listener.GetContext();
				path = context.Request.Url.AbsolutePath;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				context.Response.StatusCode = status;
				byte[] answer = Encoding.UTF8.GetBytes(json);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			});
		}

		public RequestFactory Factory()
		{
			UnityHttpProvider http = new GameObject("http").AddComponent<UnityHttpProvider>();
			RequestFactory factory = new RequestFactory("device-1", ClientType.Android, "1.2.3",
				"http://127.0.0.1:" + port + "/blackcomb-backend-service", http, null, UseHttps.Url, null, null);
			factory.authenticator.SetSession(42, "token-42", null);
			return factory;
		}

		// Runs the request to its end, as the frame loop would.
		public void Run<T>(IRequestHandle<T> handle)
		{
			DateTime giveUp = DateTime.UtcNow.AddSeconds(15);
			while (handle.MoveNext() && DateTime.UtcNow < giveUp)
			{
				Thread.Sleep(5);
			}
			served.Wait(TimeSpan.FromSeconds(5));
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}

	public class SacrificeTests
	{
		const int TurtleId = SimDataDefinition.characterBaseValue + 4, FoxId = SimDataDefinition.characterBaseValue + 3;
		const int EchoSkillId = 110000003, KeyId = 120000001;

		// The game's start call: the player's items, the player and the sacrifice data as the client keeps them.
		static ItemTxClient Start(StandInGame game)
		{
			GameLoader.DataManager = game.Server.Data;
			BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new online.client.cache.DateTimeProvider() }));
			game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
			game.Client.PlayerClient.Update(start.player);
			Singleton<SacrificeManager>.Instance.UpdateSacrificeData(start.sacrificeData);
			return game.Client.ItemTxClient;
		}

		// The sacrifice screen pushed over the front end, its prefabs those of the start.
		static SacrificeScreen PushSacrificeScreen(StandInGame game)
		{
			ScreenManager.ResetStaticVariables();
			Lornetro.BlackLoadingAirLocks.Instance.Initialize();
			Lornetro.BlackLoadingAirLocks.Instance.SwitchToFrontEndInitial();
			ServiceLocator.Unregister<BlackcombTutorialManager>();
			ServiceLocator.Register(new GameObject("tutorial").AddComponent<BlackcombTutorialManager>());
			game.UsePrefabsOfTheStart();
			return ScreenManager.Instance.PushScreen<SacrificeScreen>();
		}

		[Fact]
		public void CharactersWorthTheLowestTierLeaveAndItsLootAndTheVortexsLandOnTheServerAsOnTheClient()
		{
			using (StandInGame game = new StandInGame())
			{
				ItemTxClient items = Start(game);
				List<ItemInstanceDTO> fodder = new List<ItemInstanceDTO> { items.GetFirstItemInstanceFromItemDefId(TurtleId), items.GetFirstItemInstanceFromItemDefId(FoxId) };
				// The fox is in the player's team.
				game.Client.PlayerClient.Update(new BlackcombPartyDTO { eddie1SlotSequence = items.GetFirstItemInstanceFromItemDefId(SimDataDefinition.characterBaseValue + 1).itemSlotSequence, ally1SlotSequence = fodder[1].itemSlotSequence });

				// Two one-star characters are worth 10 points each: the lowest tier's 20, the vortex's first 3.
				Assert.Equal(20, Singleton<SacrificeManager>.Instance.GetLowestTier().sacrificeValue);
				BlackcombSacrificeResponse sacrificed = StandInGame.Run(game.Client.InventoryClient.SacrificeCharacters(fodder, 99));

				Assert.Equal(AuthenticatePhotonClientResponse.StopAllConnections("触", 9702), sacrificed.sacrificeResult);
				Assert.Equal(20, sacrificed.sacrificeData.vortexPoints);
				foreach (ItemInstanceDTO character in fodder)
				{
					Assert.Null(items.GetItemInstanceByItemId(character.id));
					Assert.DoesNotContain(game.Server.Player.Items, i => i.id == character.id);
				}
				Assert.Equal(1, items.GetItemDefQuantity(EchoSkillId));
				Assert.Equal(2, items.GetItemDefQuantity(KeyId));
				Assert.Equal(1, game.Server.Player.Items.Find(i => i.itemDef_id == EchoSkillId).quantity);
				Assert.Equal(2, game.Server.Player.Items.Find(i => i.itemDef_id == KeyId).quantity);

				// The team's next battle goes without the fox.
				PlayerPartyRecord team = InventoryTools.BuildSimPlayer(false);
				Assert.Equal(SimDataDefinition.characterBaseValue + 1, team.assignedEddies[0].characterDefId);
				Assert.Null(team.assignedAllies[0]);
			}
		}

		[Fact]
		public void EachSacrificeOfOtherCharactersGoesWithItsOwnHash()
		{
			using (StandInGame game = new StandInGame())
			{
				ItemTxClient items = Start(game);
				string hashKey = AuthenticatePhotonClientResponse.StopAllConnections("触", 6655);

				List<string> hashes = new List<string>();
				foreach (int character in new[] { TurtleId, FoxId })
				{
					StandInGame.Run(Singleton<SacrificeManager>.Instance.SacrificeCharacters(new List<ItemInstanceDTO> { items.GetFirstItemInstanceFromItemDefId(character) }));
					hashes.Add(BlackcombOnlineManager.Instance.PlayerPrefs.LoadStr(hashKey));
				}
				Assert.NotEqual(hashes[0], hashes[1]);
			}
		}

		// A sacrifice from the screen of a character the server no longer holds (sold on another device) is refused: the
		// error shows, and the player can go back from the screen (to sacrifice again from the inventory).
		[Fact]
		public void SacrificeTheServerRefusesLetsThePlayerGoBack()
		{
			using (StandInGame game = new StandInGame())
			{
				try
				{
					// A player of the rank that unlocks the sacrifice.
					game.Server.Player.Level = SacrificeVars.unlockReqRank;
					ItemTxClient items = Start(game);
					SacrificeScreen screen = PushSacrificeScreen(game);
					ItemInstanceDTO turtle = items.GetFirstItemInstanceFromItemDefId(TurtleId);
					screen.GetComponentInChildren<SacrificeGridManager>(true).AddSacrificeCharacter(new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(turtle)));
					game.Server.Player.Items.RemoveAll(i => i.id == turtle.id);

					screen.OnSacrificeClick();
					StandInGame.RunUntil(() => ScreenManager.Instance.GetTopScreen() is ConfirmSacrificePopup);
					((ConfirmSacrificePopup)ScreenManager.Instance.GetTopScreen()).OnSacrifice();
					StandInGame.RunUntil(() => ScreenManager.Instance.GetTopScreen() is GenericPopupOne);
					ScreenManager.Instance.PopScreen();
					Assert.Same(screen, ScreenManager.Instance.GetTopScreen());

					screen.OnBackButton();
					StandInGame.RunUntil(() => ScreenManager.Instance.GetTopScreen() is InventoryScreen);
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
				}
			}
		}

		// The vortex bar, made as its prefab is, shows its maximum animation once a character picked on the sacrifice
		// screen would fill the vortex (5 points short of its first tier), though the vortex's own points stay as they were.
		[Fact]
		public void VortexBarShowsItsMaximumOnceAPickedCharacterWouldFillTheVortex()
		{
			using (StandInGame game = new StandInGame())
			{
				try
				{
					game.Server.Player.Level = SacrificeVars.unlockReqRank;
					game.Server.SacrificeData.vortexPoints = ((SimVortexTierDefinition)game.Server.Data.GetTunableObjectOfType(SimDataTypes.VortexTiers, 0, 1)).vortexValue - 5;
					ItemTxClient items = Start(game);
					SacrificeScreen screen = PushSacrificeScreen(game);
					GameObject bar = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("VortexBar"));
					GameObject maximum = bar.transform.Find("maximumValueAnimation").gameObject;
					Assert.False(maximum.activeSelf);

					screen.GetComponentInChildren<SacrificeGridManager>(true).AddSacrificeCharacter(new PlayerCharacterViewModel(new blackcomb.common.ItemInstanceWrapper(items.GetFirstItemInstanceFromItemDefId(TurtleId))));

					Assert.True(maximum.activeSelf);
				}
				finally
				{
					ServiceLocator.Unregister<BlackcombTutorialManager>();
				}
			}
		}

		[Fact]
		public void ValueRisesFromTheRarityFloorWithLevelAndAddsSkillShards()
		{
			float floor = SacrificeVars.rarityLevelFloat3, shardValue = SacrificeVars.skillShardValue;
			SacrificeVars.rarityLevelFloat3 = 0.4f;
			SacrificeVars.skillShardValue = 5f;
			try
			{
				// Two abilities raised: the special to level 3, the passive to 2; one unreadable level counts nothing.
				string meta = "{\"" + 6235.asDecStr() + "\":\"3\",\"" + 6151.asDecStr() + "\":\"2\",\"" + 6193.asDecStr() + "\":\"x\"}";
				int shards = SacrificeHelper.GetSkillShardCount(meta);
				Assert.Equal(3, shards);

				Assert.Equal(40, SacrificeHelper.CalculateSacrificeValue(1, 21, 3, 0, 100));
				Assert.Equal(70, SacrificeHelper.CalculateSacrificeValue(11, 21, 3, 0, 100));
				Assert.Equal(100 + 15, SacrificeHelper.CalculateSacrificeValue(21, 21, 3, shards, 100));
			}
			finally
			{
				SacrificeVars.rarityLevelFloat3 = floor;
				SacrificeVars.skillShardValue = shardValue;
			}
		}
	}
}
