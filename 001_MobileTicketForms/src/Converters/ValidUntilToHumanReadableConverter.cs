/*
 * Shows a validity end time relative to today in the device's local time zone. Only a
 * DateTimeOffset is formatted; anything else, a DateTime included, is returned as is.
 */
using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    public class ValidUntilToHumanReadableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTimeOffset d:
                    // Because the server will send '00:00' as the conso end date when it's actually 23:59 we need to change the date's hour
                    var tzone = TimeZoneInfo.Local;
                    var dt = TimeZoneInfo.ConvertTime(d, tzone);

                    // 00:00 on the 15th becomes 23:59 on the 14th, so the day count below uses the
                    // 14th.
                    if (dt.TimeOfDay == TimeSpan.Zero)
                    {
                        dt = dt.AddMinutes(-1);
                    }

                    var now = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, tzone);

                    // Counted on calendar dates, not elapsed hours: the same day shows just
                    // "HH:mm", the next day the tomorrow text, and past dates or two or more days
                    // ahead the full date, whose "/" is the current culture's date separator.
                    var days = dt.Date.Subtract(now.Date).TotalDays;
                    
                    switch ((int)days)
                    {
                        case 0:
                            return dt.ToString("HH:mm");

                        case 1:
                            return string.Format(Translations.VALIDUNTILTOHUMANREADABLECONVERTER_TOMORROW_AT, dt);

                        default:
                            return dt.ToString("dd/MM/yy HH:mm");
                    }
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
