/*
 * Lists the minutes to the second and third stop times, counted against the current Paris time the
 * way NextStopTimeConverter counts them for the first. Times not strictly in the future are left
 * out. With none left, or with a value that is not a DateTime array, the result is empty;
 * otherwise it reads as the then text followed by something like "5, 12 min".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class ThenStopTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var builder = new StringBuilder();

            if (value is DateTime[] stops && stops != null)
            {
                var tz = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");
                var parisNow = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, tz);

                var nextStopTimeOffsetMinues = new List<double>();

                // The bounds only reach indexes 1 and 2, and only when another entry follows: 4
                // times use entries 1 and 2, 3 times use entry 1, and 2 or fewer use none.
                for (int i = 1; i < stops.Length - 1; i++)
                {
                    if (i <= 2)
                    {
                        double dtMinutesOffest = Math.Ceiling((TimeZoneInfo.ConvertTime(stops[i], tz) - parisNow.DateTime).TotalMinutes);
                        if (dtMinutesOffest > 0)
                        {
                            nextStopTimeOffsetMinues.Add(dtMinutesOffest);
                        }
                    }
                }

                if (nextStopTimeOffsetMinues.Any())
                {
                    builder.Append(Localisation.Translations.NEXTSTOPCONVERTER_THEN);
                    builder.Append(string.Join(", ", nextStopTimeOffsetMinues));
                    builder.Append(" min");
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
