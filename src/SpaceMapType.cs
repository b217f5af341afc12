// The space maps of the home screen: the campaign's worlds, the Brave New
// World dungeon and the Time Rift dungeons.
public enum SpaceMapType
{
    Campaign,
    BNW_Dungeon,
    TR_Dungeon,
}
