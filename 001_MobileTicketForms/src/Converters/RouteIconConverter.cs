/*
 * Builds an image file name from a line number: any value whose text parses as an int, such as 7
 * or "07", gives "indice7.png". Null or non-numeric text gives an empty string.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class RouteIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && int.TryParse(value.ToString(), out int line))
            {
                return $"indice{line}.png";
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
