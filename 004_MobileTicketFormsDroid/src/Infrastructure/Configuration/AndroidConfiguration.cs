/*
 * Supplies the app's fixed configuration values and its version name to shared code, with one
 * object answering several provider interfaces.
 */
using MobileTicket.Forms.Configuration;

namespace MobileTicket.Forms.Droid.Infrastructure.Configuration
{
    public class AndroidConfiguration : IProvideMTicketInformation, IProvideStripePublicKey, IProvideVersionNumber
    {
        /// <summary>
        /// Returns the versionName of the installed package, looked up through the package manager
        /// on each call.
        /// </summary>
        public string Get() =>
            Android.App.Application.Context.PackageManager.GetPackageInfo(
                    Android.App.Application.Context.PackageName,
                    Android.Content.PM.PackageInfoFlags.MetaData)
                .VersionName;

        public string MTicketUri { get; } = "https://ticketservice.example";

        public string PublicKey { get; } = "YOUR_STRIPE_PUBLIC_KEY";

        public string ClientId { get; } = "YOUR_CLIENT_ID";

        public string ClientSecret { get; } = "clientSecret";

        public string AddressSearchUri { get; } = "https://api-adresse.data.gouv.fr/search/";
    }
}
