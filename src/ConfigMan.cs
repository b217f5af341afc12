/// <summary>
/// Settings of the game's texts: the tokens that stand for currency icons in localised strings.
/// </summary>
public class ConfigMan
{
	private static readonly ConfigMan instance = new ConfigMan();

	public string PremiumCurrencyIconTag = "{ORBS}";

	public static ConfigMan Get()
	{
		return instance;
	}
}
