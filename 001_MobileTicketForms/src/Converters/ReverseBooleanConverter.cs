using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Negates a bool both ways; null or a non-bool value counts as false and gives true.
    /// </summary>
    public class ReverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
