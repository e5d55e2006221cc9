/*
 * Runs asynchronous network work under a retry policy and turns any failure that survives the
 * retries into a crash report and a connection-error modal. Both overloads use the same retry
 * schedule and send their error display through DisplayError, which hides the loading page before
 * showing the modal on the main thread.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using CommonServiceLocator;
using MobileTicket.Forms.Services;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using Polly;

namespace MobileTicket.Forms
{
    public static class HttpPolicy
    {
        public static async Task ExecuteAsync(Func<System.Threading.CancellationToken, Task> action, System.Threading.CancellationToken cancellationToken, bool hideError = false)
        {
            try
            {
                // Polly makes up to four attempts: the first, then three retries after waiting
                // 2^attempt seconds, i.e. 2, 4 and 8 seconds, about 14 seconds in all; every
                // exception type triggers a retry, and only the last failure escapes to the
                // catches below.
                await Policy.Handle<Exception>().WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt))).ExecuteAsync(action, cancellationToken).ConfigureAwait(false);
            }
            catch (NetworkInformationException)
            {
                // Network-information failures are shown to the user but not sent to crash
                // tracking.
                DisplayError();
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // The caller cancelled; nothing to report or display.
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                // hideError suppresses only the modal; the error has already been tracked.
                if (!hideError)
                {
                    DisplayError();
                }
            }
        }

        /// <summary>
        /// Variant without cancellation whose failures are always both tracked and shown.
        /// </summary>
        public static async Task ExecuteAsync(Func<Task> action)
        {
            try
            {
                await Policy.Handle<Exception>().WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt))).ExecuteAsync(action);
            }
            catch (NetworkInformationException)
            {
                DisplayError();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                DisplayError();
            }
        }

        /// <summary>
        /// Services are resolved on the calling thread, then the UI work is posted to the main
        /// thread, because the first overload may resume off the UI context after
        /// ConfigureAwait(false).
        /// </summary>
        private static void DisplayError()
        {
            ILoadingPageService loadingPageService = ServiceLocator.Current.GetInstance<ILoadingPageService>();
            IErrorModalService errorModalService = ServiceLocator.Current.GetInstance<IErrorModalService>();
            Device.BeginInvokeOnMainThread(() => 
            {
                loadingPageService.HideLoadingPage();
                errorModalService.DisplayError(Localisation.Translations.GLOBAL_ERRORMODAL_UNABLECONNECT, nameof(HttpPolicy));
            });
        }
    }
}
