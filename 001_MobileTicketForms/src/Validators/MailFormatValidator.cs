/*
 * Accepts a value matching a simple mail address pattern: word characters joined by the listed
 * separators, an '@', and a domain with at least one dot. On failure Message switches to the
 * localized mail error.
 */
using MobileTicket.Forms.Localisation;
using System.Text.RegularExpressions;

namespace MobileTicket.Forms.Validators
{
    public class MailFormatValidator : IValidator
    {
        public string Message { get; set; } = "Invalid format";
        public string Format { get; set; } = @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$";

        public bool Check(string value)
        {
            var m = new Regex(Format).Match(value);

            if (m.Success)
            {
                return true;
            }

            Message = Translations.USERACCOUNTLINKVIEW_EMAILACCOUNT_MAILERRORNAME;
            return false;
        }
    }
}
