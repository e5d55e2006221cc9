/*
 * Turns a bound quantity into localized cart text, choosing the translation by count and
 * formatting the count into it.
 */
using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Formats a cart quantity as an article count; 0 and 1 use the singular text.
    /// </summary>
    public class QuantityToArticleCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null counts as 0; other values are converted with the binding culture, so a
            // non-numeric text throws.
            var quantity = value == null ? 0 : System.Convert.ToInt32(value, culture);

            // e.g. 3 fills the plural format with 3, while a negative quantity also takes the
            // singular one.
            return string.Format(quantity > 1
                ? Translations.QUANTITYTOARTICLECOUNTCONVERTER_PLURALFORMAT
                : Translations.QUANTITYTOARTICLECOUNTCONVERTER_SINGULARFORMAT, quantity);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
