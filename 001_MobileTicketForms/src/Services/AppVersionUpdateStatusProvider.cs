/*
 * Asks the server how urgently the running app version should be updated, then prompts the user on
 * the main thread. The local version string is split on dots, and its first three parts are sent
 * as major, minor and release. Optional does nothing, and Recommended offers the store, which the
 * user may decline. A Mandatory update with a deadline still ahead shows the days left and offers
 * the store. Without a deadline, or after it, a single-button alert is followed by opening the
 * store and closing the app. A null client or a non-200 response ends the check silently.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using MobileTicket.Forms.Configuration;
using MobileTicket.Forms.Infrastructure.Http;
using MobileTicket.Forms.Localisation;
using Braverix.MTicket.Shared.AppVersion;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MobileTicket.Forms.Services
{
    public class AppVersionUpdateStatusProvider : IProvideAppVersionUpdateStatus
    {
        private readonly IProvideHttpClient _httpClientProvider;
        private readonly IProvideVersionNumber _versionNumberProvider;
        private readonly IApplicationStoreService _applicationStoreService;
        private readonly ICloseApplicationService _closeApplicationService;

        public AppVersionUpdateStatusProvider(IProvideHttpClient httpClientProvider,
            IProvideVersionNumber versionNumberProvider,
            IApplicationStoreService applicationStoreService,
            ICloseApplicationService closeApplicationService)
        {
            _httpClientProvider = httpClientProvider;
            _versionNumberProvider = versionNumberProvider;
            _applicationStoreService = applicationStoreService;
            _closeApplicationService = closeApplicationService;
        }

        /// <summary>
        /// Exceptions from the request or from deserialization are not caught here and reach the
        /// caller.
        /// </summary>
        public async Task CheckForUpdates(CancellationToken cancellationToken = default)
        {
            using (var client = await _httpClientProvider.GetClientAsync(cancellationToken))
            {
                if (client is null)
                {
                    return;
                }

                // Needs at least three dot-separated parts. For example, "2.5.1" sends major=2,
                // minor=5, release=1, while "2.5" throws IndexOutOfRangeException at
                // splitVersionNumber[2].
                var splitVersionNumber = _versionNumberProvider.Get().Split('.');
                var versionResponse = await client.GetAsync($"api/app-version?major={splitVersionNumber[0]}&minor={splitVersionNumber[1]}&release={splitVersionNumber[2]}", cancellationToken);
                // Any other status, including other 2xx codes, skips every prompt.
                if (versionResponse.StatusCode == HttpStatusCode.OK)
                {
                    var applicationVersionUpdateLevelResult = await versionResponse.DeserializeJsonAsAsync<ApplicationUpdateLevelResult>();

                    switch (applicationVersionUpdateLevelResult.UpdatePriority)
                    {
                        case ApplicationUpdatePriority.Optional:
                            {
                                break;
                            }
                        case ApplicationUpdatePriority.Recommended:
                            {
                                // DisplayAlert with accept and cancel buttons resolves to true
                                // only when the confirm button is tapped.
                                if (await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(Translations.UPDATEAPPLICATION_RECOMMENDED_TITLE, Translations.UPDATEAPPLICATION_RECOMMENDED_MESSAGE, Translations.UPDATEAPPLICATION_RECOMMENDED_CONFIRM, Translations.UPDATEAPPLICATION_RECOMMENDED_CANCEL)))
                                {
                                    await Device.InvokeOnMainThreadAsync(() => _applicationStoreService.OpenAppInStore());
                                }
                                break;
                            }
                        case ApplicationUpdatePriority.Mandatory:
                            {
                                if (applicationVersionUpdateLevelResult.MandatoryUpdateDate != null)
                                {
                                    DateTimeOffset now = DateTimeOffset.Now;
                                    // A deadline exactly equal to now still counts as ahead and
                                    // gets the "later" prompt.
                                    if (applicationVersionUpdateLevelResult.MandatoryUpdateDate.Value >= now)
                                    {
                                        TimeZoneInfo userTimeZone = TimeZoneInfo.Local;
                                        DateTimeOffset newVersionUpdateDate = TimeZoneInfo.ConvertTime(applicationVersionUpdateLevelResult.MandatoryUpdateDate.Value, userTimeZone);
                                        DateTimeOffset nowLocalTime = TimeZoneInfo.ConvertTime(now, userTimeZone);

                                        // Counts calendar days in the local time zone and ignores
                                        // the time of day. A deadline at 09:00 two days ahead
                                        // gives 2 even at 23:00 today, and a deadline later today
                                        // gives 0.
                                        int daysOffset = (int)(newVersionUpdateDate.Date - nowLocalTime.Date).TotalDays;

                                        if (await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(Translations.UPDATEAPPLICATION_MANDATORY_TITLE, string.Format(Translations.UPDATEAPPLICATION_MANDATORY_MESSAGE_LATER, daysOffset), Translations.UPDATEAPPLICATION_MANDATORY_CONFIRM, Translations.UPDATEAPPLICATION_MANDATORY_LATER)))
                                        {
                                            await Device.InvokeOnMainThreadAsync(() => _applicationStoreService.OpenAppInStore());
                                        }
                                        // Leaving the switch here skips the forced close below,
                                        // whatever the user chose.
                                        break;
                                    }
                                }
                                // Reached for Mandatory with no deadline or a past one. The store
                                // opens and the app closes no matter how the alert is dismissed.
                                await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(Translations.UPDATEAPPLICATION_MANDATORY_TITLE, Translations.UPDATEAPPLICATION_MANDATORY_MESSAGE_NOW, Translations.UPDATEAPPLICATION_MANDATORY_CONFIRM));
                                await Device.InvokeOnMainThreadAsync(() => _applicationStoreService.OpenAppInStore());
                                await Device.InvokeOnMainThreadAsync(() => _closeApplicationService.Close());
                                break;
                            }
                    }
                }
            }
        }
    }
}
