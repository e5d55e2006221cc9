/*
 * Payment calls: registering cards, saved or only kept temporarily, reading and deleting saved
 * cards, creating transactions for travel, parking and bike rental requests, and retrying a
 * pending payment.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Payment;
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Services
{
    public interface IPaymentService
    {
        Task RegisterCardWithoutSavingAsync(string number, int expiryMonth, int expiryYear, string cvv, string name, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes an already issued token with the card's display details; it returns void, so
        /// callers cannot await it.
        /// </summary>
        void RegisterCardWithoutSavingFromTokenAsync(string tokenId, string cardName, string last4, int expiryYear, int expiryMonth, CancellationToken cancellationToken = default);

        /// <summary>
        /// Pairs the temporary card's creation data with its displayed form;
        /// ClearTemporaryCreditCard discards it.
        /// </summary>
        KeyValuePair<CreateCreditCard, DisplayedCard> GetTemporaryCard();

        void ClearTemporaryCreditCard();

        /// <summary>
        /// The three overloads choose the transaction kind by request type.
        /// </summary>
        Task CreateTransactionAsync(TransactionRequest transactionRequest, CancellationToken cancellationToken);

        Task CreateTransactionAsync(ParkingTransactionRequest transactionRequest, CancellationToken cancellationToken);

        Task CreateTransactionAsync(BikeRentalTransactionRequest transactionRequest, CancellationToken cancellationToken);

        /// <summary>
        /// The transaction id may be null.
        /// </summary>
        Task TryProcessPendingPaymentAsync(int? transactionId, CancellationToken cancellationToken = default);

        Task<IEnumerable<CreditCard>> GetCreditCardsAsync(CancellationToken cancellationToken);

        Task DeleteCreditCardAsync(int creditCardId, CancellationToken cancellationToken = default);

        Task RegisterCardAsync(string number, int expiryMonth, int expiryYear, string cvv, string name, CancellationToken cancellationToken);

        Task RegisterCardFromTokenAsync(string token, string name, CancellationToken cancellationToken = default);
    }
}
