/// <summary>
/// The part of the game a log message comes from.
/// </summary>
public enum GARLETORSystem
{
    General,
    XRLaunch
}
