/*
 * Checks a non-empty value against the regular expression in Format, which the caller must set;
 * null or empty values fail.
 */
using System.Text.RegularExpressions;

namespace MobileTicket.Forms.Validators
{
    public class FormatValidator : IValidator
    {
        public string Message { get; set; } = "Invalid format";

        public string Format { get; set; }

        public bool Check(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var regex = new Regex(this.Format);
                return regex.IsMatch(value);
            }
            return false;
        }
    }
}
