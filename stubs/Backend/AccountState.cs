// Stands in for the app's MobileTicket.Forms.Services.AccountState (001), with the same values,
// since the server answers it as a bare number.
namespace Backend
{
    public enum AccountState
    {
        NoMailRegistered,
        MailValidationPending,
        MailValidated,
        TransferValidationPending,
        TransferValidated
    }
}
