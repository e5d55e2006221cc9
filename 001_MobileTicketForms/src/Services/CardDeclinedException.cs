/*
 * Pairs a card decline code with the localized sentence shown for it. The one-argument constructor
 * looks the sentence up through MessageOf; the two-argument one takes the caller's message as it
 * is.
 */
using System;
using MobileTicket.Forms.Localisation;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// The card processor refused the card; Code is its decline code.
    /// </summary>
    public class CardDeclinedException : Exception
    {
        public string Code { get; }

        /// <summary>
        /// Chains to the two-argument constructor, so Code is set in one place; "expired_card"
        /// gives PAYMENTEXCEPTION_EXPIREDCARD as Message.
        /// </summary>
        public CardDeclinedException(string code) : this(code, MessageOf(code))
        {
        }

        public CardDeclinedException(string code, string message) : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// The sentence shown for a decline code; the default one for any other code.
        /// </summary>
        private static string MessageOf(string code)
        {
            // Matching is exact and case-sensitive: null, an unknown code or "Card_Declined" all
            // reach the default message.
            switch (code)
            {
                case "card_declined": return Translations.PAYMENTEXCEPTION_REFUSEDBYBANK;
                case "expired_card": return Translations.PAYMENTEXCEPTION_EXPIREDCARD;
                case "incorrect_number": return Translations.PAYMENTEXCEPTION_INCORRECTNUMBER;
                case "incorrect_cvc": return Translations.PAYMENTEXCEPTION_CVCINCORRECT;
                case "insufficient_funds": return Translations.PAYMENTEXCEPTION_INSUFFICIENTFUND;
                case "card_not_supported": return Translations.PAYMENTEXCEPTION_CARDNOTSUPPORTED;
                case "issuer_not_available": return Translations.PAYMENTEXCEPTION_ISSUERNOTAVAILABLE;
                case "authentication_required": return Translations.PAYMENTEXCEPTION_AUTHENTICATIONREFUSED;
                case "approve_with_id": return Translations.PAYMENTEXCEPTION_APPROVEWITHID;
                // Both expiry-field codes share one expiry-date message.
                case "invalid_expiry_month":
                case "invalid_expiry_year": return Translations.PAYMENTEXCEPTION_EXPIRYDATE;
                case "testmode_decline": return Translations.PAYMENTEXCEPTION_TEXTMODEDECLINE;
                default: return Translations.PAYMENTEXCEPTION_DEFAULTMESSAGE;
            }
        }
    }
}
