// Store tabs by the currency they sell, as RealMoneyStoreScreen2.Setup takes them (the premium tab is the store's default).
public enum CurrencyType
{
    PREMIUM_CURRENCY = ERealMoneyCurrencyState.Premium,
}
