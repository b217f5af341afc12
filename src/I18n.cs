// Class: I18n
//
// Texts shown before the localisation files are loaded (the error popup of the boot, in the
// device's language), and keys of the boot's error messages.
//
public static class I18n
{
	public const string Missing = "MISSING";

	public const string Ok = "OK";
	public const string OkFrench = "OK";
	public const string OkItalian = "OK";
	public const string OkGerman = "OK";
	public const string OkSpanish = "Aceptar";
	public const string OkPortuguese = "OK";

	public const string ErrorTitle = "Error";
	public const string ErrorTitleFrench = "Erreur";
	public const string ErrorTitleItalian = "Errore";
	public const string ErrorTitleGerman = "Fehler";
	public const string ErrorTitleSpanish = "Error";
	public const string ErrorTitlePortuguese = "Erro";

	public const string ERROR_INITIALIZING_GAMEPART1 = "ERROR_INITIALIZING_GAMEPART1";
	public const string GENERAL_RESET_APP = "GENERAL_RESET_APP";
}
