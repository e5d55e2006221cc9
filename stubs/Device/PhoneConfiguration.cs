// Stands in for 004's AndroidConfiguration: the backend address comes from the setting MTICKET_URI
// (default http://127.0.0.1:5080, the backend replacement), the address search from MTICKET_ADDRESS_URI
// (default the backend replacement's /search/), the version from the app's assembly;
// the keys are the same placeholders as on Android, no real key of any service.
using System;

using MobileTicket.Forms;
using MobileTicket.Forms.Configuration;

namespace MobileTicket.PhoneStandIn
{
    public class PhoneConfiguration : IProvideMTicketInformation, IProvideStripePublicKey, IProvideVersionNumber
    {
        /// <summary>The Android package name, as named in 004's log tag.</summary>
        public const string PackageName = "com.bellavik.mobiletickets";

        /// <summary>The user-facing version (major.minor.release) of the app.</summary>
        public string Get() => typeof(App).Assembly.GetName().Version.ToString(3);

        public string MTicketUri { get; } = Environment.GetEnvironmentVariable("MTICKET_URI") is string uri && uri.Length > 0 ? uri : "http://127.0.0.1:5080";

        public string PublicKey { get; } = "YOUR_STRIPE_PUBLIC_KEY";

        public string ClientId { get; } = "YOUR_CLIENT_ID";

        public string ClientSecret { get; } = "clientSecret";

        public string AddressSearchUri => Environment.GetEnvironmentVariable("MTICKET_ADDRESS_URI") is string uri && uri.Length > 0 ? uri : MTicketUri + "/search/";
    }
}
