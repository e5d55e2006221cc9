namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// State of the account's e-mail link, as answered by the api/account calls.
    /// </summary>
    public enum AccountState
    {
        NoMailRegistered,
        MailValidationPending,
        MailValidated,
        TransferValidationPending,
        TransferValidated
    }
}
