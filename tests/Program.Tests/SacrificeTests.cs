using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using common.x.tinyjson;
using Lornetro;
using online.client.bootstrap;
using online.common;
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
		const int CharacterId = SimDataDefinition.characterBaseValue + 1;

		[Fact]
		public void SacrificedCharactersAreSentBySlotAndLeaveTheInventoryOnSuccess()
		{
			using (OneCall server = new OneCall(200, "{\"sacrificeResult\":\"" + AuthenticatePhotonClientResponse.StopAllConnections("触", 9702) + "\"," +
				"\"loot\":{\"txInstanceOutputs\":[]},\"invMngOutput\":{\"txInstanceOutputs\":[]}}"))
			{
				Inventory inventory = new Inventory(server.Factory());
				ItemInstanceDTO fodder = new ItemInstanceDTO { id = 5, itemDef_id = CharacterId, quantity = 1, itemSlot_id = 1, itemSlotSequence = 7 };
				ItemInstanceDTO kept = new ItemInstanceDTO { id = 6, itemDef_id = CharacterId, quantity = 1, itemSlot_id = 1, itemSlotSequence = 8 };
				inventory.Start(fodder, kept);

				BlackcombSacrificeResponse received = null;
				server.Run(inventory.client
					.SacrificeCharacters(new List<ItemInstanceDTO> { fodder }, 99)
					.WithSuccessHandler(resp => received = resp)
					.Execute(10f));

				Assert.Equal("/blackcomb-backend-service/blackcombSacrifice", server.path);
				BlackcombSacrificeRequest sent = JSON.Load(server.body).Make<BlackcombSacrificeRequest>();
				Assert.Equal(99UL, sent.requestHash);
				SacrificeItemRequest item = Assert.Single(sent.sacrificeItems);
				Assert.Equal(1, item.itemSlotId);
				Assert.Equal(7, item.itemSequenceId);

				Assert.NotNull(received);
				Assert.Null(inventory.items.GetItemInstanceByItemId(fodder.id));
				Assert.Same(kept, inventory.items.GetItemInstanceByItemId(kept.id));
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
