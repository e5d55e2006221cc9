using System;
using System.Globalization;

using MobileTicket.Forms.Content.Models;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// True only for a parking activation; null or any other value gives false.
    /// </summary>
    public class ParkingProductActivatedModelToTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ParkingProductActivatedModel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
