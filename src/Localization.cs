using TalviNia;

// Class: Localization
//
// Texts of the PvP stats, reward and user labels, in the selected language: each is read
// from LocManager under its own name as key (a text given to LocManager again comes back as itself).
//
public static class Localization
{
	public static string PVP_CUP_NOT_RECORDED  { get { return Get("PVP_CUP_NOT_RECORDED"); } }
	public static string PVP_TIER_NOT_RECORDED { get { return Get("PVP_TIER_NOT_RECORDED"); } }
	public static string PVP_RANK_NOT_RECORDED { get { return Get("PVP_RANK_NOT_RECORDED"); } }
	public static string PVP_WL_NOT_RECORDED   { get { return Get("PVP_WL_NOT_RECORDED"); } }
	public static string WIN_CUP_PROGRESS      { get { return Get("WIN_CUP_PROGRESS"); } }
	public static string WIN_CUP_CURRENT       { get { return Get("WIN_CUP_CURRENT"); } }
	public static string WIN_CUP_MATCHES       { get { return Get("WIN_CUP_MATCHES"); } }
	public static string DEFEND_CUP_PROGRESS   { get { return Get("DEFEND_CUP_PROGRESS"); } }
	public static string DEFEND_CUP_CURRENT    { get { return Get("DEFEND_CUP_CURRENT"); } }
	public static string DEFEND_CUP_MATCHES    { get { return Get("DEFEND_CUP_MATCHES"); } }
	public static string REWARD_NEEDED_RANK    { get { return Get("REWARD_NEEDED_RANK"); } }
	public static string USER_LEVEL            { get { return Get("USER_LEVEL"); } }
	public static string USER_RANK             { get { return Get("USER_RANK"); } }
	public static string NOT_APPLICABLE        { get { return Get("NOT_APPLICABLE"); } }

	// Nothing is kept between runs: every text is read when asked for.
	public static void ResetStaticVariables()
	{
	}

	private static string Get(string key)
	{
		return LocManager.Instance.GetLocString(key);
	}
}
