/*
 * Reports whether a bound value is an IList holding at least one item, for one-way bindings only.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class CollectionIsNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-IList values both give false, so this mirrors the empty converter only
            // for null and IList inputs.
            return value != null && (value as IList) != null && (value as IList).Count > 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
