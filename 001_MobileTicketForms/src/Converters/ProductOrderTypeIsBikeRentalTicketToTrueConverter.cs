/*
 * Returns true only when the bound ProductOrderType is BikeRentalDeposit; any other order type,
 * null, or a value of another type gives false. For every input it gives the opposite of
 * ProductOrderTypeIsBikeRentalTicketToFalseConverter.
 */
using System;
using System.Globalization;

using MobileTicket.Forms.Content.ViewModels;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class ProductOrderTypeIsBikeRentalTicketToTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is ProductOrderType productOrderType)
            {
                return productOrderType == ProductOrderType.BikeRentalDeposit;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
