/*
 * Reads a JSON object keyed by two-letter language codes and returns the current language's entry,
 * falling back to the "en" entry when that language is absent.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class JsonLanguagesExtension
    {
        public static string GetTranslatedName(this string str)
        {
            var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(str);

            return result.ContainsKey(CultureInfo.CurrentCulture.TwoLetterISOLanguageName) ? result[CultureInfo.CurrentCulture.TwoLetterISOLanguageName] : result["en"];
        }
    }
}
