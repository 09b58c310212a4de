// Stand-in for the translation program's language-code helper: converts the host's 3-letter language codes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RentaZo.Addins.Common.Utils
{
    public static class LanguageHelper
    {
        // The host writes some languages with their bibliographic ISO 639-2 code, the cultures know the terminology one.
        private static readonly Dictionary<string, string> bibliographicCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "alb", "sqi" }, { "arm", "hye" }, { "baq", "eus" }, { "bur", "mya" }, { "chi", "zho" }, { "cze", "ces" },
            { "dut", "nld" }, { "fre", "fra" }, { "geo", "kat" }, { "ger", "deu" }, { "gre", "ell" }, { "ice", "isl" },
            { "mac", "mkd" }, { "mao", "mri" }, { "may", "msa" }, { "per", "fas" }, { "rum", "ron" }, { "slo", "slk" },
            { "tib", "bod" }, { "wel", "cym" },
        };

        private static readonly Lazy<Dictionary<string, string>> twoLetterCodes = new Lazy<Dictionary<string, string>>(() =>
            CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Where(c => c.ThreeLetterISOLanguageName.Length == 3 && c.TwoLetterISOLanguageName.Length == 2)
                .GroupBy(c => c.ThreeLetterISOLanguageName, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().TwoLetterISOLanguageName, StringComparer.OrdinalIgnoreCase));

        /// <summary>
        /// "eng-US" becomes "en-US", "ger" becomes "de". The parts after the language are kept; an unknown language is kept as given.
        /// </summary>
        public static string GetIsoCode2LetterFromIsoCode3Letter(string code)
        {
            if (string.IsNullOrEmpty(code))
                return code;
            int dash = code.IndexOf('-');
            string language = dash < 0 ? code : code.Substring(0, dash);
            if (bibliographicCodes.TryGetValue(language, out var terminologyCode))
                language = terminologyCode;
            if (twoLetterCodes.Value.TryGetValue(language, out var twoLetter))
                language = twoLetter;
            return dash < 0 ? language : language + code.Substring(dash);
        }

        /// <summary>
        /// The language without its region or script: "eng-US" becomes "eng".
        /// </summary>
        public static string GetMainLangCode(string code)
        {
            int dash = code?.IndexOf('-') ?? -1;
            return dash < 0 ? code : code.Substring(0, dash);
        }
    }
}
