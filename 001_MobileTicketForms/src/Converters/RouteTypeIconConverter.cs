/*
 * Maps a numeric route type to an icon file name. The value's text must parse as an int; 0 gives
 * the tram icon and 3 the bus icon. Every other number, null, or non-numeric text gives an empty
 * string.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class RouteTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && int.TryParse(value.ToString(), out int line))
            {
                if (line == 0)
                {
                    return $"IconTramway.png";
                }
                else if (line == 3)
                {
                    return $"IconBus.png";
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
