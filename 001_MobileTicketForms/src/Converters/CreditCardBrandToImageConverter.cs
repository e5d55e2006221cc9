/*
 * Maps a card brand string to an image asset name by passing it through UppercaseFirst and putting
 * the result into a ".png" file name. It is one-way only.
 */
using System;
using System.Globalization;
using MobileTicket.Forms.Util;
using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class CreditCardBrandToImageConverter : IValueConverter
    {
        public CreditCardBrandToImageConverter()
        {
        }

        private const string ASSETNAME_FORMAT = "{0}.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null here and is still handed to UppercaseFirst.
            var brand = value as string;
            return string.Format(ASSETNAME_FORMAT, StringExtension.UppercaseFirst(brand));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
