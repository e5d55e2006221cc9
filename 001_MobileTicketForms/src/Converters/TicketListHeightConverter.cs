using System;
using System.Globalization;
using System.Collections;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Gives the height of a ticket list from its item count: one row of ConverterParameter units
    /// per ticket, 60 when no parameter is given.
    /// </summary>
    public class TicketListHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = value is ICollection items ? items.Count : value == null ? 0 : System.Convert.ToInt32(value, culture);
            var rowHeight = parameter == null ? 60 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

            return count * rowHeight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
