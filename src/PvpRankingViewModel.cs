
/// <summary>
/// View model class for pvp ranking list.
/// </summary>
public class PvpRankingViewModel
{
    public UserDefinition userDef;
    public bool isCentered;

    public PvpRankingViewModel()
    {
        userDef = new UserDefinition();
        userDef.Initialize();
    }

    public PvpRankingViewModel(UserDefinition def)
    {
        userDef = def;

        // set rank icon (1, 2, 3)
        if (userDef.rank >= 0 && userDef.rank < 3)
        {
            userDef.rankIcon = "NORSANOR_PVP_CW_Tab1Icon" + (userDef.rank + 1).ToString();
        }
    }
}
