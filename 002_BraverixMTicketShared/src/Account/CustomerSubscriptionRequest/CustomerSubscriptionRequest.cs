/*
 * Subscription request bundling identity, address and attachments.
 */
using System.Collections.Generic;

namespace Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest
{
    public class CustomerSubscriptionRequest
    {
        public CustomerSubscriptionRequestIdentity Identity { get; set; }

        public CustomerSubscriptionRequestAddress Address { get; set; }

        /// <summary>
        /// Attachement resolves to the Account namespace class, not the abstract Attachment
        /// declared alongside.
        /// </summary>
        public IEnumerable<Attachement> Attachements { get; set; }
    }
}
