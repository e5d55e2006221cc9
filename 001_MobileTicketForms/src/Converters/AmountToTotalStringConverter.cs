/*
 * Binds a cart amount to its localized total text: a decimal is put into the translated format,
 * and any other value, such as an int or null, comes back unchanged.
 */
using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Formats a cart amount into the localized total text; other values pass through.
    /// </summary>
    public class AmountToTotalStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is decimal amount)
            {
                // string.Format here uses the thread's current culture, not the culture argument.
                return string.Format(Translations.AMOUNTTOTOTALCONVERTERFORMAT, amount);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
