namespace MobileTicket.Forms.Configuration
{
    public interface IProvideTransactionHistoryInformation
    {
        /// <summary>
        /// Number of transactions loaded per page of the history.
        /// </summary>
        int DisplayedHistoryTransactionNumber { get; }
    }
}
