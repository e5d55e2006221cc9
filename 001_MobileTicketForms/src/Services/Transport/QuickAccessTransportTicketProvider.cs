/*
 * Chooses the one ticket that the quick-access screen should show, or returns null so that the
 * activation tab opens instead. GetQuickAccessContract reads the product configuration, the user's
 * contracts and the activations from the injected providers. It then tries the cases in a fixed
 * order and stops at the first match: a free e-ticket contract that can be validated now, then the
 * active free-ride product if it is not currently activated, then a single travel contract, then
 * the least-used of several travel contracts that share one product. If there is no product
 * configuration, nothing is shown.
 */
using MobileTicket.Forms.Content.Models;
using MobileTicket.Forms.Content.ViewModels;
using MobileTicket.Forms.ExtensionMethods;
using System;
using System.Linq;

namespace MobileTicket.Forms.Services.Transport
{
    
    public class QuickAccessTransportTicketProvider : IQuickAccessTransportTicketProvider
    {
        private readonly IProvideActivations _activationsProvider;
        private readonly IProvideContracts _contractsProvider;
        private readonly IProvideProductConfigurationVersion _productConfigurationVersionProvider;

        /// <summary>
        /// Stores the three providers. None is checked for null, and each is queried again on every
        /// call rather than cached here.
        /// </summary>
        public QuickAccessTransportTicketProvider(
            IProvideActivations activationsProvider, 
            IProvideContracts contractsProvider,
            IProvideProductConfigurationVersion productConfigurationVersionProvider)
        {
            _activationsProvider = activationsProvider;
            _contractsProvider = contractsProvider;
            _productConfigurationVersionProvider = productConfigurationVersionProvider;
        }

        /// <summary>
        /// Retourne le contrat rapide s'il existe sinon rien
        /// </summary>
        /// <returns></returns>
        public DisplayedContract GetQuickAccessContract()
        {
            // Without a configuration, no product type, name or display order can be resolved, so
            // the method gives up before it looks at any contract.
            var productConfigurationVersion = _productConfigurationVersionProvider.Get();
            if (productConfigurationVersion == null)
            {
                return null;
            }

            var userContracts = _contractsProvider.Get();
            // The query below keeps free e-ticket contracts whose validation is enabled, fetching
            // activations again for each contract it tests. It returns the one with the lowest
            // display order, and since OrderBy is stable, ties keep the provider's order.
            if (userContracts != null)
            {
                // On vérifie sur l'utilisateur possède un contrat de type free de n'importe quel TA.
                var freeContract = userContracts
                .Where(x => productConfigurationVersion.GetProductType(x.ProductId) == ProductOrderType.FreeETicket
                    && x.IsContractValidationEnabled(_activationsProvider.Get(), productConfigurationVersion))
                .OrderBy(c => productConfigurationVersion.GetDisplayOrder(c.ProductId)).FirstOrDefault();

                if (freeContract != null)
                {
                    // The entry comes from an existing contract, so ActivationEnabled and
                    // PictureName are left unset.
                    return new DisplayedContract
                    {
                        Id = freeContract.Id,
                        ProductId = freeContract.ProductId,
                        Name = productConfigurationVersion.GetProductName(freeContract.ProductId),
                        State = freeContract.State
                    };
                }
            }

            // Sinon on affiche en priorité le produit d'activation free du TA
            var freeProductId = _contractsProvider.GetActiveFreeRideProduct();
            // A null id means there is no free-ride product, and the method goes straight to the
            // travel tickets.
            if (freeProductId != null)
            {
                // Pas valide si le produit est déjà activé
                var isFreeProductActivated = false;
                var activations = _activationsProvider.Get();
                if (activations != null)
                {
                    // An activation counts only while ValidUntil is later than the local time now.
                    // For example, a ValidUntil of 10:00 checked at 10:05 no longer blocks, so the
                    // free product is offered again.
                    if (activations.Any(x => x.ProductId == freeProductId.Value && x.ValidUntil > DateTimeOffset.Now))
                    {
                        isFreeProductActivated = true;
                    }
                }
                if (!isFreeProductActivated)
                {
                    // This entry is not built from any of the user's contracts, which is why Id is
                    // -1 and State is "New". It is the only case here that sets ActivationEnabled
                    // and a picture.
                    return new DisplayedContract
                    {
                        Id = -1,
                        Name = productConfigurationVersion.GetProductName(freeProductId.Value),
                        State = "New",
                        ActivationEnabled = true,
                        PictureName = "LogoResident.png",
                        ProductId = freeProductId.Value,
                    };
                }
            }

            // Travel contracts are filtered the same way as the free ones. The query is deferred,
            // so each Count, GroupBy and First below runs it again, along with the activation
            // reads.
            if (userContracts != null)
            {
                // Sinon on vérifie sur l'utilisateur possède déjà des billets TU.
                var travelContracts = userContracts.Where(x =>
                    productConfigurationVersion.GetProductType(x.ProductId) == ProductOrderType.Travel
                    && x.IsContractValidationEnabled(_activationsProvider.Get(), productConfigurationVersion));

                // Exactly one usable travel ticket is shown directly.
                if (travelContracts.Count() == 1)
                {
                    var contract = travelContracts.First();

                    return new DisplayedContract
                    {
                        Id = contract.Id,
                        Name = productConfigurationVersion.GetProductName(contract.ProductId),
                        State = contract.State
                    };
                }
                
                // Sinon on vérifie s'il ne possède pas plusieurs contrats d'un même produit
                if (travelContracts.Count() > 1 && travelContracts.GroupBy(x => x.ProductId).Count() == 1)
                {
                    // Several tickets that all share one product resolve to the one with the
                    // fewest remaining activations. For example, counts of 3 and 1 pick the 1. If
                    // the tickets span two or more products, no case matches and null is returned.
                    var prioritaryContract = travelContracts.OrderBy(x => x.RemainingActivationCount).First();

                    return new DisplayedContract
                    {
                        Id = prioritaryContract.Id,
                        Name = productConfigurationVersion.GetProductName(prioritaryContract.ProductId),
                        State = prioritaryContract.State
                    };
                }
            }

            // Sinon on ouvre l'onglet activation
            return null;
        }
    }
}
