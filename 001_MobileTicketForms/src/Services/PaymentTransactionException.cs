/*
 * Exception carrying only a message, for payment transaction failures.
 */
using System;

namespace MobileTicket.Forms.Services
{
    public class PaymentTransactionException : Exception
    {
        public PaymentTransactionException(string message) : base(message)
        { }
    }
}
