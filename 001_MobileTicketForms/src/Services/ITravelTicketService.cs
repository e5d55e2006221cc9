/*
 * Activates travel products from a contract or a product request, adds a passenger to an
 * activation and renews an activation's barcode; each call returns its own result type and takes a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Services
{
    public interface ITravelTicketService
    {
        Task<ProductActivationResult> ActivateAsync(ContractActivationRequest request, CancellationToken cancellationToken);

        Task<ProductActivationResult> ActivateAsync(ProductActivationRequest request, CancellationToken cancellationToken);

        Task<AddPassengerToProductResult> AddPassengerAsync(AddPassengerToProductRequest request, CancellationToken cancellationToken);

        Task<BarcodeRenewResult> RenewBarcodeAsync(int activationId, CancellationToken cancellationToken);
    }
}
