/*
 * Defines string constants used as localisation keys for error popup texts. Each value equals its
 * constant's own name, and because they are const, each value is compiled into the code that uses
 * it.
 */
namespace DisplayedErrorCodes
{
    // The loc keys of the texts of error popups.
    public static class ER
    {
        public const string GAMEPLAY_APP_ERROR = "GAMEPLAY_APP_ERROR";
        public const string GAMEPLAY_APP_ERROR_CONTENT = "GAMEPLAY_APP_ERROR_CONTENT";
        public const string PREMIUM_CURRENCY_LOW = "PREMIUM_CURRENCY_LOW";
        public const string PREMIUM_CURRENCY_POPUP_WANNA_BUY = "PREMIUM_CURRENCY_POPUP_WANNA_BUY";
        public const string PREMIUM_CURRENCY_POPUP_LETS_GO = "PREMIUM_CURRENCY_POPUP_LETS_GO";
        public const string PREMIUM_CURRENCY_POPUP_NOT_NOW = "PREMIUM_CURRENCY_POPUP_NOT_NOW";
        public const string GENERIC_PLEASE_RESTART = "GENERIC_PLEASE_RESTART";
        public const string GENERIC_RETURN_TO_TITLE = "GENERIC_RETURN_TO_TITLE";
    }
}
