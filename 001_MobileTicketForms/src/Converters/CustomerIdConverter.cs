using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Shows a customer key in groups of four characters, e.g. "12345678" as "1234 5678", so it
    /// can be read out to the support; null shows as an empty text.
    /// </summary>
    public class CustomerIdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value?.ToString() ?? string.Empty;
            var groups = new System.Collections.Generic.List<string>();

            for (var i = 0; i < key.Length; i += 4)
            {
                groups.Add(key.Substring(i, Math.Min(4, key.Length - i)));
            }

            return string.Join(" ", groups);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
