/*
 * Turns an end date into a localised "remaining time" label for binding. It accepts a
 * DateTimeOffset or a DateTime and measures the gap to now in UTC. A past date, or any other kind
 * of value, leaves the gap at zero. The prefix text is followed by whole days when at least one
 * day remains, and otherwise by hours and minutes.
 */
using System;
using System.Globalization;
using System.Text;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class EndDateToRemainingTimeAsStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan remainingTime = TimeSpan.Zero;

            if (value is System.DateTimeOffset)
            {
                var endDateAsOffset = (System.DateTimeOffset)value;

                if (endDateAsOffset > System.DateTimeOffset.UtcNow)
                {
                    remainingTime = endDateAsOffset - System.DateTimeOffset.UtcNow;
                }
            }
            else if (value is System.DateTime)
            {
                var endDateAsDateTime = (System.DateTime)value;

                // A DateTime is compared with UtcNow by ticks only, whatever its Kind, so its
                // clock time is read as UTC.
                if (endDateAsDateTime > System.DateTime.UtcNow)
                {
                    remainingTime = endDateAsDateTime - System.DateTime.UtcNow;
                }
            }

            var builder = new StringBuilder(Localisation.Translations.ENDDATETOREMAININGTIMEASSTRINGCONVERTER_REMAINING_TIME);
            // Only whole days count here, so 2 days 5 hours shows "2" with the plural text and the
            // hours are dropped; 1 day 23 hours uses the singular text.
            if (remainingTime.Days > 1)
            {
                builder.AppendFormat($"{remainingTime.Days} {Localisation.Translations.REMAININGTIMESPANCONVERTER_DAYS}");
            }
            else if (remainingTime.Days > 0)
            {
                builder.AppendFormat($"{remainingTime.Days} {Localisation.Translations.REMAININGTIMESPANCONVERTER_DAY}");
            }
            else
            {
                // Under a day, 5 h 7 min shows "05:07", and a zero gap shows "00:00".
                builder.AppendFormat($"{remainingTime:hh\\:mm}");
            }

            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
