/*
 * A value passes when it contains at least one character that is not whitespace; null, empty or
 * blank values fail.
 */
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Validators
{
    public class RequiredValidator : IValidator
    {
        public string Message { get; set; } = Translations.REGISTERCREDITCARDVIEW_FIELDREQUIRED;

        public bool Check(string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
