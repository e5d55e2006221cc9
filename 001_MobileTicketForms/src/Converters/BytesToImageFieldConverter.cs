/*
 * Turns a bound byte array into an image source for display; it is one-way only, since converting
 * back throws.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class BytesToImageFieldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imageResult = null;
            if (value != null)
            {
                var imageAsBytes = (byte[])value;
                // The factory wraps the captured array in a new stream each time it is invoked; a
                // null value yields a null source instead.
                imageResult = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
            }
            return imageResult;
        }

        // No need to implement conversion back
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
