// The store tab that sells a kind of item (the store screen opens on a tab index).
public static class StoreItemType
{
    public const int Booster = (int)RealMoneyStoreScreenTab.InAppPurchases;
}
