public partial class LootResultScreenPopup
{
    // Loc keys of the titles, one for each way of filling the screen.
    const string _scuplodmersaws = "LOOT_RESULT_TITLE_SPECIAL";
    const string _dolpertyDature = "LOOT_RESULT_TITLE";
    const string _amongoodDeken = "LOOT_RESULT_TITLE_SINGLE";
    const string _deaherJasers = "LOOT_RESULT_TITLE_ITEMS";

    // Loc keys of the result line: one reward, or a count of rewards put in for the token.
    const string _geornyStolt = "LOOT_RESULT_ONE_REWARD";
    const string _sardlyonthZion = "LOOT_RESULT_REWARDS";
    const string _disditeBagude = "COUNT";
    const string _strayGristlyStale = "LOOT_RESULT_ONE_ITEM";
    const string _querelryMok = "LOOT_RESULT_ITEMS";
    const string _vikalFlagdyl = "COUNT";
    const string _hookStolokeThermim = "LOOT_RESULT_ONE_SPECIAL_REWARD";
    const string _moxlepackDoentoebe = "LOOT_RESULT_SPECIAL_REWARDS";
    const string _cetyl_Feor = "COUNT";

    // Loc key of the tag put on a reward once sold.
    const string _tigeTepty = "LOOT_RESULT_SOLD";

    [UnityEngine.SerializeField]
    UIWidget.Pivot tooltipPivot = UIWidget.Pivot.Bottom;
}
