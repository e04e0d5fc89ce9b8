/*
 * Builds two static lookup tables once and answers lookups against them. Countries maps a short
 * code to a culture name, for example "ENU" to "en-US", and Currencies maps a three-letter
 * currency code to a display symbol, for example "EUR" to "€". The static constructor fills both
 * dictionaries before GetSymbol or GetCountryCode can run, so neither lookup sees an empty table.
 * Both lookups return the text "missing" instead of throwing when a code is not present.
 */
using System.Collections.Generic;

namespace Alvario.Modules.Payment
{

	public static class CurrencyList {

		/// <summary>
		/// Public and static, so any caller can replace or change this table, and GetCountryCode
		/// reads whatever instance is stored at the time of the call.
		/// </summary>
		public static Dictionary<string, string> Countries;
		/// <summary>
		/// Public and static like Countries; GetSymbol reads this instance, so an entry added here
		/// later becomes visible to every caller.
		/// </summary>
		public static Dictionary<string, string> Currencies;

		/// <summary>
		/// Runs once per application domain before the first access to the class. Dictionary.Add
		/// throws on a duplicate key, so repeating any key below would fail type initialization and
		/// leave the whole class unusable.
		/// </summary>
		static CurrencyList()
		{
			// Both tables are filled in local variables first and only then assigned to the public
			// fields.
			Dictionary<string, string> countries = new Dictionary<string, string>();
			countries.Add("AFK", "af-ZA");
			countries.Add("SQI", "sq-AL");
			countries.Add("ARG", "ar-DZ");
			countries.Add("ARH", "ar-BH");
			countries.Add("ARE", "ar-EG");
			countries.Add("ARI", "ar-IQ");
			countries.Add("ARJ", "ar-JO");
			countries.Add("ARK", "ar-KW");
			countries.Add("ARB", "ar-LB");
			countries.Add("ARL", "ar-LY");
			countries.Add("ARM", "ar-MA");
			countries.Add("ARO", "ar-OM");
			countries.Add("ARQ", "ar-QA");
			countries.Add("ARA", "ar-SA");
			countries.Add("ARS", "ar-SY");
			countries.Add("ART", "ar-TN");
			countries.Add("ARU", "ar-AE");
			countries.Add("ARY", "ar-YE");
			countries.Add("EUQ", "eu-ES");
			countries.Add("BEL", "be-BY");
			countries.Add("BGR", "bg-BG");
			countries.Add("ZHH", "zh-HK");
			countries.Add("ZHI", "zh-SG");
			countries.Add("CHT", "zh-TW");
			countries.Add("HRV", "hr-HR");
			countries.Add("CSY", "cs-CZ");
			countries.Add("DAN", "da-DK");
			countries.Add("NLB", "nl-BE");
			countries.Add("ENA", "en-AU");
			countries.Add("ENL", "en-BZ");
			countries.Add("ENC", "en-CA");
			countries.Add("ENI", "en-IE");
			countries.Add("ENJ", "en-JM");
			countries.Add("ENZ", "en-NZ");
			countries.Add("ENS", "en-ZA");
			countries.Add("ENT", "en-TT");
			countries.Add("ENG", "en-GB");
			countries.Add("ENU", "en-US");
			countries.Add("ETI", "et-EE");
			countries.Add("FOS", "fo-FO");
			countries.Add("FAR", "fa-IR");
			countries.Add("FIN", "fi-FI");
			countries.Add("FRB", "fr-BE");
			countries.Add("FRC", "fr-CA");
			countries.Add("FRL", "fr-LU");
			countries.Add("FRS", "fr-CH");
			countries.Add("DEA", "de-AT");
			countries.Add("DEC", "de-LI");
			countries.Add("DEL", "de-LU");
			countries.Add("DES", "de-CH");
			countries.Add("ELL", "el-GR");
			countries.Add("HEB", "he-IL");
			countries.Add("HIN", "hi-IN");
			countries.Add("HUN", "hu-HU");
			countries.Add("ISL", "is-IS");
			countries.Add("ITS", "it-CH");
			countries.Add("JPN", "ja-JP");
			countries.Add("KOR", "ko-KR");
			countries.Add("LVI", "lv-LV");
			countries.Add("LTH", "lt-LT");
			countries.Add("MKD", "mk-MK");
			countries.Add("PLK", "pl-PL");
			countries.Add("PTB", "pt-BR");
			countries.Add("ROM", "ro-RO");
			countries.Add("RUS", "ru-RU");
			countries.Add("SKY", "sk-SK");
			countries.Add("SLV", "sl-SI");
			countries.Add("ESS", "es-AR");
			countries.Add("ESB", "es-BO");
			countries.Add("ESL", "es-CL");
			countries.Add("ESO", "es-CO");
			countries.Add("ESC", "es-CR");
			countries.Add("ESD", "es-DO");
			countries.Add("ESF", "es-EC");
			countries.Add("ESE", "es-SV");
			countries.Add("ESG", "es-GT");
			countries.Add("ESH", "es-HN");
			countries.Add("ESM", "es-MX");
			countries.Add("ESI", "es-NI");
			countries.Add("ESA", "es-PA");
			countries.Add("ESZ", "es-PY");
			countries.Add("ESR", "es-PE");
			// Keys use the default comparer, so lookups are exact and case-sensitive: only "ES"
			// finds this entry, while "es" or "ESP" return "missing".
			countries.Add("ES", "es-PR");
			countries.Add("ESY", "es-UY");
			countries.Add("ESV", "es-VE");
			countries.Add("SVF", "sv-FI");
			countries.Add("THA", "th-TH");
			countries.Add("TRK", "tr-TR");
			countries.Add("UKR", "uk-UA");
			countries.Add("URD", "ur-PK");
			countries.Add("VIT", "vi-VN");
			Countries = countries;

			Dictionary<string, string> currencies = new Dictionary<string, string>();
			currencies.Add("AED", "د.إ.\u200F");
			currencies.Add("AFN", "؋ ");
			currencies.Add("ALL", "Lek");
			currencies.Add("AMD", "դր.");
			// Many codes share "$" (ARS, AUD, CAD, USD and others), so a symbol cannot be mapped
			// back to a single currency code.
			currencies.Add("ARS", "$");
			currencies.Add("AUD", "$");
			currencies.Add("AZN", "man.");
			currencies.Add("BAM", "KM");
			currencies.Add("BDT", "৳");
			currencies.Add("BGN", "лв.");
			currencies.Add("BHD", "د.ب.\u200F ");
			currencies.Add("BND", "$");
			currencies.Add("BOB", "$b");
			currencies.Add("BRL", "R$");
			currencies.Add("BYR", "р.");
			currencies.Add("BZD", "BZ$");
			currencies.Add("CAD", "$");
			currencies.Add("CHF", "fr.");
			currencies.Add("CLP", "$");
			currencies.Add("CNY", "¥");
			currencies.Add("COP", "$");
			currencies.Add("CRC", "₡");
			currencies.Add("CSD", "Din.");
			currencies.Add("CZK", "Kč");
			currencies.Add("DKK", "kr.");
			currencies.Add("DOP", "RD$");
			currencies.Add("DZD", "DZD");
			currencies.Add("EEK", "kr");
			currencies.Add("EGP", "ج.م.\u200F ");
			currencies.Add("ETB", "ETB");
			currencies.Add("EUR", "€");
			currencies.Add("GBP", "£");
			currencies.Add("GEL", "Lari");
			currencies.Add("GTQ", "Q");
			currencies.Add("HKD", "HK$");
			currencies.Add("HNL", "L.");
			currencies.Add("HRK", "kn");
			currencies.Add("HUF", "Ft");
			currencies.Add("IDR", "Rp");
			currencies.Add("ILS", "₪");
			currencies.Add("INR", "रु");
			currencies.Add("IQD", "د.ع.\u200F ");
			currencies.Add("IRR", "ريال ");
			currencies.Add("ISK", "kr.");
			currencies.Add("JMD", "J$");
			currencies.Add("JOD", "د.ا.\u200F ");
			currencies.Add("JPY", "¥");
			currencies.Add("KES", "S");
			currencies.Add("KGS", "сом");
			currencies.Add("KHR", "៛");
			currencies.Add("KRW", "₩");
			currencies.Add("KWD", "د.ك.\u200F ");
			currencies.Add("KZT", "Т");
			currencies.Add("LAK", "₭");
			currencies.Add("LBP", "ل.ل.\u200F ");
			currencies.Add("LKR", "රු.");
			currencies.Add("LTL", "Lt");
			currencies.Add("LVL", "Ls");
			currencies.Add("LYD", "د.ل.\u200F ");
			currencies.Add("MAD", "د.م.\u200F ");
			currencies.Add("MKD", "ден.");
			currencies.Add("MNT", "₮");
			currencies.Add("MOP", "MOP");
			currencies.Add("MVR", "ރ.");
			currencies.Add("MXN", "$");
			currencies.Add("MYR", "RM");
			currencies.Add("NIO", "N");
			currencies.Add("NOK", "kr");
			currencies.Add("NPR", "रु");
			currencies.Add("NZD", "$");
			currencies.Add("OMR", "ر.ع.\u200F ");
			currencies.Add("PAB", "B/.");
			currencies.Add("PEN", "S/.");
			currencies.Add("PHP", "PhP");
			currencies.Add("PKR", "Rs");
			currencies.Add("PLN", "zł");
			currencies.Add("PYG", "Gs");
			currencies.Add("QAR", "ر.ق.\u200F ");
			currencies.Add("RON", "lei");
			currencies.Add("RSD", "Din.");
			currencies.Add("RUB", "р.");
			currencies.Add("RWF", "RWF");
			currencies.Add("SAR", "ر.س.\u200F ");
			currencies.Add("SEK", "kr");
			currencies.Add("SGD", "$");
			currencies.Add("SYP", "ل.س.\u200F ");
			currencies.Add("THB", "฿");
			currencies.Add("TJS", "т.р.");
			currencies.Add("TMT", "m.");
			currencies.Add("TND", "د.ت.\u200F ");
			currencies.Add("TRY", "TL");
			currencies.Add("TTD", "TT$");
			currencies.Add("TWD", "NT$");
			currencies.Add("UAH", "₴");
			currencies.Add("USD", "$");
			currencies.Add("UYU", "$U");
			currencies.Add("UZS", "so'm");
			currencies.Add("VEF", "Bs. F.");
			currencies.Add("VND", "₫");
			currencies.Add("XOF", "XOF");
			currencies.Add("YER", "ر.ي.\u200F ");
			currencies.Add("ZAR", "R");
			currencies.Add("ZWL", "Z$");
			Currencies = currencies;
		}

		/// <summary>
		/// Looks isoCode up in Currencies with TryGetValue. GetSymbol("GBP") returns "£", and
		/// GetSymbol("XYZ") falls through to "missing". A null isoCode is not caught here, and
		/// Dictionary.TryGetValue throws ArgumentNullException for a null key.
		/// </summary>
		public static string GetSymbol( string isoCode )
		{
			string curr;
			if (!Currencies.TryGetValue (isoCode, out curr))
				curr	= "missing";
			return curr;
		}

		/// <summary>
		/// Looks isoCode up in Countries, not in Currencies. GetCountryCode("DEA") returns "de-AT",
		/// while a currency code such as "EUR" returns "missing". As with GetSymbol, a null
		/// argument throws from TryGetValue.
		/// </summary>
		public static string GetCountryCode( string isoCode )
		{
			string code;
			if (!Countries.TryGetValue (isoCode, out code))
				code	= "missing";
			return code;
		}


	}

}
