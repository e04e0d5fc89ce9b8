using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Languages
{
	/// <summary>
	/// Maps Unity's system language to its ISO 639-1 code and to a culture for formatting dates
	/// and numbers.
	/// </summary>
	public static class LanguageHelper
	{
		/// <summary>
		/// Language that stands in for an unknown or unlisted system language.
		/// </summary>
		private const SystemLanguage FallbackLanguage = SystemLanguage.English;

		/// <summary>
		/// ISO 639-1 code and default culture name of each system language. Chinese without a
		/// script counts as simplified; Serbo-Croatian takes the Latin-script Serbian culture.
		/// </summary>
		private static readonly Dictionary<SystemLanguage, string[]> languages = new Dictionary<SystemLanguage, string[]>
		{
			{ SystemLanguage.Afrikaans, new[] { "AF", "af-ZA" } },
			{ SystemLanguage.Arabic, new[] { "AR", "ar-SA" } },
			{ SystemLanguage.Basque, new[] { "EU", "eu-ES" } },
			{ SystemLanguage.Belarusian, new[] { "BE", "be-BY" } },
			{ SystemLanguage.Bulgarian, new[] { "BG", "bg-BG" } },
			{ SystemLanguage.Catalan, new[] { "CA", "ca-ES" } },
			{ SystemLanguage.Chinese, new[] { "ZH", "zh-CN" } },
			{ SystemLanguage.ChineseSimplified, new[] { "ZH", "zh-CN" } },
			{ SystemLanguage.ChineseTraditional, new[] { "ZH", "zh-TW" } },
			{ SystemLanguage.Czech, new[] { "CS", "cs-CZ" } },
			{ SystemLanguage.Danish, new[] { "DA", "da-DK" } },
			{ SystemLanguage.Dutch, new[] { "NL", "nl-NL" } },
			{ SystemLanguage.English, new[] { "EN", "en-US" } },
			{ SystemLanguage.Estonian, new[] { "ET", "et-EE" } },
			{ SystemLanguage.Faroese, new[] { "FO", "fo-FO" } },
			{ SystemLanguage.Finnish, new[] { "FI", "fi-FI" } },
			{ SystemLanguage.French, new[] { "FR", "fr-FR" } },
			{ SystemLanguage.German, new[] { "DE", "de-DE" } },
			{ SystemLanguage.Greek, new[] { "EL", "el-GR" } },
			{ SystemLanguage.Hebrew, new[] { "HE", "he-IL" } },
			{ SystemLanguage.Hungarian, new[] { "HU", "hu-HU" } },
			{ SystemLanguage.Icelandic, new[] { "IS", "is-IS" } },
			{ SystemLanguage.Indonesian, new[] { "ID", "id-ID" } },
			{ SystemLanguage.Italian, new[] { "IT", "it-IT" } },
			{ SystemLanguage.Japanese, new[] { "JA", "ja-JP" } },
			{ SystemLanguage.Korean, new[] { "KO", "ko-KR" } },
			{ SystemLanguage.Latvian, new[] { "LV", "lv-LV" } },
			{ SystemLanguage.Lithuanian, new[] { "LT", "lt-LT" } },
			{ SystemLanguage.Norwegian, new[] { "NO", "nb-NO" } },
			{ SystemLanguage.Polish, new[] { "PL", "pl-PL" } },
			{ SystemLanguage.Portuguese, new[] { "PT", "pt-PT" } },
			{ SystemLanguage.Romanian, new[] { "RO", "ro-RO" } },
			{ SystemLanguage.Russian, new[] { "RU", "ru-RU" } },
			{ SystemLanguage.SerboCroatian, new[] { "SH", "sr-Latn-RS" } },
			{ SystemLanguage.Slovak, new[] { "SK", "sk-SK" } },
			{ SystemLanguage.Slovenian, new[] { "SL", "sl-SI" } },
			{ SystemLanguage.Spanish, new[] { "ES", "es-ES" } },
			{ SystemLanguage.Swedish, new[] { "SV", "sv-SE" } },
			{ SystemLanguage.Thai, new[] { "TH", "th-TH" } },
			{ SystemLanguage.Turkish, new[] { "TR", "tr-TR" } },
			{ SystemLanguage.Ukrainian, new[] { "UK", "uk-UA" } },
			{ SystemLanguage.Vietnamese, new[] { "VI", "vi-VN" } }
		};

		/// <summary>
		/// The two-letter ISO 639-1 code in capitals, e.g. "DE" for German; callers lower it where
		/// they need. An unknown language gives the English code.
		/// </summary>
		public static string GetLanguageCode(SystemLanguage language)
		{
			return GetEntry(language)[0];
		}

		/// <summary>
		/// The culture of the language's main country, e.g. de-DE for German. Where the platform
		/// offers no such culture, the invariant culture is given.
		/// </summary>
		public static CultureInfo GetDefaultCultureInfo(SystemLanguage language)
		{
			try
			{
				return CultureInfo.GetCultureInfo(GetEntry(language)[1]);
			}
			catch (CultureNotFoundException)
			{
				return CultureInfo.InvariantCulture;
			}
		}

		private static string[] GetEntry(SystemLanguage language)
		{
			string[] entry;
			return languages.TryGetValue(language, out entry) ? entry : languages[FallbackLanguage];
		}
	}
}
