/// <summary>
/// Two factions; Team1 has value zero, so it is the default.
/// </summary>
public enum FactionType
{
    Team1,
    Team2,
}
