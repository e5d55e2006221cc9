using System;

namespace Braverix.MTicket.Shared.Payment
{
    /// <summary>
    /// App deep link used as the 3D Secure return target.
    /// </summary>
    public static class ReturnUris
    {
        /// <summary>
        /// <see cref="PaymentResult.ThreeDSecureUrl"/> redirects to <see cref="ReturnUriBase3DSecure"/> with additional query parameters (id_transaction, id_session)
        /// </summary>
        public static readonly Uri ReturnUriBase3DSecure = new Uri("tampay://payment_return/3dsecure-return");
    }
}
