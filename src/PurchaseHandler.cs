using UnityEngine;

/// <summary>
/// First stop of every finished store transaction: logs it and counts the session's purchases; the game's
/// handlers then act on it.
/// </summary>
public static class PurchaseHandler
{
	static int s_PurchasesThisSession;

	public static void ResetStaticVariables()
	{
		s_PurchasesThisSession = 0;
	}

	public static void HandlePurchase(Transaction transaction)
	{
		if (transaction == null)
		{
			return;
		}

		++s_PurchasesThisSession;
		Debug.Log("PurchaseHandler: transaction " + s_PurchasesThisSession + " of the session: " + transaction.sku + " " + transaction.result + " (" + transaction.price + ")");
	}
}
