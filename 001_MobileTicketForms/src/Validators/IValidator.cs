namespace MobileTicket.Forms.Validators
{
    /// <summary>
    /// Checks one entered value; Message is what the error style shows when the check fails.
    /// </summary>
    public interface IValidator
    {
        string Message { get; set; }

        bool Check(string value);
    }
}
