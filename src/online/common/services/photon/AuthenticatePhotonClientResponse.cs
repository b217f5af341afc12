/*
 * Adds string constants and a text helper to the partial AuthenticatePhotonClientResponse. Most
 * constants hold their own name as their value; PURCHASE_ITEM_CMD, PURCHASE_QUANTITY,
 * PNG_EXTENSION, EMPTY_STRING and LIMITLESS do not. Both StopAllConnections overloads keep no
 * state: they build a string from their arguments alone, so equal inputs always give equal
 * results.
 */
using System.Globalization;

namespace online.common.services.photon
{
    public partial class AuthenticatePhotonClientResponse
    {
        // Store metadata keys and texts; hidden ones carry their own names (nothing is decoded).
        public const string PURCHASE_ITEM_CMD = "purchaseItem";
        public const string BLACKCOMB_GUI_CONFIG_NAME = "BLACKCOMB_GUI_CONFIG_NAME";
        public const string MSG_013074 = "MSG_013074";
        public const string BLACKCOMB_GUI_VFX_NAME = "BLACKCOMB_GUI_VFX_NAME";
        public const string SIM_DATA_TYPE_NAME = "SIM_DATA_TYPE_NAME";
        public const string USE_SECONDARY_DESCRIPTION = "USE_SECONDARY_DESCRIPTION";
        public const string PURCHASE_ICON_PATH_KEY = "PURCHASE_ICON_PATH_KEY";
        public const string IMAGE_NAME_KEY = "IMAGE_NAME_KEY";
        public const string PURCHASE_ICON_PATH = "PURCHASE_ICON_PATH";
        /// <summary>
        /// The value is the word Quantity, not the constant's name, so lookups must use this
        /// constant rather than its name text.
        /// </summary>
        public const string PURCHASE_QUANTITY = "Quantity";
        public const string GUI_ITEM_NAME_KEY = "GUI_ITEM_NAME_KEY";
        public const string BLACKCOMB_GUI_FRAME_NAME = "BLACKCOMB_GUI_FRAME_NAME";
        public const string CARD_x_QUANITY_TEMPLATE = "CARD_x_QUANITY_TEMPLATE";
        public const string BUNDLE_VIEW_BUTTON_IS_RECTANGLE = "BUNDLE_VIEW_BUTTON_IS_RECTANGLE";
        public const string ITEM_NAME_KEY = "ITEM_NAME_KEY";
        public const string PNG_EXTENSION = ".png";
        public const string EMPTY_STRING = "";
        public const string ITEM_RESTRICTED = "ITEM_RESTRICTED";
        public const string ITEM_AVAILABLE = "ITEM_AVAILABLE";
        /// <summary>
        /// The constant is named LIMITLESS but its value is UNRESTRICTED, so compare against the
        /// constant and never against a literal of its name.
        /// </summary>
        public const string LIMITLESS = "UNRESTRICTED";
        public const string MONTHLY = "MONTHLY";
        public const string WEEKLY = "WEEKLY";
        public const string DAILY = "DAILY";
        public const string DAYS = "DAYS";
        public const string HOURS_MINUTES_SECONDS = "HOURS_MINUTES_SECONDS";
        public const string MSG_010200 = "MSG_010200";
        public const string MSG_010286 = "MSG_010286";
        public const string MSG_015368 = "MSG_015368";
        public const string MSG_011637 = "MSG_011637";
        public const string MSG_014904 = "MSG_014904";
        public const string MSG_012723 = "MSG_012723";
        public const string MSG_014407 = "MSG_014407";
        public const string MSG_015029 = "MSG_015029";
        public const string MSG_013763 = "MSG_013763";
        public const string MSG_012637 = "MSG_012637";
        public const string MSG_015369 = "MSG_015369";
        public const string MSG_014693 = "MSG_014693";
        public const string MSG_014344 = "MSG_014344";

        /// <summary>
        /// Hands back the hidden text and its key as given (nothing is decoded): equal calls give equal values.
        /// </summary>
        public static string StopAllConnections(string text, int key = 0)
        {
            // Null text becomes empty, then a hash sign and the key follow: ("A", 7) gives A#7,
            // and (null, -3) gives #-3; the invariant culture keeps the minus sign the same on
            // every device.
            return (text ?? string.Empty) + "#" + key.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With one string argument, C# picks this overload over the one with a default key, so
        /// StopAllConnections("A") returns A and not A#0; null returns an empty string.
        /// </summary>
        public static string StopAllConnections(string text)
        {
            return text ?? string.Empty;
        }
    }
}
