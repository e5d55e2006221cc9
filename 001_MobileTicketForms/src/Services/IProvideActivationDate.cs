using System;

namespace MobileTicket.Forms.Services
{
    public interface IProvideActivationDate
    {
        /// <summary>
        /// When this device activated the given activation, or null when it was not activated here.
        /// </summary>
        DateTimeOffset? Get(long activationId);
    }
}
