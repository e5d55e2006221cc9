/*
 * Accepts a card number, with hyphens ignored, when it fits the number pattern (13 or 16 digits
 * starting with 4, or 16 digits starting in the 51–55 or 2221–2720 ranges) and passes the Luhn
 * checksum.
 */
using MobileTicket.Forms.Localisation;
using System.Text.RegularExpressions;

namespace MobileTicket.Forms.Validators
{
    public class CreditCardFormatValidator : IValidator
    {
        public string Message { get; set; } = Translations.REGISTERCREDITCARDVIEW_ERRORCREDITCARDNUMBER;

        public string Format { get; set; } = @"(^4[0-9]{12}(?:[0-9]{3})?$|^(?:5[1-5][0-9]{2}|222[1-9]|22[3-9][0-9]|2[3-6][0-9]{2}|27[01][0-9]|2720)[0-9]{12}$)";

        public bool Check(string value)
        {
            value = value.Replace("-", string.Empty);
            if (!string.IsNullOrEmpty(value))
            {
                var regex = new Regex(this.Format);

                if (regex.IsMatch(value))
                {
                    return IsValidLuhnCheck(value);
                }
                else
                {
                    return regex.IsMatch(value);
                }
            }

            return false;
        }

        /// <summary>
        /// Luhn check: starting from the digit left of the check digit and moving left, every
        /// second digit is doubled and reduced by 9 when above 9, and the check digit must bring
        /// the sum to a multiple of 10. For 4111111111111111 the sum is 8 + 7×2 + 7 = 29, so the
        /// check digit must be 1.
        /// </summary>
        private static bool IsValidLuhnCheck(string number)
        {
            int checkDigit = int.Parse(number[number.Length - 1].ToString());

            int digitCount = number.Length;
            // Matching the parity of the length keeps the doubling aligned from the right: with 16
            // digits indexes 0, 2, …, 14 are doubled, with 13 digits indexes 1, 3, …, 11.
            int doubleParity = digitCount % 2;
            int sum = 0;

            for (int i = 0; i < digitCount - 1; i++)
            {
                int digitAtIndex = int.Parse(number[i].ToString());
                if (i % 2 == doubleParity)
                {
                    digitAtIndex *= 2;
                }

                if (digitAtIndex > 9)
                {
                    digitAtIndex -= 9;
                }

                sum += digitAtIndex;
            }
            return (checkDigit == 0 && sum % 10 == 0) || ((10 - sum % 10) == checkDigit);
        }
    }
}
