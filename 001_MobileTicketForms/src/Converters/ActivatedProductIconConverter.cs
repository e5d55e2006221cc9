using System;
using System.Globalization;

using MobileTicket.Forms.Content.Models;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Gives the icon file of an activated product by its kind: travel, parking or bike rental.
    /// Any other value gives no icon.
    /// </summary>
    public class ActivatedProductIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case TravelProductActivatedModel _:
                    return "IconTravel.png";

                case ParkingProductActivatedModel _:
                    return "IconParking.png";

                case BikeRentalProductActivatedModel _:
                    return "IconBike.png";

                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
