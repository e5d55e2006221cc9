/*
 * Holds the customer subscription request being filled in and flattens its image documents into
 * one list of attachments. The provider creates a single request object up front. That request
 * owns an identity part and an address part, both created in its constructor, and its
 * GetAttachments joins the identity attachments and then the address attachments. Each concrete
 * document class only fixes its document type. The shared base class copies the MIME type, the
 * bytes and that type into an Attachement.
 */
using System.Collections.Generic;
using Braverix.MTicket.Shared.Account;

namespace MobileTicket.Forms.Services.CustomerSubscriptionRequest
{
    /// <inheritdoc cref="ICustomerSubscriptionRequestProvider"/>
    public class CustomerSubscriptionRequestProvider : ICustomerSubscriptionRequestProvider
    {
        /// <summary>
        /// Created when the provider is built, so readers see a request before anything sets it;
        /// only this class or a subclass can replace it.
        /// </summary>
        public CustomerSubscriptionRequest CurrentSubscriptionRequest { get; protected set; } = new CustomerSubscriptionRequest();
    }

    public class CustomerSubscriptionRequest
    {
        public CustomerSubscriptionRequestIdentity Identity { get; private set; }
        public CustomerSubscriptionRequestAddress Address { get; private set; }

        public CustomerSubscriptionRequest()
        {
            Identity = new CustomerSubscriptionRequestIdentity();
            Address = new CustomerSubscriptionRequestAddress();
        }

        /// <summary>
        /// The order is identity documents, then the identity picture, then parental
        /// authorizations, then residence documents. For example, two identity documents, one
        /// picture and one residence document give four attachments in that order.
        /// </summary>
        public IEnumerable<Attachement> GetAttachments()
        {
            var attachments = new List<Attachement>();
            attachments.AddRange(Identity.GetAttachments());
            attachments.AddRange(Address.GetAttachments());
            return attachments;
        }
    }

    public class CustomerSubscriptionRequestIdentity : Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequestIdentity
    {
        public CustomerSubscriptionRequestIdentityPictureDocument Picture { get; set; }
        public List<CustomerSubscriptionRequestIdentityDocument> Documents { get; set; } = new List<CustomerSubscriptionRequestIdentityDocument>();
        public List<CustomerSubscriptionRequestParentalAuthorizationDocument> ParentalAuthorizationDocuments { get; set; } = new List<CustomerSubscriptionRequestParentalAuthorizationDocument>();

        public IEnumerable<Attachement> GetAttachments()
        {
            var attachments = new List<Attachement>();

            // The lists have public setters and may be set to null; a null list or a null Picture
            // adds nothing.
            if (Documents != null)
            {
                foreach (var document in Documents)
                {
                    attachments.Add(document.ToAttachment());
                }
            }

            if (Picture != null)
            {
                attachments.Add(Picture.ToAttachment());
            }

            if (ParentalAuthorizationDocuments != null)
            {
                foreach (var document in ParentalAuthorizationDocuments)
                {
                    attachments.Add(document.ToAttachment());
                }
            }

            return attachments;
        }
    }

    public class CustomerSubscriptionRequestAddress : Braverix.MTicket.Shared.Account.CustomerSubscriptionRequest.CustomerSubscriptionRequestAddress
    {
        public List<CustomerSubscriptionRequestResidenceDocument> Documents { get; set; } = new List<CustomerSubscriptionRequestResidenceDocument>();

        public IEnumerable<Attachement> GetAttachments()
        {
            var attachments = new List<Attachement>();

            // Each residence document becomes one attachment, in list order.
            foreach (var document in Documents)
            {
                attachments.Add(document.ToAttachment());
            }

            return attachments;
        }

    }

    /// <summary>
    /// Base for every uploaded image; subclasses supply only Type, which ToAttachment writes into
    /// the attachment next to the MIME type and bytes.
    /// </summary>
    public abstract class CustomerSubscriptionRequestImageDocument
    {
        public string MimeType { get; set; }
        public byte[] ContentData { get; set; }
        public abstract DocumentTypes Type { get; }

        public Attachement ToAttachment()
        {
            return new Attachement
            {
                ContentType = MimeType,
                Type = Type,
                Data = ContentData
            };
        }

    }

    public class CustomerSubscriptionRequestResidenceDocument : CustomerSubscriptionRequestImageDocument
    {
        public override DocumentTypes Type => DocumentTypes.Residence;
    }

    public class CustomerSubscriptionRequestIdentityDocument : CustomerSubscriptionRequestImageDocument
    {
        public override DocumentTypes Type => DocumentTypes.Identity;
    }

    public class CustomerSubscriptionRequestIdentityPictureDocument : CustomerSubscriptionRequestImageDocument
    {
        public override DocumentTypes Type => DocumentTypes.IdentityPicture;
    }

    public class CustomerSubscriptionRequestParentalAuthorizationDocument : CustomerSubscriptionRequestImageDocument
    {
        public override DocumentTypes Type => DocumentTypes.ParentalAuthorization;
    }
}
