/*
 * Downloads the parental authorization PDF model and returns its bytes, or returns null after
 * telling the user why it could not. A missing client throws NetworkInformationException instead
 * of returning null. A 404 is reported to App Center Crashes and shown as an alert on the main
 * page; any other non-OK status goes to the shared error modal.
 */
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Localisation;
using Xamarin.Forms;
using IOPath = System.IO.Path;

namespace MobileTicket.Forms.Services.CustomerSubscriptionRequest
{
    public class ParentalAuthorizationDocumentProvider : IParentalAuthorizationDocumentProvider
    {
        private readonly IProvideHttpClient _httpClientProvider;
        private readonly IErrorModalService _errorModalService;

        public ParentalAuthorizationDocumentProvider(
            IProvideHttpClient httpClientProvider,
            IErrorModalService errorModalService)
        {
            _httpClientProvider = httpClientProvider;
            _errorModalService = errorModalService;
        }

        /// <summary>
        /// Callers must handle both outcomes: a byte array on 200 OK, and null on every other
        /// status, with the user already shown a message.
        /// </summary>
        public async Task<byte[]> GetParententalAuthorizationDocumentModelPdfAsync()
        {
            // The using block disposes the client when the method leaves, in every branch
            // including the early throw.
            using (var client = await _httpClientProvider.GetClientAsync())
            {
                if (client == null)
                {
                    // Thrown rather than returned as null, so callers see a missing client as an
                    // exception, unlike an error status.
                    throw new NetworkInformationException();
                }

                var response = await client.GetAsync($"api/documents/parental-authorization/pdf");

                switch (response.StatusCode)
                {
                    case HttpStatusCode.OK:
                        var mode = await response.Content.ReadAsByteArrayAsync();
                        return mode;
                    case HttpStatusCode.NotFound:
                        // The error is logged before the alert, so it is recorded even if the user
                        // never dismisses the dialog.
                        Crashes.TrackError(new System.IO.FileNotFoundException("Autorisation Parentale"));
                        await Application.Current.MainPage.DisplayAlert(
                            Translations.GLOBAL_ERRORMODAL_TITLE,
                            Translations.USERACCOUNTHISTORYVIEWMODEL_UNABLETOFINDRECEIPTMESSAGE,
                            Translations.GLOBAL_ERRORMODAL_RETURN);
                        return null;
                    default:
                        // Passes this provider as the source so the modal service knows which
                        // component raised the error; unlike the 404 branch, nothing is awaited
                        // here.
                        _errorModalService.DisplayError(Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, this);
                        return null;
                }
            }
        }
    }
}
