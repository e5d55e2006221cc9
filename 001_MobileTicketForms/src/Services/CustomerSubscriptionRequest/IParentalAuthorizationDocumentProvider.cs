/*
 * Supplies the parental authorization document model as PDF bytes.
 */
using System.Threading.Tasks;

namespace MobileTicket.Forms.Services.CustomerSubscriptionRequest
{
    public interface IParentalAuthorizationDocumentProvider
    {
        Task<byte[]> GetParententalAuthorizationDocumentModelPdfAsync();
    }
}
