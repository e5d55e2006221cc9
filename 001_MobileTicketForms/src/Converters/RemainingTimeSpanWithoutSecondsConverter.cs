using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Shows the days, hours and minutes of a time span ("2 days 03:15", "03:15"); the seconds
    /// are shown next to it by RemainingTimeSpanSecondsConverter. Other values pass through.
    /// </summary>
    public class RemainingTimeSpanWithoutSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case TimeSpan ts when ts.Days > 1:
                    return $"{ts.Days} {Translations.REMAININGTIMESPANCONVERTER_DAYS} {ts:hh\\:mm}";

                case TimeSpan ts when ts.Days > 0:
                    return $"{ts.Days} {Translations.REMAININGTIMESPANCONVERTER_DAY} {ts:hh\\:mm}";

                case TimeSpan ts:
                    return ts.ToString("hh\\:mm");

                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
