/*
 * Adds the three quality levels and settable Language and Quality properties.
 */
using TalviNia;

public partial class SettingsService
{
    public enum QUALITY
    {
        Quality1,
        Quality2,
        Quality3
    }

    public LanguageCode Language { get; set; }

    public QUALITY Quality { get; set; }
}
