public partial class EvolutionNotificationWidget
{
    // The panel or list element the widget sits in, whose item it checks for evolution.
    public enum UpdateSource
    {
        TALISMAN_INFO_PANEL,
        TALISMAN_SLOT,
        TALISMAN_LIST_ELEMENT,
        CHARACTER_LIST_ELEMENT,
        CHARACTER_STATS_PANEL
    }

    public UpdateSource itemType;
}
