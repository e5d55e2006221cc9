using System;
using System.Globalization;
using System.Text.RegularExpressions;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Shows a stored plate in the French "AB-123-CD" form; a plate of another shape is shown
    /// as stored.
    /// </summary>
    public class LicensePlateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var plate = value as string;

            if (plate != null && Regex.IsMatch(plate, "^[A-Z]{2}[0-9]{3}[A-Z]{2}$"))
            {
                return $"{plate.Substring(0, 2)}-{plate.Substring(2, 3)}-{plate.Substring(5, 2)}";
            }

            return plate;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
