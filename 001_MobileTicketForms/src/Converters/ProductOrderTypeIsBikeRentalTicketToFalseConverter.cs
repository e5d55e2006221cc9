/*
 * Returns false only when the bound ProductOrderType is BikeRentalDeposit, and true for any other
 * order type, for null and for a value of another type. For every input it gives the opposite of
 * ProductOrderTypeIsBikeRentalTicketToTrueConverter.
 */
using System;
using System.Globalization;

using MobileTicket.Forms.Content.ViewModels;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class ProductOrderTypeIsBikeRentalTicketToFalseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is ProductOrderType productOrderType)
            {
                return productOrderType != ProductOrderType.BikeRentalDeposit;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
