// Stand-in for the game's server: /iap/verify, the check of a real-money purchase's store receipt. A receipt is good
// when the store's key signed its purchase data, the data names the product asked for, and its order was not redeemed
// before; a good one grants the product's items (IapProducts) to the player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using online.common.services.iap;

namespace StandInServer
{
	public partial class GameServer
	{
		// The public half of the key that the store (the billing stand-in) signs its receipts with.
		private const string StorePublicKey = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEmq3fBWTYsgb53L1W5zomatn+4Y1+rdA0WIg9e/tmgLko+WZ1Prc7anesmOP+TSltgvQrRR0gpctudS6yvDPJMQ==";

		// Real-money products on sale: product id -> the item definition ids and quantities granted, in pairs.
		public readonly Dictionary<string, long[]> IapProducts = new Dictionary<string, long[]>();
		private readonly HashSet<string> redeemedOrders = new HashSet<string>();

		private object VerifyPurchase(Route route, object request, object response)
		{
			VerifyPurchaseResponse resp = (VerifyPurchaseResponse)response;
			resp.results = (((VerifyPurchaseRequest)request).requests ?? new PurchaseRequest[0]).Select(Verify).ToArray();
			return resp;
		}

		private PurchaseResult Verify(PurchaseRequest purchase)
		{
			PurchaseResult result = new PurchaseResult
			{
				productId = purchase.productId,
				receipt = purchase.receipt,
				price = purchase.price,
				currencyType = purchase.currencyType,
				cookie = purchase.cookie,
				purchaseTime = DateTime.UtcNow,
				redemptionTime = DateTime.UtcNow
			};
			Dictionary<string, string> receipt = Read(purchase.receipt);
			Dictionary<string, string> data = receipt != null && receipt.ContainsKey("Payload") && receipt.ContainsKey("Signature")
				&& Signed(receipt["Payload"], receipt["Signature"]) ? Read(receipt["Payload"]) : null;
			long[] product;
			if (data == null || !data.ContainsKey("orderId") || !data.ContainsKey("productId"))
			{
				result.result = PurchaseResult.Result.INVALID_RECEIPT;
			}
			else if (data["productId"] != purchase.productId || !IapProducts.TryGetValue(purchase.productId, out product))
			{
				result.result = PurchaseResult.Result.WRONG_PRODUCT;
			}
			else if (!redeemedOrders.Add(data["orderId"]))
			{
				result.result = PurchaseResult.Result.PREVIOUSLY_REDEEMED;
			}
			else
			{
				result.result = PurchaseResult.Result.SUCCESS;
				result.itemTxOutput = PlayerState.TxOutput(Enumerable.Range(0, product.Length / 2).Select(i => Player.Credit(product[2 * i], (int)product[2 * i + 1])));
			}
			return result;
		}

		private static Dictionary<string, string> Read(string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static bool Signed(string data, string signature)
		{
			using (ECDsa store = ECDsa.Create())
			{
				store.ImportSubjectPublicKeyInfo(Convert.FromBase64String(StorePublicKey), out _);
				try
				{
					return store.VerifyData(Encoding.UTF8.GetBytes(data), Convert.FromBase64String(signature), HashAlgorithmName.SHA256);
				}
				catch (FormatException)
				{
					return false;
				}
			}
		}
	}
}
