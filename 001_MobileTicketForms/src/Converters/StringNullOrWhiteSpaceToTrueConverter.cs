using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// True for null or blank text, false otherwise; a non-text value counts by its ToString, so
    /// any object such as an address gives false.
    /// </summary>
    public class StringNullOrWhiteSpaceToTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
