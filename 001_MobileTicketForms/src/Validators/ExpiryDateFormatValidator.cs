/*
 * Accepts a card expiry given as month/year, with a one- or two-digit year read as 20YY. Message
 * reports whether a failure came from an invalid month or from a date already passed, and it is
 * not reset on success.
 */
using MobileTicket.Forms.Localisation;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MobileTicket.Forms.Validators
{
    public class ExpiryDateFormatValidator : IValidator
    {
        public string Message { get; set; } = "Invalid format";

        public string Format { get; set; } = @"(?<month>\d{1,2})/(?<year>\d{1,2})";

        public bool Check(string value)
        {
            var m = new Regex(Format).Match(value);

            if (!m.Success)
            {
                return false;
            }

            var month = int.Parse(m.Groups["month"].Value);
            var year = int.Parse(m.Groups["year"].Value);

            if (!DateTime.TryParseExact(string.Format("{0:D2}/20{1:D2}", month, year), "MM/yyyy",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fullDate))
            {
                this.Message = Translations.REGISTERCREDITCARDVIEW_ERROREXPIRYDATE_FORMAT;
                return false;
            }

            // fullDate is the first day of the expiry month, so adding a month keeps the card
            // valid until that month has fully ended.
            if (fullDate.AddMonths(1) <= DateTime.Now)
            {
                this.Message = Translations.REGISTERCREDITCARDVIEW_ERROREXPIRYDATE_FUTURE;
                return false;
            }

            return true;
        }
    }
}
