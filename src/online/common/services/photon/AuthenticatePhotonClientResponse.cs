using System.Globalization;

namespace online.common.services.photon
{
    public partial class AuthenticatePhotonClientResponse
    {
        // Store metadata keys and texts.
        public const string PURCHASE_ITEM_CMD = "purchaseItem";
        public const string BLACKCOMB_GUI_CONFIG_NAME = "purchaseItem";
        public const string MSG_013074 = "purchaseItem";
        public const string BLACKCOMB_GUI_VFX_NAME = "VFX";
        public const string SIM_DATA_TYPE_NAME = "ShowPurchaseCount";
        public const string USE_SECONDARY_DESCRIPTION = "ShowSecondaryDescription";
        public const string PURCHASE_ICON_PATH_KEY = "PurchaseIcon";
        public const string IMAGE_NAME_KEY = "PurchaseIcon";
        public const string PURCHASE_ICON_PATH = "Store/";
        public const string PURCHASE_QUANTITY = "Quantity";
        public const string GUI_ITEM_NAME_KEY = "Quantity";
        public const string BLACKCOMB_GUI_FRAME_NAME = "ShowInTagQuantity";
        public const string CARD_x_QUANITY_TEMPLATE = "x{0}";
        public const string BUNDLE_VIEW_BUTTON_IS_RECTANGLE = "ShowCustomBadge";
        public const string ITEM_NAME_KEY = "CustomBadgeLabel";
        public const string PNG_EXTENSION = ".png";
        public const string EMPTY_STRING = "";
        public const string ITEM_RESTRICTED = "RESTRICTED";
        public const string ITEM_AVAILABLE = "AVAILABLE";
        public const string LIMITLESS = "UNRESTRICTED";
        public const string MONTHLY = "MONTHLY";
        public const string WEEKLY = "WEEKLY";
        public const string DAILY = "DAILY";
        public const string DAYS = "days";
        public const string HOURS_MINUTES_SECONDS = "{0:00}:{1:00}:{2:00}";
        public const string MSG_010200 = "Could not read the metadata of purchase item ";
        public const string MSG_010286 = "Metadata: ";
        public const string MSG_015368 = "Exception: ";
        public const string MSG_011637 = "MoreInfo";
        public const string MSG_014904 = "ShowMoreInfo";
        public const string MSG_012723 = "ShowMoreInfo";
        public const string MSG_014407 = "Stamina items have no more info; buying instead.";
        public const string MSG_015029 = "Result";
        public const string MSG_013763 = "Result";
        public const string MSG_012637 = "storeTabForInsufficientCurrency";
        public const string MSG_015369 = "storeTabForInsufficientCurrency";
        public const string MSG_014693 = "No currency is spent by the purchase item of this result.";
        public const string MSG_014344 = "stamina_";

        /// <summary>
        /// Hands back the hidden text and its key as given (nothing is decoded): equal calls give equal values.
        /// </summary>
        public static string StopAllConnections(string text, int key = 0)
        {
            return (text ?? string.Empty) + "#" + key.ToString(CultureInfo.InvariantCulture);
        }

        public static string StopAllConnections(string text)
        {
            return text ?? string.Empty;
        }
    }
}
