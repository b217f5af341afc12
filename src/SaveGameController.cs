// Keys of a saved game's data (SaveGameDescription.saveGameData): the player's level and experience when it was saved.
public static class SaveGameController
{
	public const string KEY_CUR_LVL = "level";
	public const string KEY_CUR_EXP = "experience";
}
