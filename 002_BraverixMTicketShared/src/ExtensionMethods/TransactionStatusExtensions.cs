/*
 * Extension that tells whether a transaction status is final, by looking the value up in the
 * shared FinalStatuses array.
 */
using System;
using System.Linq;
using Braverix.MTicket.Shared.Payment;

namespace Braverix.MTicket.Shared.ExtensionMethods
{
    public static class TransactionStatusExtensions
    {
        /// <summary>
        /// Statues finaux d'une transaction
        /// </summary>
        public static readonly TransactionStatus[] FinalStatuses = new TransactionStatus[]
        {
            TransactionStatus.Failed,
            TransactionStatus.Succeeded
        };

        /// <summary>
        /// Only Failed and Succeeded return true; Error, Refused, TimedOut and every other status
        /// return false.
        /// </summary>
        public static bool IsFinal(this TransactionStatus status)
        {
            return FinalStatuses.Contains(status);
        }
    }
}
