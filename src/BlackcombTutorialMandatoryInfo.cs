// Tutorial events the home screen sends (by name) when the player switches the map between campaign and dungeons.
public enum BlackcombTutorialMandatoryInfo
{
	CAMPAIGN,
	DUNGEONS
}
