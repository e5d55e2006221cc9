/*
 * Decides whether a contract can be validated now through checks in a fixed order: state, validity
 * dates, a still-running activation, remaining activations, and the product's usable periods. The
 * first check that fails returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileTicket.Forms.Content.ViewModels;
using Braverix.MTicket.Shared.ConfigVersion;
using Braverix.MTicket.Shared.Transport;

namespace MobileTicket.Forms.ExtensionMethods
{
    public static class UserContractInformationExtension
    {
        public static bool IsContractValidationEnabled(this UserContractInformation contract, IEnumerable<ProductActivationResult> activations, ProductsConfigurationVersion configurationVersion)
        {
            // Only the exact strings "New" and "Active" pass, and the comparison is
            // case-sensitive.
            if (contract.State != "New" && contract.State != "Active")
            {
                return false;
            }

            if (contract.EndDate != null && contract.EndDate < DateTimeOffset.Now)
            {
                return false;
            }

            if (contract.StartDate != null && contract.StartDate > DateTimeOffset.Now)
            {
                return false;
            }

            // Sorting by ValidUntil first means the activation found is this contract's
            // latest-ending one; a null list skips this check.
            var lastContractActivation = activations != null ? activations
                .OrderByDescending(x => x.ValidUntil).FirstOrDefault(x => x.ContractId == contract.Id) : null;

            // If the contract is not multi-activable and the last activation is not expired yet, it cannot be used
            if (lastContractActivation != null && !contract.IsMultiActivatable && lastContractActivation.ValidUntil > DateTimeOffset.Now)
            {
                return false;
            }

            // A null count passes this check.
            if (contract.RemainingActivationCount != null && contract.RemainingActivationCount == 0)
            {
                return false;
            }

            // IsProductInUsablePeriod also returns true when the product or its periods are
            // missing.
            return configurationVersion.IsProductInUsablePeriod(contract.ProductId, DateTimeOffset.Now);
        }
    }
}
