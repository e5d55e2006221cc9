using System;
using System.Globalization;

using MobileTicket.Forms.Content.Models;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// True for a travel activation on iOS, where the QR code icon is a plain Image; Android shows
    /// the tinted IconView instead (DisplayProductImageViewQrCodeIconConverter).
    /// </summary>
    public class DisplayProductImageQrCodeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TravelProductActivatedModel && Device.RuntimePlatform == Device.iOS;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
