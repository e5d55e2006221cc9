using System;

namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// The card processor refused the card; Code is its decline code.
    /// </summary>
    public class CardDeclinedException : Exception
    {
        public string Code { get; }

        public CardDeclinedException(string code) : this(code, code)
        {
        }

        public CardDeclinedException(string code, string message) : base(message)
        {
            Code = code;
        }
    }
}
