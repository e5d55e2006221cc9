using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Runs the converters it holds (its XAML content) one after the other, each on the result of
    /// the one before; e.g. NullToTrue then ReverseBoolean gives "not null". ConvertBack runs
    /// them in the reverse order.
    /// </summary>
    public class ChainConverter : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.AsEnumerable().Reverse().Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
        }
    }
}
