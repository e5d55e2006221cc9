/*
 * Registers and deregisters this device with the backend notification installations endpoint, and
 * keeps a record of the last registration in secure storage. Registering sends the device
 * installation with its tags and then saves the push channel and tags. Deregistering reads that
 * record, deletes the installation by device ID and removes the record. Refreshing registers again
 * with the saved tags when the device's current token differs from the saved one. The saved record
 * is the state the three methods share.
 */
using MobileTicket.Forms.Content.Models.NotificationPush;
using MobileTicket.Forms.ExtensionMethods;
using MobileTicket.Forms.Infrastructure.Http;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MobileTicket.Forms.Services.NotificationPush
{

    public class NotificationRegistrationService : INotificationRegistrationService
    {
        private readonly IDeviceInstallationService _deviceInstallationService;
        private readonly IProvideHttpClient         _httpClientProvider;

        public NotificationRegistrationService(IDeviceInstallationService deviceInstallationService,
                                               IProvideHttpClient         httpClientProvider)
        {
            _deviceInstallationService = deviceInstallationService;
            _httpClientProvider = httpClientProvider;
        }

        /// <inheritdoc cref="INotificationRegistrationService.DeregisterDeviceAsync"/>
        public async Task DeregisterDeviceAsync()
        {
            // With no saved record or no saved token, the device counts as unregistered, so the
            // method returns without any HTTP call.
            var deviceSaveData = await SecureStorageKeys.NOTIFICATION_PUSH.GetDataAsync<SecureStorageKeys.NotificationPushData>()
                                                        .ConfigureAwait(false);

            if (deviceSaveData == null ||
                deviceSaveData.DeviceToken == null)
                return;

            var deviceId = _deviceInstallationService?.GetDeviceId();
            if (string.IsNullOrWhiteSpace(deviceId))
            {
                throw new Exception("Unable to resolve an ID for the device.");
            }

            using (var httpClient = await _httpClientProvider.GetClientAsync(CancellationToken.None))
            {
                await httpClient.DeleteAsync($"api/notifications/installations/{deviceId}", CancellationToken.None);
            }

            // The record is removed once the DELETE call completes, whatever its status code; an
            // exception from the call leaves the record in place.
            Xamarin.Essentials.SecureStorage.Remove(SecureStorageKeys.NOTIFICATION_PUSH);
        }

        /// <inheritdoc cref="INotificationRegistrationService.RegisterDeviceAsync"/>
        public async Task RegisterDeviceAsync(params string[] tags)
        {
            // The tags are sent with the installation and also saved, so RefreshRegistrationAsync
            // can send them again later.
            var deviceInstallation = _deviceInstallationService?.GetDeviceInstallation(tags);

            using (var httpClient = await _httpClientProvider.GetClientAsync(CancellationToken.None))
            {
                var response = await httpClient.PutAsync(requestUri: "api/notifications/installations",
                                          content: JsonContent.Of(deviceInstallation),
                                          cancellationToken: CancellationToken.None);
                // A non-success status throws here, so nothing is saved and any earlier record
                // stays as it was.
                response.EnsureSuccessStatusCode();
            }

            // The saved token is the installation's push channel; RefreshRegistrationAsync
            // compares it with the service's current Token.
            var deviceSaveData = new SecureStorageKeys.NotificationPushData
            {
                DeviceToken = deviceInstallation.PushChannel,
                Tags         = tags
            };

            await SecureStorageKeys.NOTIFICATION_PUSH.SetDataAsync(deviceSaveData);
        }

        /// <inheritdoc cref="INotificationRegistrationService.RefreshRegistrationAsync"/>
        public async Task RefreshRegistrationAsync()
        {
            var deviceSaveData = await SecureStorageKeys.NOTIFICATION_PUSH.GetDataAsync<SecureStorageKeys.NotificationPushData>();

            // Registers again only when a full record exists and a current token is available that
            // differs from the saved one. For example, saved "A" with current "B" registers with
            // the saved tags, while saved "A" with current "A" does nothing.
            if (deviceSaveData == null ||
                string.IsNullOrWhiteSpace(deviceSaveData.DeviceToken) ||
                deviceSaveData.Tags     == null ||
                string.IsNullOrWhiteSpace(_deviceInstallationService.Token) ||
                deviceSaveData.DeviceToken.Equals(_deviceInstallationService.Token))
                return;

            await RegisterDeviceAsync(deviceSaveData.Tags);
        }
    }
}
