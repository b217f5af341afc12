using TalviNia;

public partial class SettingsService
{
    // The language the player picked; stored with the other settings and handed to the LocManager on save.
    public LanguageCode Language { get; set; }
}
