// The tabs of the store screen, in the order the store's catalogs show them.
public enum RealMoneyStoreScreenTab
{
    InAppPurchases,
    VirtualCurrency,
    FreeStamina,
    TimedIAPs
}
