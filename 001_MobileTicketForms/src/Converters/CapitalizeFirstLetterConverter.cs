using System;
using System.Globalization;

using MobileTicket.Forms.Util;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Upper-cases the first letter of a text, e.g. a card brand "visa" shows as "Visa"; null
    /// shows as an empty text.
    /// </summary>
    public class CapitalizeFirstLetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string).UppercaseFirst();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
