/*
 * Holds product activations: Get reads them synchronously, RefreshAsync reloads them,
 * AddActivation and the two UpdateActivation overloads change one by its long id, and ClearExpired
 * drops expired ones.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.Services
{
    public interface IProvideActivations
    {
        IEnumerable<ProductActivationResult> Get();

        Task RefreshAsync(bool force, CancellationToken cancellationToken, bool silently = false);

        void ClearExpired();

        void AddActivation(ProductActivationResult activation);

        void UpdateActivation(long activationId, AddPassengerToProductResult updateData);

        void UpdateActivation(long activationId, ProductActivationResult updateData);
    }
}
