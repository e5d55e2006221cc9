/*
 * Formats a count with one of two resource strings named in the converter parameter as
 * "singularKey|pluralKey". A count above 1 uses the second key, and anything else, including 0 and
 * negatives, uses the first; the count fills the string's {0}.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class PluralizeIntQteStringFormatConverter : List<IValueConverter>, IValueConverter
    {
        /// <summary>
        /// Kept between calls, so a call without a parameter reuses the keys of the last one; if no
        /// parameter was ever given, indexing it throws.
        /// </summary>
        private string[] _parameters;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                _parameters = parameter.ToString().Split('|');
            }

            switch (value)
            {
                case null:
                    return string.Empty;

                case int i:
                    if (i > 1)
                    {
                        return string.Format(Localisation.Translations.ResourceManager.GetString(_parameters[1]) ?? throw new InvalidOperationException(), i);
                    }

                    return string.Format(Localisation.Translations.ResourceManager.GetString(_parameters[0]) ?? throw new InvalidOperationException(), i);
                
                default:
                    throw new ArgumentException("value must be int", nameof(value));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
