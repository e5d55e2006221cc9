/*
 * Multiplies the bound decimal by the decimal converter parameter. Both must be boxed decimals; an
 * int, double or string in either one fails the unboxing cast and is rethrown as an
 * ArgumentException that carries the original error.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class MultiplyDecimalsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (decimal)value * (decimal)parameter;
            }
            catch (Exception ex)
            {
                throw new ArgumentException("", nameof(value), ex);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
