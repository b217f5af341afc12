/// <summary>
/// The graphics quality levels of the settings, lowest first.
/// </summary>
public enum QUALITY
{
    Quality0,
    Quality1,
    Quality2
}
