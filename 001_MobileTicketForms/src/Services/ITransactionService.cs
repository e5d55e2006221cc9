/*
 * Reads customer transactions by skip and take, one transaction's PDF bytes, and the history
 * between two dates as bytes; none take a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MobileTicket.Forms.Content.Models;

namespace MobileTicket.Forms.Services
{
    public interface ITransactionService
    {
        Task<IEnumerable<CustomerTransaction>> GetCustomerTransactionsAsync(int skip, int take);

        Task<byte[]> GetCustomerTransactionPdfAsync(DisplayedCustomerTransaction transaction);

        Task<byte[]> GetCustomerTransactionHistoryAsync(DateTimeOffset startDate, DateTimeOffset endDate);
    }
}
