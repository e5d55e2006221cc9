using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Shows a time span as whole days from one day on ("2 days"), else as hours, minutes and
    /// seconds ("01:05:09"); other values pass through.
    /// </summary>
    public class RemainingTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                // The first matching case wins, so the Days > 1 case must stay ahead of Days > 0.
                case TimeSpan ts when ts.Days > 1:
                    return $"{ts.Days} {Translations.REMAININGTIMESPANCONVERTER_DAYS}";

                case TimeSpan ts when ts.Days > 0:
                    return $"{ts.Days} {Translations.REMAININGTIMESPANCONVERTER_DAY}";

                case TimeSpan ts:
                    return ts.ToString("hh\\:mm\\:ss");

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
