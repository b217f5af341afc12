// The store tab that sells each currency for real money.
public static class ERealMoneyCurrencyState
{
    public const int Premium = (int)RealMoneyStoreScreenTab.InAppPurchases;
}
