using online.common.services.iap;

/// <summary>
/// A store purchase as the billing flow reports it: the product, its price and the result.
/// </summary>
public class Transaction
{
    public string sku;
    public float price;
    public string result;
    public PurchaseResult purchaseResult;
    public string currency;
    public TalviNia.Store.PurchaseItem item;
    public string receipt;
    public online.common.services.itemtx.ItemTxResponse.TxOutputDTO itemTxOutput;
}
