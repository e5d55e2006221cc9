using System;
using System.Globalization;

using MobileTicket.Forms.Content.Models;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// True for a travel activation on Android, where the QR code icon is a tinted IconView; iOS
    /// shows the plain Image instead (DisplayProductImageQrCodeIconConverter).
    /// </summary>
    public class DisplayProductImageViewQrCodeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TravelProductActivatedModel && Device.RuntimePlatform == Device.Android;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
