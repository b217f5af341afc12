// Index of a world's difficulty in SimWorldDefinition.Difficulties.
public enum HomeDifficulty
{
	NORMAL,
	HARD,
	HEROIC
}
