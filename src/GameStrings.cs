/// <summary>
/// The names the inventory screen uses: its error code, app state, overlays (by screen name), localisation keys
/// (each key is its own value) and the presentation character's animator parameters.
/// </summary>
public static class GameStrings
{
	public const string Err_Inventory_Screen_Error_Message        = "InventoryScreen";

	public const string APP_STATE_INVENTORY                       = AppState.INVENTORY;

	public const string OVERLAY_TITLE_CURRENCYOVERLAY             = "CurrencyOverlayScreen";
	public const string OVERLAY_TITLE_LOADINGSCREEN               = ScreenManager.LoadingScreenOverlayKey;
	public const string TITLE_GAMELEVELUP                         = "GameLevelUpScreen";

	public const string SCRN_TITLE_INVENTORY                      = "SCRN_TITLE_INVENTORY";
	public const string SCRN_TITLE_TROOPINSPECTOR                 = "SCRN_TITLE_TROOPINSPECTOR";
	public const string SCRN_TITLE_TOKEN_TROOPNAME                = "{TROOPNAME}";
	public const string SCRN_TITLE_ERROR_POPUP                    = "SCRN_TITLE_ERROR_POPUP";
	public const string SCRN_TEXT_ERROR_POPUP_SUGGEST_RETRY       = "SCRN_TEXT_ERROR_POPUP_SUGGEST_RETRY";
	public const string SCRN_TITLE_INV_UPDATE_FAIL                = "SCRN_TITLE_INV_UPDATE_FAIL";
	public const string SCRN_TEXT_INV_UPDATE_FAIL                 = "SCRN_TEXT_INV_UPDATE_FAIL";

	public const string ANM_POWER_UP                              = "VFX";
	public const string HIT_TYPE                                  = "AttackType";
	public const string HIT                                       = "AttackTriggered";
}
