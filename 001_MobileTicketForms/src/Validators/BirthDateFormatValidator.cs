/*
 * Accepts a birth date written as day/month/four-digit year when it names a real calendar day
 * before the current moment and no more than 130 years ago.
 */
using MobileTicket.Forms.Localisation;
using System.Text.RegularExpressions;
using System.Globalization;
using System;

namespace MobileTicket.Forms.Validators
{
    public class BirthDateFormatValidator : IValidator
    {
        public string Message { get; set; } = "Invalid format";

        public string Format { get; set; } = @"(?<day>\d{1,2})/(?<month>\d{1,2})/(?<year>\d{4})";

        public bool Check(string value)
        {
            var m = new Regex(Format).Match(value);

            if (!m.Success)
            {
                return false;
            }

            int day = int.Parse(m.Groups["day"].Value);
            int month = int.Parse(m.Groups["month"].Value);
            int year = int.Parse(m.Groups["year"].Value);

            // Day and month are padded to two digits before the strict parse, so "5/3/YYYY"
            // becomes "05/03/YYYY"; an impossible day such as 31/02 fails here.
            if (!DateTime.TryParseExact(string.Format("{0:D2}/{1:D2}/{2:D4}", day, month, year), "dd/MM/yyyy",
                                        CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fullDate))
            {
                return false;
            }

            if (fullDate >= DateTime.Now || fullDate < DateTime.Now.AddYears(-130))
            {
                return false;
            }

            return true;
        }

    }
}
