/*
 * Reports whether a bound value counts as empty, for one-way bindings: null counts as empty, and
 * so does an IList with no items.
 */
using System.Globalization;
using System;
using Xamarin.Forms;
using System.Collections;

namespace MobileTicket.Forms.Converters
{
    public class CollectionIsEmptyConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not an IList, such as a plain IEnumerable, gives false.
            return value == null || ((value as IList) != null && (value as IList).Count == 0);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
