using UnityEngine;

/// <summary>
/// First stop of every finished store transaction: the items that a verified purchase granted reach the player's
/// item caches; the game's handlers then act on it.
/// </summary>
public static class PurchaseHandler
{
	public static void ResetStaticVariables()
	{
	}

	public static void HandlePurchase(Transaction transaction)
	{
		if (transaction == null)
		{
			return;
		}

		Debug.Log("PurchaseHandler: transaction " + transaction.sku + " " + transaction.result + " (" + transaction.price + ")");
		if (transaction.itemTxOutput != null && IAPManager.Instance.ItemTxClient != null)
		{
			IAPManager.Instance.ItemTxClient.UpdateUserCache(transaction.itemTxOutput);
		}
	}
}
