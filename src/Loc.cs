// Localisation keys of the PvP opponent-list refresh popup.
public static class Loc
{
	public const string kKEY_PVP_REFRESH_PAID_DESCRIPTION = "PVP_REFRESH_PAID_DESCRIPTION";
	public const string kKEY_PVP_REFRESH_FREE_DESCRIPTION = "PVP_REFRESH_FREE_DESCRIPTION";
}
