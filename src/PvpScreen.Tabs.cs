using System.Collections.Generic;

public partial class PvpScreen
{
    private PvpScreen.Tabs currentTab = (PvpScreen.Tabs)(-1);    // none yet, so that the first SetTab applies
    private Dictionary<PvpScreen.Tabs, UIButton> btnDic;

    // The tabs of the PvP screen, in the order of its StateCollection's states.
    public enum Tabs
    {
        Matchup,
        Defense,
        Ranking,
        Rewards,
    }
}
