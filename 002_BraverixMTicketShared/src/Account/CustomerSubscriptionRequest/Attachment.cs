/*
 * Base for typed attachments; subclasses fix Type, which uses this namespace's DocumentTypes.
 */
namespace Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest
{
    public abstract class Attachment
    {
        public abstract DocumentTypes Type { get; }
        public string MimeType { get; set; }
        public byte[] ContentData { get; set; }
    }
}
