/*
 * Picks one language from a JSON object that maps language codes to texts, such as {"fr": "...",
 * "en": "..."}. It uses the binding culture's two-letter code and falls back to "en". Any failure
 * returns the raw JSON, and a null or non-string value gives an empty string.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class JsonTextToLocalLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var json = value as string;

            if (json != null)
            {
                try
                {
                    var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                    // A missing "en" key throws here and is caught below.
                    return dic.ContainsKey(culture.TwoLetterISOLanguageName) ? dic[culture.TwoLetterISOLanguageName] : dic["en"];
                }
                catch (Exception)
                {
                    return value;
                }
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
