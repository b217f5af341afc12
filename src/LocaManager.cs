using TalviNia;

// The interaction visuals' way to the localised strings of LocManager.
public static class LocaManager
{
	public static string GetText(string key)
	{
		return LocManager.Instance.GetLocString(key);
	}
}
