using System;

namespace MobileTicket.Forms.Configuration
{
    public interface IProvideActivationDiplayInformation
    {
        /// <summary>
        /// How long an activation stays listed after its ValidUntil.
        /// </summary>
        TimeSpan DisplayTicketAfterExpirationDuration { get; }
    }
}
