/*
 * Turns an array of upcoming stop times into a "next departure" label. Only the first time counts:
 * it is measured against the current Paris time in whole minutes, then shown as "close", as
 * minutes, or as hours and minutes. A time already past gives the no-time text, and a value that
 * is not a DateTime array gives an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class NextStopTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var builder = new StringBuilder();

            if (value is DateTime[] stops && stops != null)
            {
                var tz = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");
                var parisNow = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, tz);

                double? nextStopTimeOffsetMinues = null;

                // Only the first entry is checked; an empty array gives the no-time text.
                if (stops.Length == 0)
                {
                    return Localisation.Translations.NEXTSTOPCONVERTER_NOTIMESTOP;
                }

                var dtParisNextStopTime = stops.FirstOrDefault();
                // Rounded up, so 30 seconds away counts as 1 minute. Both sides are Paris clock
                // times, whatever the phone's own time zone.
                double nextMinute = Math.Ceiling((TimeZoneInfo.ConvertTime(dtParisNextStopTime, tz) - parisNow.DateTime).TotalMinutes);

                // Ceiling keeps up to a minute past as non-negative: 30 seconds late is -0.5,
                // which rounds to -0, passes this test and shows the close text.
                if (nextMinute >= 0)
                {
                    nextStopTimeOffsetMinues = nextMinute;
                }

                if (!nextStopTimeOffsetMinues.HasValue)
                {
                    return Localisation.Translations.NEXTSTOPCONVERTER_NOTIMESTOP;
                }

                if (nextStopTimeOffsetMinues < 1)
                {
                    builder.Append(Localisation.Translations.NEXTSTOPCONVERTER_CLOSE);
                }
                else if (nextStopTimeOffsetMinues.Value > 59)
                {
                    var ts = TimeSpan.FromMinutes(nextStopTimeOffsetMinues.Value);
                    builder.Append(string.Format(Localisation.Translations.NEXTSTOPCONVERTER_IN, ts.Hours, ts.Minutes));
                }
                else
                {
                    builder.Append(string.Format(Localisation.Translations.NEXTSTOPCONVERTER_IN_MIN, nextStopTimeOffsetMinues.Value));
                }
            }

            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
