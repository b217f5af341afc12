using System.Collections.Generic;
using TalviNia.Store;

/// <summary>
/// A catalog of the store: its name and the items it offers, in the order the store shows them.
/// </summary>
public class PurchaseCatalog
{
	public string name;
	public List<PurchaseItem> purchaseItems = new List<PurchaseItem>();
}
