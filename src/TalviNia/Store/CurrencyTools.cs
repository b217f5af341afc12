/*
 * Looks up a display currency symbol for an ISO 4217 style code by matching the code against a
 * fixed table of currency identifiers. Each table key packs a number, the code and a name,
 * separated by underscores, and only the text between the first two underscores is compared. The
 * lookup scans the whole table on every call rather than indexing by code, so keys can keep their
 * descriptive form. A caller that gets false is expected to keep whatever symbol it already had.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalviNia.Store
{
	/// <summary>
	/// Holds no state beyond the read-only lookup table, so its method can be called from anywhere
	/// without setup.
	/// </summary>
	public static class CurrencyTools
	{

		/// <summary>
		/// Tries to return the correct currency symbol for the 
		/// given ISOCurrencySymbol (See http://en.wikipedia.org/wiki/ISO_4217)
		/// </summary>
		/// <param name="ISOCurrencySymbol"></param>
		/// <param name="symbol"></param>
		/// <returns>true if could be found, false otherwise</returns>
		public static bool TryGetCurrencySymbol(string ISOCurrencySymbol, out string symbol) {
			// Each key is split on '_' and element 1 is compared ordinally and case-sensitively;
			// every key has at least two underscores, so the index never fails, and no two keys
			// share a code, so at most one entry matches. For example "EUR" matches "642_EUR_Euro"
			// and yields "€", while "eur", "MXN" or null match nothing and leave symbol null. Some
			// entries map a code to its own text, so "JPY" succeeds with "JPY".
			symbol = hardCodedMapping.Where(pair => pair.Key.Split('_')[1] == ISOCurrencySymbol).Select(pair => pair.Value).FirstOrDefault();
			// No table value is null, so a null result means only that no key carried the code.
			return symbol != null;
		}

		/// <summary>
		/// Maps currency identifiers, each holding its ISO code between its first two underscores, to their currency symbols.
		/// </summary>
		private static Dictionary<string, string> hardCodedMapping = new Dictionary<string, string>() {
                { "040_AED_UAE Dirham", "AED" },
                { "044_AFN_Afghani", "؋" },
                { "045_ALL_Lek", "Lek" },
                { "054_ANG_Netherlands Antillean Guilder", "ƒ" },
                { "056_AON_Kwanza", "AON" },
                { "059_ARS_Argentine Peso", "$" },
                { "060_ARY_? Bolivar", "ARY" },
                { "069_Ar$_Austral", "Ar$" },
                { "074_AUD_Australian Dollar", "$" },
                { "084_BBD_Barbados Dollar", "$" },
                { "090_BGN_Bulgarian Lev", "лв" },
                { "091_BHD_Bahraini Dinar", "BHD" },
                { "094_BIF_Burundian Franc", "FBu" },
                { "096_BMD_Bermudian Dollar", "$" },
                { "098_B$_Boliviano (ISO : Coupled with BOV)", "B$" },
                { "100_BOP_Peso boliviano", "Bs." },
                { "102_BRL_Brazilian Real", "R$" },
                { "108_BSD_Bahamian Dollar", "$" },
                { "116_BTN_Bhutanese Ngultrum", "BTN" },
                { "118_BUK_(Burmese Kyat)", "Ks" },
                { "120_BWP_Botswanan Pula", "P" },
                { "124_BYR_Belarussian Ruble", "Belarussian Ruble" },
                { "130_BZD_Belize Dollar", "BZ$" },
                { "136_CAD_Canadian Dollar", "$" },
                { "140_CDF_Franc Congolais (Congolese Franc)", "CDF" },
                { "148_CHF_Swiss Franc", "CHF" },
                { "152_CLP_Chilean Peso", "$" },
                { "156_CNY_Yuan Renminbi", "¥" },
                { "170_COP_Colombian Peso", "$" },
                { "176_CRC_Costa Rican Colon", "₡" },
                { "180_CYP_Cyprus Pound", "£" },
                { "191_CZK_Czech Republic Koruna", "Kč" },
                { "208_DKK_Danish Krone", "kr." },
                { "230_DOP_Dominican Peso", "RD$" },
                { "232_DZD_Algerian Dinar", "DZD" },
                { "233_EEK_Kroon", "kr" },
                { "248_KCV_(EUR Z/St)... That's Euro :)", "€" },
                { "276_FIM_Markka", "FIM" },
                { "280_FKP_Falkland Islands (Malvinas) Pound", "£" },
                { "300_GRD_Greece Drachma", "Ar" },
                { "320_GTQ_Guatemalan Quetzal", "Q" },
                { "324_FGT_(Guinea-Bissau currency; merged to XOF in 1997)", "SIT" },
                { "348_HUF_Hungary Forint", "Ft" },
                { "352_ISK_Iceland Krona", "kr." },
                { "360_IDR_Indonesian Rupiah", "Rp" },
                { "364_IRR_Iranian Rial", "Rp" },
                { "376_ILS_Israeli New Shekel", "₪" },
                { "380_ITL_Italy Lira", "ITL" },
                { "388_JMD_Jamaica Dollar", "J$" },
                { "392_JPY_Japanese Yen", "JPY" },
                { "400_JOD_Jordanian Dinar", "JOD" },
                { "404_KES_Kenyan Shilling", "KSh" },
                { "408_KPW_Korean People's Republic Won", "₩" },
                { "410_KRW_South Korean Won", "₩" },
                { "414_KWD_Kuwaiti Dinar", "KWD" },
                { "417_LAK_Lao Kip", "LAK" },
                { "426_LSL_Lesotho Loti", "L" },
                { "430_LRD_Liberian Dollar", "$" },
                { "442_LUF_Luxembourg Franc", "₣" },
                { "4,94_MGr_Malagascy Republic Franc", "MGr" },
                { "496_MNT_Mongolian Tugrik", "T" },
                { "504_MAD_Moroccan Dirham", "MAD" },
                { "512_OMR_Rial Omani", "OMR" },
                { "524_NPR_Nepalese Rupee", "NPR" },
                { "528_NLG_Netherlands Guilder", "ƒ" },
                { "554_NZD_New Zealand Dollar", "$" },
                { "566_NGN_Nigerian Naira", "₦" },
                { "578_NOK_Norwegian Krone", "kr" },
                { "590_PAB_Panamanian Balboa", "B/." },
                { "604_PEN_Peruvian Nuevo Sol", "S/." },
                { "608_PHP_Philippine Peso", "₱" },
                { "642_EUR_Euro", "€" },
                { "643_RUB_Rouble", "РУБ" },
                { "646_RWF_Rwanda Franc", "RWF" },
                { "654_SHP_Saint Helena Pound", "£" },
                { "642 > 703_SIT_Slovenian Tolar", "SIT" },
                { "680_SRD_Surinam Dollar", "$" },
                { "678_STD_Saint Thomas & Prince Dobra", "STD" },
                { "710_ZAR_South African Rand", "R" },
                { "724_ESP_Spanish Peseta", "₧" },
                { "752_SEK_Swedish Krona", "kr" },
                { "756_CHW_(WIR banking-credit)? Swiss franc", "CHW" },
                { "760_SYP_Syrian Pound", "SYP" },
                { "776_TOP_(Tongan Pa'anga)", "T$" },
                { "780_TTD_Trinidad and Tobago Dollar", "TT$" },
                { "788_TND_Tunisian Dinar", "DT" },
                { "792_TRL_Turkey Lira", "TRL" },
                { "804_UAK_Karbovanet", "₴" },
                { "800_UGX_Ugandan Shilling", "USh" },
                { "220_UKL_(united Kingdom Pound Sterlings)", "£" },
                { "826_GBP_United Kingdom Pounds", "£" },
                { "840_USD_United States Dollar", "US$" },
                { "858_UYP_Uruguayan Peso", "$U" },
                { "860_UZS_Sum", "Sum" },
                { "862_VEB_Bolivar", "Bs" },
                { "882_WST_Tala", "WS$" },
                { "886_YER_Yemeni Rial", "YER" },
                { "891_YUM_Yugoslav Dinar", "РСД" },
                { "894_ZMK_Zambian Kwacha", "ZK" },
                { "958_ZRE_Zaire (1 Zaire = 100 Makuta)", "ZRE" }
            };
	}
}
