using System;
using System.Globalization;

using MobileTicket.Forms.Localisation;

using Xamarin.Forms;

namespace MobileTicket.Forms.Converters
{
    /// <summary>
    /// Shows an activation start as a time today, "yesterday at" a time, or a full date before
    /// that.
    /// </summary>
    public class ActivatedAtToHumanReadableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTimeOffset d:
                    var tzone = TimeZoneInfo.Local;
                    var dt = TimeZoneInfo.ConvertTime(d, tzone);
                    var now = TimeZoneInfo.ConvertTime(DateTimeOffset.Now, tzone);

                    // Counts calendar days in local time, so 23:00 the day before counts as 1.
                    switch ((int)now.Date.Subtract(dt.Date).TotalDays)
                    {
                        case 0:
                            return dt.ToString("HH:mm");

                        case 1:
                            return string.Format(Translations.ACTIVATEDATTOHUMANREADABLECONVERTER_YESTERDAY_AT, dt);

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
