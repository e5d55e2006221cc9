using System;
using System.Globalization;

using MobileTicket.Forms.Content.Models;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// True only for a travel activation; null or any other value gives false.
    /// </summary>
    public class TravelProductActivatedModelToTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TravelProductActivatedModel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
