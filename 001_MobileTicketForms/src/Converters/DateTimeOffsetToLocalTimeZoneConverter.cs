using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Moves a date to the device's time zone before the binding's StringFormat is applied; other
    /// values pass through.
    /// </summary>
    public class DateTimeOffsetToLocalTimeZoneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTimeOffset date)
            {
                return TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Local);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
