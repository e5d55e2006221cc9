/*
 * Minimal webhook body carrying only an action name string.
 */
using System;

namespace Braverix.MTicket.Shared.Webhooks
{
    public class WebhookPayload
    {
        public string Action { get; set; }
    }
}
