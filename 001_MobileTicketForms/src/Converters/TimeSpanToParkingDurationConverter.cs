/*
 * Formats a TimeSpan as a parking duration using one of three localised format strings, chosen by
 * whole days: more than one day, exactly one day, or less than a day. The whole TimeSpan is the
 * format argument, so each string's own format picks the parts shown. Any other value, null
 * included, is returned unchanged.
 */
using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class TimeSpanToParkingDurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Using switch to allow easy modifications to add new features
            object bindingValue = value;
            switch (bindingValue)
            {
                case TimeSpan ts when ts.Days > 1:
                    return string.Format(Translations.TIMESPANTOPARKINGDURATIONCONVERTER_DAYSFORMAT, ts);

                case TimeSpan ts when ts.Days > 0:
                    return string.Format(Translations.TIMESPANTOPARKINGDURATIONCONVERTER_DAYFORMAT, ts);

                case TimeSpan ts:
                    return string.Format(Translations.TIMESPANTOPARKINGDURATIONCONVERTER_FORMAT, ts);

                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
