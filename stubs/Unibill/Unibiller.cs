// Stand-in for Unibill's Unibiller, the billing front: no store is reached and nobody pays, so a purchase answers
// unpaid (cancelled) unless a test has paid for it (Pay, a test's own call: nothing else pays). A paid purchase answers
// with a receipt as a store makes it: the purchase data and the store's signature of it (the server checks it with the
// store's public key).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Unibill.Impl;

public static class Unibiller
{
	const string StorePrivateKey = "MIGHAgEAMBMGByqGSM49AgEGCCqGSM49AwEHBG0wawIBAQQg7XbKvDW0KOcGtc4AavESpLK7jPAey9IiiL3z99Qkn6ehRANCAASard8FZNiyBvncvVbnOiZq2f7hjX6t0DRYiD17+2aAuSj5ZnU+tztqd6yY4/5NKW2C9CtFHSCly251LrK8M8kx";

	static IBillingServiceCallback callback;
	static readonly List<string> paid = new List<string>();

	public static void ResetStaticVariables()
	{
		callback = null;
		paid.Clear();
	}

	public static void Initialise(IBillingServiceCallback billingCallback)
	{
		callback = billingCallback;
		callback.onSetupComplete(true);
	}

	// The next purchase of the product is paid.
	public static void Pay(string purchasableId)
	{
		paid.Add(purchasableId);
	}

	public static void initiatePurchase(string purchasableId, string developerPayload)
	{
		if (!paid.Remove(purchasableId))
		{
			Console.WriteLine("[Unibill] {0}: not paid", purchasableId);
			callback.onPurchaseCancelledEvent(purchasableId);
			return;
		}
		string orderId = Guid.NewGuid().ToString("N");
		string purchase = JsonConvert.SerializeObject(new Dictionary<string, string> { { "orderId", orderId }, { "productId", purchasableId }, { "developerPayload", developerPayload } });
		using (ECDsa store = ECDsa.Create())
		{
			store.ImportPkcs8PrivateKey(Convert.FromBase64String(StorePrivateKey), out _);
			string signature = Convert.ToBase64String(store.SignData(Encoding.UTF8.GetBytes(purchase), HashAlgorithmName.SHA256));
			callback.onPurchaseSucceeded(purchasableId, JsonConvert.SerializeObject(new Dictionary<string, string> { { "Payload", purchase }, { "Signature", signature } }), orderId);
		}
	}
}
