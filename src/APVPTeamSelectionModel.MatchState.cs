public partial class APVPTeamSelectionModel
{
    /// <summary>
    /// Holds None, the enum's default, until something assigns it.
    /// </summary>
    private APVPMatchManager.APVPMatchState apvpMatchState;
}
